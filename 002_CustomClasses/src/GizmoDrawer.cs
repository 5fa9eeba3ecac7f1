/*
 * Lazily creates one GizmoDrawer that finds or creates a GameObject named GizmoDrawer and makes
 * sure it carries a DrawGizmoBehaviour. The drawing methods wrap Gizmos calls in closures and hand
 * them to that component's queues, so they run whenever the component invokes them.
 */
using System;
using UnityEngine;

public sealed class GizmoDrawer
{
    DrawGizmoBehaviour _gizmoCalled;

    static GizmoDrawer _instance;
    public static GizmoDrawer Instance
    {
        get
        {
            if (_instance == null)
            {
                InitInstance();
            }

            return _instance;
        }
    }

    static void InitInstance()
    {
        _instance = new GizmoDrawer();

        GameObject gizmoDrawerGO = GameObject.Find("GizmoDrawer");
        if (gizmoDrawerGO == null)
        {
            gizmoDrawerGO = new GameObject("GizmoDrawer");
            // DontDestroyOnLoad applies only to an object created here; an object found by name
            // keeps its normal scene lifetime.
            UnityEngine.Object.DontDestroyOnLoad(gizmoDrawerGO);
        }

        // An existing DrawGizmoBehaviour is reused, and a new one is added only when none is
        // present.
        if ((_instance._gizmoCalled = gizmoDrawerGO.GetComponent<DrawGizmoBehaviour>()) == null)
        {
            _instance._gizmoCalled = gizmoDrawerGO.AddComponent<DrawGizmoBehaviour>();
        }
    }

    public void DrawCube(Vector3 center, Vector3 size)
    {
        _gizmoCalled.Enqueue(() => {
            Gizmos.DrawCube(center, size);
        });
    }

    public void DrawCubeInstant(Vector3 center, Vector3 size, Color color)
    {
        // The colour is set inside the closure, so it is applied at draw time, just before the
        // cube.
        _gizmoCalled.EnqueueInstant(() => {
            Gizmos.color = color;
            Gizmos.DrawCube(center, size);
        });
    }
}
