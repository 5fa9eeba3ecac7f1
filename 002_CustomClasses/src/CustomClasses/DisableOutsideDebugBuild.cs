/*
 * Deactivates its GameObject, with all children, as soon as the component awakes.
 */
using UnityEngine;

namespace CustomClasses
{
    class DisableOutsideDebugBuild : MonoBehaviour
	{
	    void Awake()
	    {
		    gameObject.SetActive(false);
	    }

	}

}
