/*
 * Loads the robot in the player's current garage slot. When the current slot is known and its
 * entry already holds a machine model, Execute answers from CacheDTO; otherwise it sets progress
 * to halfway and sends LoadCurrentRobot. ParseData records the slot as current and stores the
 * decoded model in that slot's GarageSlotData. It then sets the answer callback, which, like the
 * cached path, goes through OnParseSuccess to build the result from the cached model.
 */
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;
using Svelto.Tasks;
using CustomClasses;
using System;
using Services.Web.Internal;
using UnityEngine;

namespace Services.Web
{
	internal sealed class LoadCurrentMachineRequest : BaseService, IServiceRequest,
		IAnswerOnComplete<LoadMachineResult>, ILoadCurrentMachineRequest, IAbstractTask
	{
		Action<bool> _onComplete;
		public bool isDone { get; private set; }
		public float progress { get; private set; }

		public LoadCurrentMachineRequest() :
			base(StringCode.LOAD_MACHINE) { }

		public IAbstractTask OnComplete(Action<bool> action)
		{
			_onComplete += action;
			return this;
		}

		public IServiceRequest SetAnswer(IServiceAnswer<LoadMachineResult> answer)
		{
			_answer = answer;
			return this;
		}

		public override void Execute()
		{
			// All three checks are needed. CacheDTO.currentGarageSlot is a one-element array
			// holding the slot number, and a slot entry can exist without a model, for example one
			// filled only with name and class by LoadGarageDataRequest.
			if(CacheDTO.currentGarageSlot != null && CacheDTO.garageSlots.ContainsKey(CacheDTO.currentGarageSlot[0]) && CacheDTO.garageSlots[CacheDTO.currentGarageSlot[0]].machineModel != null)
			{
				OnParseSuccess(_answer as IServiceAnswer<LoadMachineResult>);
				TaskComplete();
			}
			else
			{
                progress = 0.5f;
				base.Execute();
			}
		}

		protected override Message SetupMessage()
		{
			return Message.Create("LoadCurrentRobot");
		}

		void OnParseSuccess(IServiceAnswer<LoadMachineResult> answer)
		{
			if(answer != null && answer.succeed != null)
			{
				LoadMachineResult result = new LoadMachineResult();
				// This falls back to slot 0 when no current slot is recorded, and the garageSlots
				// lookup below then needs an entry for that slot.
				uint currentSlot = 0;
				if(CacheDTO.currentGarageSlot != null)
				{
					currentSlot = CacheDTO.currentGarageSlot[0];
				}
				result.garageSlot = currentSlot;
				result.model = new MachineModel(CacheDTO.garageSlots[currentSlot].machineModel);
				answer.succeed(result);
			}
		}

		protected override void ParseData(Message mex)
		{
			uint index = 0;

			uint slot = mex.GetUInt(index++);
			byte[] robot = mex.GetByteArray(index++);

			// The reply holds the slot, then the robot bytes, then a format flag. The flag is
			// stored globally before BuildMachineModel decodes the bytes.
			InternalSettings.UseCompressedMachineFormat = mex.GetBoolean(index++);

			Utility.Console.Log(string.Format("[LoadCurrentMachine] Using compressed format: {0}", InternalSettings.UseCompressedMachineFormat));

			MachineModel model = RobotFormatUtility.BuildMachineModel(robot);

			// The array is created on first use and then overwritten in place, and a missing slot
			// entry is added, so OnParseSuccess can find the model under this slot.
			if(CacheDTO.currentGarageSlot == null)
			{
				CacheDTO.currentGarageSlot = new uint[]{ 0 };
			}
			CacheDTO.currentGarageSlot[0] = slot;
			if(!CacheDTO.garageSlots.ContainsKey(slot))
			{
				CacheDTO.garageSlots.Add(slot, new GarageSlotData());
			}
			CacheDTO.garageSlots[slot].machineModel = model;

			_onSuccessCallback = delegate
			{
				IServiceAnswer<LoadMachineResult> answer =
					_answer as IServiceAnswer<LoadMachineResult>;
				OnParseSuccess(answer);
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
