/*
 * Loads three premium income values: the premium bonus percent, the bonus percent for other
 * players, and the limit for non-premium players. Execute first makes sure CacheDTO.premiumData
 * exists. It answers from that object when the premium bonus is already set, and otherwise sends
 * LoadIncomeScalesPremiumFactor. ParseData reads the three ints, writes them into the cached
 * PremiumData and sets a callback that answers and then fires the completion listeners.
 */
using System;
using CustomClasses;
using PlayerIOClient;
using Services.Web.Internal;
using Svelto.ServiceLayer;
using Svelto.Tasks;
using UnityEngine;

namespace Services.Web
{
	internal sealed class LoadIncomeScalesPremiumFactorRequest : BaseService, IServiceRequest, IAbstractTask,
		IAnswerOnComplete<IncomeScalesPremiumFactorResponse>, ILoadIncomeScalesPremiumFactorRequest
	{
		Action<bool> _onComplete;
		public bool isDone { get; private set; }
		public float progress { get; private set; }

		public LoadIncomeScalesPremiumFactorRequest() :
			base(StringCode.LOAD_INCOME_SCALES_PREMIUM_FACTOR) { }

		public IAbstractTask OnComplete(Action<bool> action)
		{
			_onComplete += action;
			return this;
		}

		public IServiceRequest SetAnswer(IServiceAnswer<IncomeScalesPremiumFactorResponse> answer)
		{
			_answer = answer;
			return this;
		}

		public override void Execute()
		{
			// The object is created here so ParseData can write into it without its own null
			// check.
			if(CacheDTO.premiumData == null)
			{
				CacheDTO.premiumData = new PremiumData();
			}

			// Only premiumPercBonus is tested, because ParseData sets the other two fields
			// alongside it.
			if(CacheDTO.premiumData.premiumPercBonus == null)
			{
				base.Execute();
			}
			else
			{
				IncomeScalesPremiumFactorResponse response = new IncomeScalesPremiumFactorResponse();

				response.bonusPercPremium = (int)CacheDTO.premiumData.premiumPercBonus;
				response.bonusPercBonusOtherPlayers = (int)CacheDTO.premiumData.premiumPercBonusOtherPlayers;
				response.limitForNonPremiumPlayers = (int)CacheDTO.premiumData.limitForNonPremiumPlayers;

				IServiceAnswer<IncomeScalesPremiumFactorResponse> answer =
					_answer as IServiceAnswer<IncomeScalesPremiumFactorResponse>;

				answer.succeed(response);
				TaskComplete();
			}
		}

		protected override Message SetupMessage()
		{
			// Each message carries a freshly generated GUID string as its argument.
			return Message.Create("LoadIncomeScalesPremiumFactor", Guid.NewGuid().ToString());
		}

		protected override void ParseData(Message mex)
		{
			IncomeScalesPremiumFactorResponse response = new IncomeScalesPremiumFactorResponse();
			// The reply holds the three values at fixed positions 0, 1 and 2.
			response.bonusPercPremium = mex.GetInt(0);
			response.bonusPercBonusOtherPlayers = mex.GetInt(1);
			response.limitForNonPremiumPlayers = mex.GetInt(2);

			CacheDTO.premiumData.premiumPercBonus = response.bonusPercPremium;
			CacheDTO.premiumData.premiumPercBonusOtherPlayers = response.bonusPercBonusOtherPlayers;
			CacheDTO.premiumData.limitForNonPremiumPlayers = response.limitForNonPremiumPlayers;

			_onSuccessCallback = delegate
			{
				IServiceAnswer<IncomeScalesPremiumFactorResponse> answer = 
					_answer as IServiceAnswer<IncomeScalesPremiumFactorResponse>;

				if(answer != null && answer.succeed != null)
				{
					answer.succeed(response);
				}
				// Here completion fires inside the callback, after the answer, not at the end of
				// ParseData.
				TaskComplete();
			};
		}

		void TaskComplete()
		{
			isDone = true;
			progress = 1.0f;
			if(_onComplete != null)
				_onComplete(true);
		}
	}
}
