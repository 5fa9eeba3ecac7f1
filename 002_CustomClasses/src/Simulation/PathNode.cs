/*
 * Marks one waypoint of a path, linked to the next waypoint. It caches its position and draws
 * editor gizmos for its position, its link and its destination radius.
 */
using UnityEngine;

namespace Simulation
{
    public sealed class PathNode : MonoBehaviour
    {
		public Vector3 position { get; private set; }
		public PathNode NextNode;

		public float DestinationRadius = 1f;
		public float PathRadius = 1f;
		
		/// <summary>
		/// Filled in by PathController on Start and not saved with the scene.
		/// </summary>
		[System.NonSerialized]
		internal PathController Controller;


		// Up Unity

		void Awake()
		{
			// Position is cached once at Awake, so movement at runtime is not reflected.
			this.position = this.transform.position;
		}

		void OnDrawGizmos()
		{
			// Used for editing
			this.position = this.transform.position;
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(this.position, 0.2f);

			if (NextNode != null)
				Gizmos.DrawLine(this.position, NextNode.transform.position);

			// A translucent sphere shows the destination radius around the node.
			Gizmos.color = new Color(0f, 0f, 1f, 0.1f);
			Gizmos.DrawSphere(this.position, this.DestinationRadius);
		}
    }
}
