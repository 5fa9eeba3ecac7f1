/*
 * Loads the Galaxy Cash price point table. It reuses CacheDTO.galaxyTable when present and
 * otherwise sends LoadGalaxyCash. ParseData turns the reply into a table keyed by the entry ID as
 * a string, where each entry maps five currency codes to price strings. It caches the table and
 * sets the answer callback.
 */
using System.Collections.Generic;
using Services.Web;
using Services.Web.Internal;
using PlayerIOClient;
using Svelto.ServiceLayer;

namespace Services.Web
{
	internal sealed class LoadGalaxyCashPricePointsRequest : BaseService, IServiceRequest,
			IAnswerOnComplete<GalaxyCashEntryPointTable>, ILoadGalaxyCashEntryPointRequest
	{
		public LoadGalaxyCashPricePointsRequest() :
			base(StringCode.LOAD_CASHPOINTS) { }
		
		public IServiceRequest SetAnswer(IServiceAnswer<GalaxyCashEntryPointTable> answer)
		{
			_answer = answer;
			return this;
		}

		public override void Execute()
		{
			if(CacheDTO.galaxyTable == null)
			{
				base.Execute();
			}
			else
			{
				IServiceAnswer<GalaxyCashEntryPointTable> answer =
					_answer as IServiceAnswer<GalaxyCashEntryPointTable>;

				// The cached branch wraps the cached table in a new GalaxyCashEntryPointTable and
				// expects an answer to have been set.
				answer.succeed(new GalaxyCashEntryPointTable(CacheDTO.galaxyTable));
			}
		}

		protected override Message SetupMessage()
		{
			return Message.Create("LoadGalaxyCash");
		}

		protected override void ParseData(Message data)
		{
			GalaxyCashEntryPointTable table = new GalaxyCashEntryPointTable();

			uint index = 0;

			int numMsgEntries = data.GetInt(index++);
			// Each entry is an ID followed by five strings in USD, GBP, EUR, RUB, JPY order, so 3
			// entries make 1 + 3 × 6 = 19 fields. A repeated ID overwrites the earlier entry.
			for(int i = 0; i < numMsgEntries; ++i)
			{
				uint key = data.GetUInt(index++);

				Dictionary<string, string> value = new Dictionary<string, string>();
				value["USD"] = data.GetString(index++);
				value["GBP"] = data.GetString(index++);
				value["EUR"] = data.GetString(index++);
				value["RUB"] = data.GetString(index++);
				value["JPY"] = data.GetString(index++);

				table.table[key.ToString()] = value;
			}

			CacheDTO.galaxyTable = table;

			_onSuccessCallback = delegate
			{
				IServiceAnswer<GalaxyCashEntryPointTable> answer =
					_answer as IServiceAnswer<GalaxyCashEntryPointTable>;

				if(answer != null && answer.succeed != null)
				{
					answer.succeed(table);
				}
			};
		}
	}
}
