/*
 * Shows a ten-second countdown on a label. Once the count runs past zero, it sends a Cancel signal
 * to the listener on every frame, and enabling the object restarts the count.
 */
using UnityEngine;
using Svelto.Communication.SignalChain;

public sealed class SettingsCountDownResetter : MonoBehaviour {

	const float COUNT_DOWN_TIME = 10.0f;
	float _currentTime = COUNT_DOWN_TIME;
	public Transform listener;
	public UILabel label;
    void OnEnable ()
    {
    	_currentTime = COUNT_DOWN_TIME;
    }
    
    // Update is called once per frame
    void Update () {
    	if ( _currentTime >= 0 )
    	{
    		if ( label != null )
    			label.text = Mathf.Round(_currentTime).ToString() + " SECONDS";
    	}
    	else
    	{
    		if ( listener != null )
	    		new SignalChain(listener).Send(ButtonType.Cancel);
    		if ( label != null )
    			label.text = "0 SECONDS";
    	}
    	_currentTime -= Time.deltaTime;
    }
}
