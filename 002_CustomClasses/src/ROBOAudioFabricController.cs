/*
 * Declares a MonoBehaviour component whose Start and Update Unity callbacks have empty bodies.
 */
using UnityEngine;

public class ROBOAudioFabricController : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
