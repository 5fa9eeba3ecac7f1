/*
 * Fires UnityEvents when the local player's trigger source enters or leaves this kinematic
 * trigger. It also fires the exit event early if the local player's machine is destroyed or
 * self-destructs while inside. _playerIsInTrigger keeps enter and exit paired, so overlapping
 * colliders raise each event once. Destruction callbacks are hooked after injection and unhooked
 * in OnDestroy.
 */
using System;
using UnityEngine;

namespace CustomClasses
{
	[UnityEngine.RequireComponent(typeof(Rigidbody))]
    internal class LocalPlayerTrigger : MonoBehaviour, Svelto.IoC.IInitialize
	{
		[Svelto.IoC.Inject(true)]
		private PlayerTeamsContainer playerTeamsContainer { get; set; }
		[Svelto.IoC.Inject(true)]
		private DestructionReporter destructionReporter { get; set; }

		public UnityEngine.Events.UnityEvent onTriggerEnter;
		public UnityEngine.Events.UnityEvent onTriggerExit;

		/// <summary>
		/// True between a reported enter and its matching exit; every exit path clears it before
		/// invoking onTriggerExit.
		/// </summary>
		private bool _playerIsInTrigger;

		public void OnDependenciesInjected()
		{
			destructionReporter.OnMachineDestroyed += OnMachineDestroyed;
			destructionReporter.OnLocalPlayerSelfDestructs += OnSelfDestruct;
		}

		private void OnDestroy()
		{
			destructionReporter.OnMachineDestroyed -= OnMachineDestroyed;
			destructionReporter.OnLocalPlayerSelfDestructs -= OnSelfDestruct;
		}

		private void OnMachineDestroyed(int playerId)
		{
			// Only the local player's own destruction counts; other machines dying leave the state
			// unchanged.
			if (_playerIsInTrigger && playerTeamsContainer.IsMe(playerId, TargetType.Player))
			{
				_playerIsInTrigger = false;
				onTriggerExit.Invoke();
			}
		}

		private void OnSelfDestruct()
		{
			if (_playerIsInTrigger)
			{
				_playerIsInTrigger = false;
				onTriggerExit.Invoke();
			}
		}

		private void Awake()
		{
			try
			{
				foreach (var t in this.transform.GetComponentsInChildren<Transform>())
				{
					t.gameObject.layer = 3;
				}
				var rb = this.GetComponent<Rigidbody>();
				rb.isKinematic = true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.collider.gameObject.layer == GameLayers.LOCAL_PLAYER_TRIGGER_SOURCE && !_playerIsInTrigger)
			{
				_playerIsInTrigger = true;
				onTriggerEnter.Invoke();
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (other.collider.gameObject.layer == GameLayers.LOCAL_PLAYER_TRIGGER_SOURCE && _playerIsInTrigger)
			{
				_playerIsInTrigger = false;
				onTriggerExit.Invoke();
			}
		}
	}
}
