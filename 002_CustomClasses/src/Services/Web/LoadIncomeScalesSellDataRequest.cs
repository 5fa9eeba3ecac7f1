/*
 * Loads the depot sell scale, which is a single float. Execute answers from
 * CacheDTO.depotSellScale when it is set, and otherwise sends LoadIncomeScalesSellData with a
 * fresh GUID argument. ParseData reads the float at position 0, caches it, stores the answer
 * callback and marks the request complete.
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
	internal sealed class LoadIncomeScalesSellDataRequest : BaseService, IServiceRequest, IAbstractTask,
		IAnswerOnComplete<IncomeScalesSellDataResponse>, ILoadIncomeScalesSellDataRequest
	{
		Action<bool> _onComplete;
		public bool isDone { get; private set; }
		public float progress { get; private set; }

		public LoadIncomeScalesSellDataRequest() :
			base(StringCode.LOAD_INCOME_SCALES_SELL_DATA) { }

		public IAbstractTask OnComplete(Action<bool> action)
		{
			_onComplete += action;
			return this;
		}

		public IServiceRequest SetAnswer(IServiceAnswer<IncomeScalesSellDataResponse> answer)
		{
			_answer = answer;
			return this;
		}

		public override void Execute()
		{
			if(CacheDTO.depotSellScale == null)
			{
				base.Execute();
			}
			else
			{
				IncomeScalesSellDataResponse response = new IncomeScalesSellDataResponse();
				// depotSellScale is nullable in the cache, and the cast unwraps a value the check
				// above has shown to be present.
				response.depotSellScale = (float)CacheDTO.depotSellScale;

				IServiceAnswer<IncomeScalesSellDataResponse> answer =
					_answer as IServiceAnswer<IncomeScalesSellDataResponse>;

				answer.succeed(response);
				TaskComplete();
			}
		}

		protected override Message SetupMessage()
		{
			return Message.Create("LoadIncomeScalesSellData", Guid.NewGuid().ToString());
		}

		protected override void ParseData(Message mex)
		{
			IncomeScalesSellDataResponse response = new IncomeScalesSellDataResponse();
			response.depotSellScale = mex.GetFloat(0);
			
			CacheDTO.depotSellScale = response.depotSellScale;

			_onSuccessCallback = delegate
			{
				IServiceAnswer<IncomeScalesSellDataResponse> answer = 
					_answer as IServiceAnswer<IncomeScalesSellDataResponse>;
				if(answer != null && answer.succeed != null)
				{
					answer.succeed(response);
				}
			};
			// Completion is signalled here in ParseData, while the answer is delivered only when
			// the stored callback runs.
			TaskComplete();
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
