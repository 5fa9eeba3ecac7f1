/*
 * Click handler that sets this object's cube type as the selected cube when the inventory still
 * holds some of that type. It then logs analytics and bubbles the type up the signal chain;
 * otherwise it plays an error sound.
 */
using Framework;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

public sealed class SetCurrentCubeTypeCommand : MonoBehaviour {
	public CubeTypeID cube;

	BubbleSignal<IChainRoot> _bubbleSignal;

	[Inject]
	internal ICubeHolder selectedCube { private get; set; }
	[Inject]
	internal ICubeInventory inventory { private get; set; }

	void Awake() {
		_bubbleSignal = new BubbleSignal<IChainRoot>(transform);
	}

	void OnClick() {
		if (selectedCube != null) {
			// A remaining count of zero blocks the selection, and without an injected cube holder
			// a click does nothing.
			if (inventory.GetCubeLeftCount(cube) != 0) {
				selectedCube.selectedCubeID = cube;

				AnalyticsEvent.BI_SelectedDifferentCube();
				_bubbleSignal.Dispatch(cube);
			}
			else
				Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonError));
		}
	}
}
