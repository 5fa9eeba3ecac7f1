/*
 * Fetches the player's cube inventory, a map from cube ID to count, with RetrieveCubeInventory. It
 * caches a copy in CacheDTO.inventory and answers with a further copy, so the receiver's
 * dictionary is separate from the cache. No cache check happens before sending.
 */
using PlayerIOClient;
using Services.Web.Internal;
using Svelto.ServiceLayer;
using Utility;
using System.Collections.Generic;

namespace Services.Web
{
	internal sealed class LoadInventoryRequest : BaseService, IServiceRequest,
		IAnswerOnComplete<Dictionary<uint, uint>>, ILoadUserCubeInventoryRequest
	{
		public LoadInventoryRequest() :
			base(StringCode.LOAD_INVENTORY) { }

		public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<uint, uint>> answer)
		{
			_answer = answer;

			return this;
		}

		protected override Message SetupMessage()
		{
			return Message.Create("RetrieveCubeInventory");
		}

		protected override void ParseData(Message mex)
		{
			int totalSlotNum = mex.GetInt(0);

			// Position 0 holds the pair count, so pair i sits at positions 2i + 1 and 2i + 2; for
			// example, pair 2 is read from positions 5 and 6. A repeated cube ID makes Add throw.
			const uint INDEX_SHIFT = 1;

			Dictionary<uint, uint> inventory = new Dictionary<uint, uint>();
			
			for(uint i = 0; i < totalSlotNum; i++)
			{
				inventory.Add(
				mex.GetUInt((uint)(i * 2 + INDEX_SHIFT)),
				mex.GetUInt((uint)(i * 2 + 1 + INDEX_SHIFT))
				);
			}

			CacheDTO.inventory = new Dictionary<uint, uint>(inventory);	

			_onSuccessCallback = delegate
			{
				IServiceAnswer<Dictionary<uint, uint>> answer =
					_answer as IServiceAnswer<Dictionary<uint, uint>>;

				if(answer != null && answer.succeed != null)
				{
					answer.succeed(new Dictionary<uint, uint>(CacheDTO.inventory));
				}
			};
		}
	}
}
