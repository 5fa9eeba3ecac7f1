/*
 * Bubbles its message string out from this transform through a signal created in Start, whenever
 * OnClick is called.
 */
using Svelto.Communication.SignalChain;
using UnityEngine;

public sealed class DispatchUIMessageOnClick : MonoBehaviour
{
	public string message;

	private BubbleSignal<Camera> _signal;

	private void Start()
	{
		this._signal = new BubbleSignal<Camera>(base.transform);
	}

	private void OnClick()
	{
		this._signal.DeepDispatch<string>(this.message);
	}
}
