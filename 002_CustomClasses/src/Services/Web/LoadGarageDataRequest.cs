/*
 * Loads a summary of every garage slot (name, tier, cube count, reward flag, sunk cubes and robot
 * class) plus the index of the current slot. A cached response under five minutes old is replayed
 * through the same callback shape as a fresh one; otherwise BaseService sends LoadGarageData and
 * ParseData decodes the reply. ParseData also updates CacheDTO.currentGarageSlot and each slot's
 * name and class in CacheDTO.garageSlots, which LoadCurrentMachineRequest reads. Listeners added
 * through OnComplete fire after the answer on either path.
 */
using System;
using System.Collections.Generic;
using CustomClasses;
using PlayerIOClient;
using Services.Web.Internal;
using Svelto.ServiceLayer;
using Utility;

namespace Services.Web
{
	internal class LoadGarageDataRequest : BaseService, IServiceRequest, Svelto.Tasks.IAbstractTask,
		IAnswerOnComplete<LoadGarageDataRequestResponse>, ILoadGarageDataRequest
	{
		public bool isDone { get; private set; }
		public float progress { get; private set; }

		event Action<bool> _onComplete;

		public LoadGarageDataRequest() :
			base(StringCode.LOAD_GARAGE_DATA) { }

		public Svelto.Tasks.IAbstractTask OnComplete(Action<bool> action)
		{
			_onComplete += action;
			return this;
		}

		public IServiceRequest SetAnswer(IServiceAnswer<LoadGarageDataRequestResponse> answer)
		{
			_answer = answer;
			return this;
		}

		protected override Message SetupMessage()
		{
			return Message.Create("LoadGarageData");
		}

		public override void Execute()
		{
			// The cached path builds the callback and runs it at once. It refreshes
			// currentGarageSlot on the cached response because LoadCurrentMachineRequest can
			// change the current slot after the response was stored.
			if (CacheDTO.garageDataResponse != null && CacheDTO.garageDataResponseExpiry > DateTime.UtcNow)
			{
				_onSuccessCallback = delegate
				{
					IServiceAnswer<LoadGarageDataRequestResponse> answer =
						_answer as IServiceAnswer<LoadGarageDataRequestResponse>;

					isDone = true;
					progress = 1.0f;
					if (answer != null && answer.succeed != null)
					{
						if (CacheDTO.currentGarageSlot != null)
						{
							CacheDTO.garageDataResponse.currentGarageSlot = CacheDTO.currentGarageSlot[0];;
						}
						answer.succeed(CacheDTO.garageDataResponse);
					}

					if (_onComplete != null)
						_onComplete(true);
				};
				_onSuccessCallback();
			}
			else
			{
				base.Execute();
			}
		}

		protected override void ParseData(Message mex)
		{
			LoadGarageDataRequestResponse response = new LoadGarageDataRequestResponse();
			uint index = 0;
			List<GarageSlotDependency> dependencies = new List<GarageSlotDependency>();
			// The header is the slot count and then the current slot. Each slot then reads a name,
			// tier, cube count, reward flag, a sunk-cube count followed by that many ID/amount
			// pairs, and a class. Slot numbers come from position, running from 0 to count − 1.
			uint robotSlotCount = mex.GetUInt(index++);

			// Read current active robot slot
			uint currentRobotSlot = mex.GetUInt(index++);
			CacheDTO.currentGarageSlot = new uint[]{ currentRobotSlot };
			response.currentGarageSlot = currentRobotSlot;

			for(uint i = 0; i < robotSlotCount; i++)
			{
				GarageSlotDependency dependency = new GarageSlotDependency(i);

				dependency.name = mex.GetString(index++);
				dependency.robotTier = mex.GetUInt(index++);
				dependency.numberCubes = mex.GetUInt(index++);
				dependency.canBeRewarded = mex.GetBoolean(index++);

				Dictionary<uint, uint> sunkCubes = new Dictionary<uint, uint>();
				uint sunkCubesCount = mex.GetUInt(index++);
				// Add throws if a cube ID repeats within one slot.
				for(int s = 0; s < sunkCubesCount; s++)
				{
					sunkCubes.Add(
						mex.GetUInt(index++),
						mex.GetUInt(index++)
					);
				}
				dependency.sunkCubes = sunkCubes;

				dependency.roboClass = (RobotClass)mex.GetInt(index++);

				dependencies.Add(dependency);

				GarageSlotData data = new GarageSlotData();

				// Reusing the existing entry keeps its machine model. Writing it back both adds
				// new slots and stores the update.
				if(CacheDTO.garageSlots.ContainsKey(i))
				{
					data = CacheDTO.garageSlots[i];
				}

				data.name = dependency.name;
				data.roboclass = dependency.roboClass;

				CacheDTO.garageSlots[i] = data;
			}

			response.garageSlots = dependencies;

			_onSuccessCallback = delegate
			{
				IServiceAnswer<LoadGarageDataRequestResponse> answer =
					_answer as IServiceAnswer<LoadGarageDataRequestResponse>;

				isDone = true;
				progress = 1.0f;

				if (answer != null && answer.succeed != null)
				{
					answer.succeed(response);

					// The response is cached only when the previous entry has expired and an
					// answer with succeed is set, and the new entry then lives for five minutes.
					if(CacheDTO.garageDataResponseExpiry < DateTime.UtcNow)
					{
						CacheDTO.garageDataResponse = response;
						CacheDTO.garageDataResponseExpiry = DateTime.UtcNow + TimeSpan.FromMinutes(5);
					}
				}

				if (_onComplete != null)
					_onComplete(true);
			};
		}
	}
}
