using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    /// <summary>
    /// A request to the social server, once the player is signed in: its operation carries the
    /// player's name and, for a request that names another player, that name. The response is
    /// parsed into the answer; a refusal fails the answer with the server's reason.
    /// </summary>
    abstract class SocialRequest<TResult> : IServiceRequest, IAnswerOnComplete<TResult>
    {
        readonly SocialOperationCode _operationCode;
        readonly Func<Dictionary<byte, object>, TResult> _parse;
        readonly SocialServiceBehaviour _behaviour;
        IServiceAnswer<TResult> _answer;
        string _otherPlayer;

        protected SocialRequest(SocialOperationCode operationCode, SocialStringCode errorCode, Func<Dictionary<byte, object>, TResult> parse)
        {
            _operationCode = operationCode;
            _parse = parse;
            _behaviour = new SocialServiceBehaviour(errorCode) { MainBehaviour = Execute };
        }

        public IServiceRequest SetAnswer(IServiceAnswer<TResult> answer)
        {
            _answer = answer;
            return this;
        }

        public void Inject(string playerName)
        {
            _otherPlayer = playerName;
        }

        public void Execute()
        {
            PlayerIOUtility.Instance.WaitForClientToBeReady(client => PhotonSocialUtility.Instance.GetRequestConnection(Send, exception => Fail(SocialReasonCode.NO_CONNECTION, exception.Message)));
        }

        void Send(PhotonRequestWrapper connection)
        {
            Dictionary<byte, object> parameters = new Dictionary<byte, object> { { (byte)SocialParameterCode.UserName, PlayerIOUtility.Instance.MyPlayerName } };
            if (_otherPlayer != null)
                parameters[(byte)SocialParameterCode.UserName2] = _otherPlayer;
            connection.SendRequest(new OperationRequest { OperationCode = (byte)_operationCode, Parameters = parameters }, OnResponse, exception => Fail(SocialReasonCode.NO_CONNECTION, exception.Message));
        }

        void OnResponse(OperationResponse response)
        {
            if (response.ReturnCode != 0)
                Fail((SocialReasonCode)response.ReturnCode, response.DebugMessage);
            else if (_answer != null && _answer.succeed != null)
                _answer.succeed(_parse(response.Parameters));
        }

        void Fail(SocialReasonCode reason, string serverReason)
        {
            _behaviour.ReasonCode = reason;
            _behaviour.serverReason = serverReason;
            _behaviour.Failed(new Exception(serverReason), _answer, false);
        }

        protected static IList<Friend> FriendList(Dictionary<byte, object> parameters)
        {
            List<Friend> friends = new List<Friend>();
            foreach (byte[] friend in (byte[][])parameters[(byte)SocialParameterCode.FriendList])
                friends.Add((Friend)Friend.Deserialize(friend));
            return friends;
        }

        /// <summary>
        /// Without a platoon id the player is in no platoon.
        /// </summary>
        protected static Platoon PlatoonData(Dictionary<byte, object> parameters)
        {
            if (!parameters.ContainsKey((byte)SocialParameterCode.PlatoonId))
                return new Platoon();
            string[] names = (string[])parameters[(byte)SocialParameterCode.UserList];
            byte[] statuses = (byte[])parameters[(byte)SocialParameterCode.StatusList];
            List<PlatoonMember> members = new List<PlatoonMember>();
            for (int i = 0; i < names.Length; i++)
                members.Add(new PlatoonMember(names[i], (PlatoonMember.Status)statuses[i]));
            return new Platoon((string)parameters[(byte)SocialParameterCode.PlatoonId], (string)parameters[(byte)SocialParameterCode.PlatoonLeader],
                Convert.ToUInt32(parameters[(byte)SocialParameterCode.Tier]), (string)parameters[(byte)SocialParameterCode.IdealLobby], names.Length, members);
        }

        protected static string[] PlatoonInvites(Dictionary<byte, object> parameters)
        {
            return (string[])parameters[(byte)SocialParameterCode.UserList];
        }
    }
}
