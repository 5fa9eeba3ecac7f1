/*
 * Loads the rewards from the player's last match: result, score, badge and rank rewards, accuracy,
 * mastery, matchmaking rating, game mode, tech points, badge images, per-hero bonuses, honor and
 * promotion wins. ParseData reads them strictly in order with one running index. It packs them
 * into a LastGameAwardedBonusesData for the answer callback. Nothing is cached here.
 */
using PlayerIOClient;
using Services.Web.Internal;
using Svelto.ServiceLayer;
using Utility;
using System.Collections.Generic;

namespace Services.Web
{
	internal class LoadLastGameBonusRequest : BaseService, IServiceRequest,
		IAnswerOnComplete<LastGameAwardedBonusesData>, ILoadLastGameBonusRequest
	{
		public LoadLastGameBonusRequest() :
			base(StringCode.LOAD_LAST_GAME_BONUS_REQUEST)
		{ }

		public IServiceRequest SetAnswer(IServiceAnswer<LastGameAwardedBonusesData> answer)
		{
			_answer = answer;
			
			return this;
		}

		protected override Message SetupMessage()
		{
			return Message.Create("LoadLastGameBonus");
		}
		
		protected override void ParseData(Message mex)
		{
			uint index = 0;

			ResultType resultType = (ResultType)mex.GetInt(index++);

			uint score = mex.GetUInt(index++);

			bool didWin = mex.GetBoolean(index++);

			uint firstBadgeId = mex.GetUInt(index++);
			uint firstBadgeXp = mex.GetUInt(index++);
			uint firstBadgeCc = mex.GetUInt(index++);
			uint firstBadgeGc = mex.GetUInt(index++);
			uint secondBadgeCc = mex.GetUInt(index++);
			uint secondBadgeGc = mex.GetUInt(index++);
			uint firstRankXp = mex.GetUInt(index++);
			uint firstRankCc = mex.GetUInt(index++);
			uint usedAccuracy = mex.GetUInt(index++);
			uint usedAccuracyMax = mex.GetUInt(index++);
			float accuracy = mex.GetFloat(index++);
			uint masteryBonusMetric = mex.GetUInt(index++);
			bool hasMasteryBonusMetric = mex.GetBoolean(index++);
			uint nextMMR = mex.GetUInt(index++);
			GameModeType gameMode = (GameModeType)mex.GetUInt(index++);
			uint teamHonorAward = mex.GetUInt(index++);

			Dictionary<uint, uint> techPoints;
			// TechPointsRequestParser consumes a variable number of fields and returns the next
			// position, and every read after this one depends on that position.
			index = TechPointsRequestParser.ParseTechPointMessage(mex, index, out techPoints);

			List<string> badgeImageList = new List<string>();
			// This part is a count followed by that many image name strings.
			int numImages = mex.GetInt(index++);
			for(int i = 0; i < numImages; ++i)
			{
				badgeImageList.Add(mex.GetString(index++));
			}

			int numHeroBonuses = mex.GetInt(index++);
			var heroBonus = new List<HeroBonusEntryData>();

			// Each hero bonus is an archetype ID, experience, credits, and then a string count
			// followed by that many strings, so a hero with 2 strings uses 6 fields.
			for(int i = 0; i < numHeroBonuses; ++i)
			{
				uint heroArchetypeId = mex.GetUInt(index++);
				uint experienceAdded = mex.GetUInt(index++);
				uint creditsAdded = mex.GetUInt(index++);

				uint numStringsInList = mex.GetUInt(index++);
				var kvp = new List<string>();
				for(int j = 0; j < numStringsInList;++j)
				{
					kvp.Add(mex.GetString(index++));
				}

				var bonus = new HeroBonusEntryData(heroArchetypeId, kvp, experienceAdded, creditsAdded);

				heroBonus.Add(bonus);
			}

			uint honorEarned = mex.GetUInt(index++);

			uint honorLost = mex.GetUInt(index++);

			uint promotionWins;
			bool readNumPromotionWins = false;

			// Promotion wins is an optional trailing field, read only when at least two entries
			// remain from index onward. With index 28, a 30-entry message reads it, while a
			// 29-entry message yields 0. readNumPromotionWins tells the data object which case
			// applied.
			if( mex.Count - 1 > index)
			{
				promotionWins = mex.GetUInt(index++);
				readNumPromotionWins = true;
			}
			else
			{
				//Backwards compat important
				promotionWins = 0;

			}


			// The argument order differs from the wire order, since teamHonorAward and nextMMR sit
			// elsewhere, so match arguments by name when editing.
			var lastGameBonusesData = new LastGameAwardedBonusesData(
				resultType,
				score,
				didWin,
				firstBadgeId,
				firstBadgeXp,
				firstBadgeCc,
				firstBadgeGc,
				secondBadgeCc,
				secondBadgeGc,
				firstRankXp,
				firstRankCc,
				usedAccuracy,
				usedAccuracyMax,
				accuracy,
				masteryBonusMetric,
				teamHonorAward,
				hasMasteryBonusMetric,
				techPoints,
				badgeImageList,
				heroBonus,
				honorEarned,
				honorLost,
				nextMMR,
				gameMode,readNumPromotionWins, promotionWins
				);

			_onSuccessCallback = delegate 
			{
				IServiceAnswer<LastGameAwardedBonusesData> answer =
					_answer as IServiceAnswer<LastGameAwardedBonusesData>;

				if(answer != null && answer.succeed != null)
				{
					answer.succeed(lastGameBonusesData);
				}
			};
		}
	}
}
