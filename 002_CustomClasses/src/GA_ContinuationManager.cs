/*
 * Static holder of a private EditorCoroutine type that pairs an enumerator routine with a
 * completion test. Its constructor sets only those two properties and leaves ContinueWith null.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public static class GA_ContinuationManager
{
    private class EditorCoroutine
    {
        public IEnumerator Routine { get; private set; }
        public Func<bool> Done { get; private set; }
        public Action ContinueWith { get; private set; }

        public EditorCoroutine(IEnumerator routine, Func<bool> done)
        {
            Routine = routine;
            Done = done;
        }
    }
}
