/*
 * Shows or hides its game object and tracks that state; on start it hands itself to the injected
 * SocialDisplay and hides.
 */
using UnityEngine;

public sealed class Social : MonoBehaviour
{
	bool _isActive;
	
	[Svelto.IoC.Inject(true)] 
	internal SocialDisplay socialDisplay {private get; set;}
	
	void Start ()
	{
		socialDisplay.social = this;
		Hide();
	}
	
	public void Show()
	{
		_isActive = true;
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		_isActive = false;
		gameObject.SetActive(false);
	}

	public bool IsActive()
	{
		return _isActive;
	}
}
