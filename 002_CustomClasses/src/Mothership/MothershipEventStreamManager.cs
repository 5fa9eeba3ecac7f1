/*
 * Relays invite events from PlatoonPresenter and FriendManager through four events of its own, so
 * one object carries every invite change. Subscriptions are made after injection and dropped when
 * the framework is destroyed.
 */
using System;
using Fabric;
using Svelto.Context;
using Svelto.IoC;

namespace Mothership
{
    internal sealed class MothershipEventStreamManager : IWaitForFrameworkDestruction, IInitialize
    {
        [Inject]
        public PlatoonPresenter platoonPresenter { private get; set; }
        [Inject]
        public FriendManager friends { private get; set; }
		/// <summary>
		/// Each event starts with an empty delegate, so raising it with no subscribers does not
		/// throw.
		/// </summary>
		public event Action<string> 	OnFriendRequestReceived = delegate {};
		public event Action<string> 	OnFriendRequestRemoved = delegate {};
		public event Action<string>	OnPlatoonRequestReceived = delegate {};
		public event Action<string>	OnPlatoonRequestRemoved = delegate {};

        public void OnDependenciesInjected()
        {
            platoonPresenter.OnPlatoonInviteReceived += PlatoonRequestReceived;
            platoonPresenter.OnPlatoonInviteRemoved += PlatoonRequestRemoved;
            friends.OnFriendsInviteReceived += FriendRequestReceived;
            friends.OnFriendsInviteRemoved += FriendRequestRemoved;
        }

        public void OnFrameworkDestroyed()
        {
            // Null checks allow for teardown when a dependency was never injected.
            if(platoonPresenter!=null)
            {
                platoonPresenter.OnPlatoonInviteReceived -= PlatoonRequestReceived;
                platoonPresenter.OnPlatoonInviteRemoved -= PlatoonRequestRemoved;
            }
            if(friends!=null)
            {
                friends.OnFriendsInviteReceived -= FriendRequestReceived;
                friends.OnFriendsInviteRemoved -= FriendRequestRemoved;
            }
        }

		private void FriendRequestReceived(string playerName)
		{
			OnFriendRequestReceived(playerName);
		}

		private void FriendRequestRemoved(string playerName)
		{
			OnFriendRequestRemoved(playerName);
		}

		private void PlatoonRequestReceived(string playerName)
		{
			OnPlatoonRequestReceived(playerName);
		}

		private void PlatoonRequestRemoved(string playerName)
		{
			OnPlatoonRequestRemoved(playerName);
		}
    }
}
