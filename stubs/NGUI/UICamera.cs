// Stand-in for NGUI's UICamera: the UI event camera; no device events reach it here.
using UnityEngine;

public class UICamera : MonoBehaviour
{
}
