/*
 * Component that holds the local player's Unity rigidbody for other code.
 */
using UnityEngine;
using Fabric;
using Framework.ES;



namespace Simulation
{
	sealed internal class LocalPlayerRigidbody : MonoBehaviour, IComponent
	{
		internal Rigidbody rb;
	}
}
