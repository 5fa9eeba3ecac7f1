using Svelto.IoC;
using UnityEngine;

/// <summary>
/// The enter-a-code screen's input: a submitted code goes to the serial key manager, as a serial
/// key or a promo code.
/// </summary>
internal sealed class EnterCodeScreen : MonoBehaviour, IInitialize
{
	public UIInput codeInput;

	[Inject]
	internal SerialKeyManager serialKeyManager { private get; set; }

	public void OnDependenciesInjected()
	{
		codeInput.onSubmit.Add(new EventDelegate(OnSubmitCode));
	}

	void OnSubmitCode()
	{
		serialKeyManager.ApplySerialOrPromo(codeInput.value);
	}
}
