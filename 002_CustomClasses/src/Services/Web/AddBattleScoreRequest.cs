/*
 * Sends an AddLastBattleScore message with no arguments through the BaseService pipeline and reads
 * seven uints from the reply. In order, they are the last battle score, the new and old totals,
 * the new range and rank in range, then the old range and rank. The parsed values are captured in
 * a closure that BaseService runs after parsing, and it passes them to the succeed callback of the
 * answer set through SetAnswer.
 */
using Services.Web.Internal;
using PlayerIOClient;
using log4net.Appender;
using Svelto.ServiceLayer;

namespace Services.Web
{
    class AddBattleScoreRequest : BaseService, IServiceRequest, IAnswerOnComplete<BattleScoreServiceAnswer>, IAddBattleScoreRequest
    {
        public AddBattleScoreRequest():base(StringCode.LEADERBOARD_ADD_LAST_BATTLE_SCORE)
        {
            
        }

        public IServiceRequest SetAnswer(IServiceAnswer<BattleScoreServiceAnswer> answer)
        {
            _answer = answer;
            return this;
        }

        protected override PlayerIOClient.Message SetupMessage()
        {
            return PlayerIOClient.Message.Create("AddLastBattleScore");
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            BattleScoreServiceAnswer answerSuccessful = new BattleScoreServiceAnswer();

            // Positions 0 through 6 are read in order, and the final read skips the increment
            // because nothing follows it.
            uint counter = 0;
            answerSuccessful.lastBattleScore = mex.GetUInt(counter++);
            answerSuccessful.newTotalScore = mex.GetUInt(counter++);
            answerSuccessful.oldTotalScore = mex.GetUInt(counter++);
            answerSuccessful.newRange = mex.GetUInt(counter++);
            answerSuccessful.newRankInRange = mex.GetUInt(counter++);
            answerSuccessful.oldRange = mex.GetUInt(counter++);
            answerSuccessful.oldRankInRange = mex.GetUInt(counter);

            _onSuccessCallback = delegate ()
            {
                IServiceAnswer<BattleScoreServiceAnswer> answer = _answer as IServiceAnswer<BattleScoreServiceAnswer>;

                if (answer != null && answer.succeed != null)
                {
                    answer.succeed(answerSuccessful);
                }
            };
        }
    }
}
