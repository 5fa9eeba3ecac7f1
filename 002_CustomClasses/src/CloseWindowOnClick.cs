/*
 * Hides the assigned parent GameObject whenever Close is called.
 */
using UnityEngine;

public class CloseWindowOnClick : MonoBehaviour
{
    public GameObject parent;

    public void Close()
    {
        parent.SetActive(false);
    }
}
