/*
 * Fetches the table of cube types and their stats. When CacheDTO.cubeList is already filled it
 * answers from that; otherwise it sends a LoadCubeItemList message through BaseService. ParseData
 * decodes the reply into a dictionary keyed by CubeTypeID and stores it in the cache so later
 * requests skip the round trip. It then hands the dictionary to the answer through
 * _onSuccessCallback. Listeners added with OnComplete are kept in _onComplete and fire from
 * TaskComplete on both the cached and the fetched path, which also marks the request done.
 */
using System;
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;
using Svelto.Tasks;
using UnityEngine;
using Services.Web.Internal;
using System.Collections.Generic;

namespace Services.Web
{
	internal sealed class LoadCubeListRequest : BaseService, IServiceRequest, IAbstractTask,
		IAnswerOnComplete<Dictionary<CubeTypeID, CubeListData>>, ILoadCubeListRequest

	{
		const uint placementFacesAll = 63u;
		Action<bool> _onComplete;
		
		public bool isDone { get; private set; }
		public float progress { get; private set; }

		public LoadCubeListRequest() :
			base(StringCode.LOAD_CUBE_LIST) { }

		public IAbstractTask OnComplete(Action<bool> action)
		{
			_onComplete += action;
			return this;
		}

		public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<CubeTypeID, CubeListData>> answer)
		{
			_answer = answer;

			return this;
		}

		public override void Execute()
		{
			// A cached list is returned synchronously. This branch calls succeed directly, so
			// SetAnswer must have been given an answer with succeed set before Execute runs.
			if(CacheDTO.cubeList == null)
			{
				base.Execute();
			}
			else
			{
				IServiceAnswer<Dictionary<CubeTypeID, CubeListData>> answer =
					_answer as IServiceAnswer<Dictionary<CubeTypeID, CubeListData>>;

				answer.succeed(CacheDTO.cubeList);
				TaskComplete();
			}
		}

		protected override Message SetupMessage()
		{
			return Message.Create("LoadCubeItemList");
		}

		protected override void ParseData(Message data)
		{
			Dictionary<CubeTypeID, CubeListData> dict = new Dictionary<CubeTypeID, CubeListData>();

			uint index = 0;

			// The reply is a count followed by 20 fields per cube, in the order read below, so
			// cube k starts at position 1 + 20k. For example, two cubes span positions 0 to 40.
			// Adding, removing or reordering a read shifts every later field.
			int numberCubes = data.GetInt(index++);

			for(int i = 0; i < numberCubes; i++)
			{
				uint cubeTypeId = data.GetUInt(index++);
				float cubeMass = data.GetFloat(index++);
				uint price = data.GetUInt(index++);
				float height = data.GetFloat(index++);
				int defaultQuantity = data.GetInt(index++);
				bool runtimeSpawnable = data.GetBoolean(index++);

				int maxQuantity = data.GetInt(index++);
				float repairPricePerUnit = data.GetFloat(index++);

				bool disposable = data.GetBoolean(index++);
				bool fire = data.GetBoolean(index++);
				bool burnable = data.GetBoolean(index++);
				bool explosive =  data.GetBoolean(index++);

				WeaponCategory cubeCategory = (WeaponCategory)data.GetUInt(index++);

				uint placementFaces = data.GetUInt(index++);
				uint placementFacesDefault = data.GetUInt(index++);

				float damageResistance = data.GetFloat(index++);
				float damageMultiplier = data.GetFloat(index++);
				float energyMitigation = data.GetFloat(index++);
				bool cpuBasedUnlock = data.GetBoolean(index++);
				float cpuResource = data.GetFloat(index++);

				Dictionary<string, object> xCubeStats = null;
				string itemDescription = null;
				
				// This one cube type ID gets a description and a LIFT stat filled in locally, and
				// every other cube leaves both null. 430f.ToString() yields "430", so the stat
				// reads "430 kgf".
				if(cubeTypeId == 3425997036u)
				{
					itemDescription = "Stable, dampened helium tank with controllable lift.";
					xCubeStats = new Dictionary<string, object>();
					xCubeStats.Add("LIFT", 430f.ToString() + " kgf");
				}

				// The constructor arguments are not in wire order, since repairPricePerUnit and
				// runtimeSpawnable sit elsewhere, so match them by name when editing. Add throws
				// if a cube type ID repeats in the reply.
				dict.Add(
					(CubeTypeID)cubeTypeId,
					new CubeListData(cubeMass,
		                       price,
		                       repairPricePerUnit,
		                       height,
		                       defaultQuantity,
		                       maxQuantity,
		                       cubeCategory,
		                       placementFaces,
		                       runtimeSpawnable,
		                       disposable, fire, burnable, explosive,
							   placementFacesDefault,
							   damageResistance, damageMultiplier, energyMitigation, cpuBasedUnlock, cpuResource, xCubeStats,
							   itemDescription));
			}

			// The cache is filled before the answer callback is set, so the next Execute takes the
			// cached branch.
			CacheDTO.cubeList = dict;

			_onSuccessCallback = delegate
			{
				IServiceAnswer<Dictionary<CubeTypeID, CubeListData>> answer =
					_answer as IServiceAnswer<Dictionary<CubeTypeID, CubeListData>>;

				if(answer != null && answer.succeed != null)
				{
					answer.succeed(dict);
				}
			};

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
