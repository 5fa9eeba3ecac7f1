using System;
using System.Collections.Generic;
using SocialServiceLayer;
using Svelto.Command;
using Svelto.IoC;
using Svelto.ServiceLayer;

namespace Mothership
{
    /// <summary>
    /// The platoon screen's presenter: it runs the platoon requests to the social server, keeps the
    /// pending invites, tells listeners when one arrives or goes, and hands every platoon change to
    /// the layout and to the systems that depend on platoon membership. While a request runs, the
    /// blocker covers the screen.
    /// </summary>
    internal sealed class PlatoonPresenter
    {
        [Inject(true)] internal ISocialRequestFactory socialRequestFactory { private get; set; }
        [Inject(true)] internal ICommandFactory commandFactory { private get; set; }

        public event Action<string> OnPlatoonInviteReceived = delegate { };
        public event Action<string> OnPlatoonInviteRemoved = delegate { };

        PlatoonLayout _layout;
        PlatoonBlocker _blocker;
        readonly List<string> _pendingInvites = new List<string>();

        public void RegisterLayout(PlatoonLayout layout)
        {
            _layout = layout;
        }

        public void DeregisterLayout()
        {
            _layout = null;
        }

        public void RegisterPlatoonBlocker(PlatoonBlocker blocker)
        {
            _blocker = blocker;
        }

        public void ShowPlatoonPanel()
        {
            if (_layout != null)
                _layout.gameObject.SetActive(true);
        }

        public void OnLayoutShown()
        {
            IGetPlatoonDataRequest request = socialRequestFactory.Create<IGetPlatoonDataRequest>();
            request.ForceRefresh();
            Run(request.SetAnswer(new ServiceAnswer<Platoon>(OnPlatoonChanged, OnRequestFailed)));
        }

        public void GetPendingInvites(Action<string[]> onLoaded)
        {
            IGetPlatoonInvitesRequest request = socialRequestFactory.Create<IGetPlatoonInvitesRequest>();
            request.SetAnswer(new ServiceAnswer<string[]>(invites => { UpdateInvites(invites); onLoaded(invites); }, ErrorWindow.ShowStandardErrorWindow)).Execute();
        }

        public void RefreshPendingInvites(Action<string[]> onLoaded)
        {
            IGetPlatoonInvitesRequest request = socialRequestFactory.Create<IGetPlatoonInvitesRequest>();
            request.ForceRefresh();
            request.SetAnswer(new ServiceAnswer<string[]>(invites => { UpdateInvites(invites); onLoaded(invites); }, ErrorWindow.ShowStandardErrorWindow)).Execute();
        }

        public void SendPlatoonInvite(string playerName)
        {
            Run(socialRequestFactory.Create<IInviteToPlatoonRequest, string>(playerName).SetAnswer(new ServiceAnswer<Platoon>(OnPlatoonChanged, OnRequestFailed)));
        }

        public void AcceptPlatoonInvite(string inviter)
        {
            RemoveInvite(inviter);
            Run(socialRequestFactory.Create<IAcceptPlatoonInviteRequest, string>(inviter).SetAnswer(new ServiceAnswer<Platoon>(OnPlatoonChanged, OnRequestFailed)));
        }

        public void DeclinePlatoonInvite(string inviter)
        {
            RemoveInvite(inviter);
            Run(socialRequestFactory.Create<IDeclinePlatoonInviteRequest, string>(inviter).SetAnswer(new ServiceAnswer<string[]>(OnInvitesChanged, OnRequestFailed)));
        }

        public void DeclineAllInvitations()
        {
            Run(socialRequestFactory.Create<IDeclineAllPlatoonInvitesRequest>().SetAnswer(new ServiceAnswer<string[]>(OnInvitesChanged, OnRequestFailed)));
        }

        public void LeavePlatoon()
        {
            Run(socialRequestFactory.Create<ILeavePlatoonRequest>().SetAnswer(new ServiceAnswer<Platoon>(OnPlatoonChanged, OnRequestFailed)));
        }

        public void KickFromPlatoon(string playerName)
        {
            Run(socialRequestFactory.Create<IKickFromPlatoonRequest, string>(playerName).SetAnswer(new ServiceAnswer<Platoon>(OnPlatoonChanged, OnRequestFailed)));
        }

        void Run(IServiceRequest request)
        {
            SetBlocked(true);
            request.Execute();
        }

        void OnPlatoonChanged(Platoon platoon)
        {
            SetBlocked(false);
            if (_layout != null)
                _layout.UpdatePlatoon(LobbyClientUnity.PlayerName, platoon);
            commandFactory.Build<PlatoonUpdateCommand>(platoon).Execute();
        }

        void OnInvitesChanged(string[] invites)
        {
            SetBlocked(false);
            UpdateInvites(invites);
        }

        void OnRequestFailed(ServiceBehaviour behaviour)
        {
            SetBlocked(false);
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }

        /// <summary>
        /// Raises an event for each invite that arrived and each that went since the last list.
        /// </summary>
        void UpdateInvites(string[] invites)
        {
            List<string> current = new List<string>(invites);
            for (int i = _pendingInvites.Count - 1; i >= 0; i--)
                if (!current.Contains(_pendingInvites[i]))
                    RemoveInvite(_pendingInvites[i]);

            for (int i = 0; i < current.Count; i++)
            {
                if (!_pendingInvites.Contains(current[i]))
                {
                    _pendingInvites.Add(current[i]);
                    OnPlatoonInviteReceived(current[i]);
                }
            }
        }

        void RemoveInvite(string inviter)
        {
            if (_pendingInvites.Remove(inviter))
                OnPlatoonInviteRemoved(inviter);
        }

        void SetBlocked(bool blocked)
        {
            if (_blocker != null)
                _blocker.SetActive(blocked);
        }
    }
}
