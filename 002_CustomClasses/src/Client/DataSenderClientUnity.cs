/*
 * Unity driver that pushes the sender's motion bytes to the server about fifteen times a second as
 * an unreliable Riptide message. Update does nothing until initialized is true, or while the local
 * player is dead. A world switch clears initialized and reliably tells the server that this client
 * is unregistered.
 */
using CustomClasses.Networking;
using Fabric;
using Riptide;
using Svelto.IoC;
using System.Collections;
using UnityEngine;

namespace Client
{
    public sealed class DataSenderClientUnity : MonoBehaviour, IInitialize
    {
        [Inject(true)]
        internal DataSenderClient sender { private get; set; }

		[Inject(true)]
		internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
		[Inject(true)]
		internal LivePlayersContainer livePlayersContainer { private get; set; }

		[Inject(true)]
        internal INetworkEventManagerClient networkEventManagerClient { private get; set; }

	    public bool initialized;

	    [Inject(true)]
	    internal IDispatchWorldSwitching worldSwitching { get; private set; }

	    void Awake()
	    {
		    initialized = false;
	    }

        public void OnDependenciesInjected()
        {
	        // OnWorldSwitching() only creates the enumerator here; its body runs when the
	        // switching code steps it.
	        worldSwitching.OnWorldIsSwitching.Add(OnWorldSwitching());
        }

        IEnumerator OnWorldSwitching()
        {
	        initialized = false;
			
	        networkEventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.ClientUnregistered, new NetworkEvents.NetworkDependency(), MessageSendMode.Reliable);
            yield break;
        }
        
        float sendTimer;
        const float sendRate = 0.0667f;
        void Update()
        {
            if (!initialized)
                return;

            if (livePlayersContainer.IsPlayerDead(TargetType.Player, playerTeamsContainer.localPlayerId))
                return;
            
            sendTimer += Time.deltaTime;

            if (sendTimer >= sendRate)
            {
                SendDataToServer();

                // Drops any backlog so at most one send happens per frame. With a 0.15 s frame,
                // sendTimer goes from 0.15 to 0.0833 to 0.0166, giving one send instead of two.
                while (sendTimer >= sendRate)
                {
                    sendTimer -= sendRate;
                }
            }
        }

	    void SendDataToServer()
	    {
			byte[] senderData = sender.GetByteArray();

			if (senderData != null)
			{
				Message msg = Message.Create(MessageSendMode.Unreliable, (ushort)SendToServerHeaders.CLIENT_DATA_SENDER);
				msg.AddBytes(senderData, true);
				NetworkManagerRiptide.Instance.Client.Send(msg);
			}
	    }
    }
}
