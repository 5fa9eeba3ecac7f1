/*
 * Hides its panel when it receives either the GetGCYes or the GetGCNo button message. Other button
 * values and non-ButtonType messages are ignored.
 */
using UnityEngine;
using Svelto.Communication.SignalChain;

public sealed class AddGCDiag : MonoBehaviour, IChainListener
{
	public UIPanel panel;
	// Use this for initialization
	void Start () {
	
	}

	public void Listen<T> (T message)
	{
		if (message is ButtonType)
		{
			// Convert.ToInt32 turns the generic message into its integer value so it can be cast
			// back to the enum.
			ButtonType messageAsEnum = (ButtonType) System.Convert.ToInt32(message);
			
			if(messageAsEnum == ButtonType.GetGCYes)
			{
				panel.gameObject.SetActive(false);
			}
			if(messageAsEnum == ButtonType.GetGCNo)
			{
				panel.gameObject.SetActive(false);
			}
		}
	}
}
