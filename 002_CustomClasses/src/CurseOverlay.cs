/*
 * Starts the native overlay helper once when this component's Start runs.
 */
using Utility;
using UnityEngine;

public class CurseOverlay : MonoBehaviour
{
    private void Start()
    {
        CurseOverlayHelper.Initialize();
    }
}
