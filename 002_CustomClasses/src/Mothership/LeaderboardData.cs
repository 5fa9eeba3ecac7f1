using System;
using System.Collections.Generic;
using SocialServiceLayer;
using Svelto.IoC;
using Svelto.ServiceLayer;

namespace Mothership
{
    /// <summary>
    /// Loads the friends leaderboard of a tier: the accepted friends from the social server, then
    /// their scores and the local player's from the web service; and the league table of a tier.
    /// </summary>
    internal sealed class LeaderboardData
    {
        [Inject(true)] internal IServiceRequestFactory serviceFactory { private get; set; }
        [Inject(true)] internal ISocialRequestFactory socialRequestFactory { private get; set; }

        public void LoadFriendsLeaderboard(uint tier, Action<LeaderboardFriendScoresServiceAnswer, string[]> onLoaded, Action<ServiceBehaviour> onFailed)
        {
            socialRequestFactory.Create<IGetFriendListRequest>().SetAnswer(new ServiceAnswer<IList<Friend>>(friendList =>
            {
                List<string> friends = new List<string>();
                foreach (Friend friend in friendList)
                    if (friend.InviteStatus == FriendInviteStatus.Accepted)
                        friends.Add(friend.Name);

                string[] friendNames = friends.ToArray();
                serviceFactory.Create<ILeaderboardGetFriendScoresRequest, LeaderboardGetFriendScoresDependency>(new LeaderboardGetFriendScoresDependency(tier, friendNames))
                    .SetAnswer(new ServiceAnswer<LeaderboardFriendScoresServiceAnswer>(answer => onLoaded(answer, friendNames), onFailed))
                    .Execute();
            }, onFailed)).Execute();
        }

        // The league table's page around the player in a tier.
        public void LoadLeague(uint tier, Action<LeaderboardPlayerIndexServiceAnswer> onLoaded)
        {
            serviceFactory.Create<ILeaderboardPlayerIndexRequest, uint>(tier)
                .SetAnswer(new ServiceAnswer<LeaderboardPlayerIndexServiceAnswer>(onLoaded, ErrorWindow.ShowStandardErrorWindow)).Execute();
        }
    }
}
