/*
 * Every frame, moves the Canvas on this object to position (0, 0, 1).
 */
using UnityEngine;

namespace CustomClasses
{
	class UICompatibilityLayer : MonoBehaviour
	{
		Transform T;

		void Start()
		{
			var T = GetComponent<Canvas>();
			this.T = T.transform;
		}

		void Update ()
		{
			T.transform.position = new Vector3(0, 0, 1);
		}
	}
}
