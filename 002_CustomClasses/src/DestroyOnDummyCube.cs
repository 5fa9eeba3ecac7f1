/*
 * Unity component that carries a single public alwaysHide flag.
 */
using UnityEngine;

public sealed class DestroyOnDummyCube : MonoBehaviour, IDontInject
{
    public bool alwaysHide;
}
