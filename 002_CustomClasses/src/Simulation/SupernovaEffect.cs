using System;
using System.Collections;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// The destruction of the losing base at the end of a match: the intact base model is swapped
    /// for the destroyed one after explodeDelay, and onComplete runs when the effect has played.
    /// </summary>
    public sealed class SupernovaEffect : MonoBehaviour
    {
        public Vector3 offsetFromBase;
        public GameObject baseRoot;
        public GameObject baseDestroyed;
        public Camera effectCam;
        public float explodeDelay = 3f;
        public float duration = 8f;

        public void StartEffect(int winningTeam, Action onComplete)
        {
            baseRoot.SetActive(true);
            baseDestroyed.SetActive(false);
            effectCam.gameObject.SetActive(true);
            StartCoroutine(PlayEffect(onComplete));
        }

        IEnumerator PlayEffect(Action onComplete)
        {
            yield return new WaitForSeconds(explodeDelay);
            baseRoot.SetActive(false);
            baseDestroyed.SetActive(true);
            yield return new WaitForSeconds(Mathf.Max(0f, duration - explodeDelay));
            if (onComplete != null)
                onComplete();
        }
    }
}
