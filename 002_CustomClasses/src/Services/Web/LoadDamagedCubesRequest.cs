/*
 * Answers at once from local state, with no server message: it copies CacheDTO.cubesWeRepair into
 * a new LoadDamagedCubesResult and passes it to the answer, if one with succeed is set. When the
 * cache is null, the result's field keeps its initial value.
 */
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;
using System.Collections.Generic;
using PlayerIOClient;

namespace Services.Web
{
	internal sealed class LoadDamagedCubesRequest :  IServiceRequest,
		IAnswerOnComplete<LoadDamagedCubesResult>, ILoadDamagedCubesRequest
	{
		IServiceAnswer<LoadDamagedCubesResult> _answer;

		public IServiceRequest SetAnswer(IServiceAnswer<LoadDamagedCubesResult> answer)
		{
			_answer = answer;
			return this;
		}

		public void Execute()
		{
			LoadDamagedCubesResult result = new LoadDamagedCubesResult();

			if(CacheDTO.cubesWeRepair != null)
			{
				result.cubesWeRepair = new Dictionary<uint, uint>(CacheDTO.cubesWeRepair);
			}

			if(_answer != null && _answer.succeed != null)
			{
				_answer.succeed(result);
			}
		}
	}
}
