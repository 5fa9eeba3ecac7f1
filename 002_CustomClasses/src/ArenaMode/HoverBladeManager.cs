/*
 * Coordinates one machine's hover blades. Initialisation stores the blades, points each back at
 * this manager and registers for ticks. Each Tick counts the active blades, and only when that
 * count changes does it flag the highest-level blade as first, rescale diminishing returns and
 * spread the average height bonus over every blade. SetOwner needs the modifier container stored
 * during initialisation, and it listens for two player modifiers whose product becomes the speed
 * modifier. Alignment rectifier start and end switch blade functionals off and on.
 */
using System.Collections.Generic;
using System.Linq;
using CustomClasses;
using Framework;
using Framework.ES;
using Framework.Tick;
using Simulation;
using UnityEngine;

namespace ArenaMode
{
	internal sealed class HoverBladeManager : IComponent, ITickable, IAssignOwner, IAlignmentRectifierPausable
	{
		private List<CubeHoverBlade> _hoverBlades = new List<CubeHoverBlade>();

		private PlayerModifierContainer _playerModifierContainer;

		private int _numberHoverBlades;

		private int _ownerId;

		private bool _functionalsEnabled = true;

		internal float _speedModifier { get; private set; }

		public void InitialiseMachineHoverBlades(GameObject machineRoot, PlayerModifierContainer modifiersContainer, ITicker ticker, CubeHoverBlade[] hovers)
		{
			if (hovers.Length != 0)
			{
				_hoverBlades.AddRange(hovers);
				for (int i = 0; i < _hoverBlades.Count; i++)
				{
					_hoverBlades[i].manager = this;
				}
				// Registration happens only when blades were given, so a machine with no hover
				// blades is never ticked.
				ticker.Add(this);
			}
			_playerModifierContainer = modifiersContainer;
		}

		public void SetOwner(int ownerPlayerId, int machineId)
		{
			_ownerId = ownerPlayerId;
			// Starts at 1 so speed is unscaled until either listener fires.
			_speedModifier = 1f;
			_playerModifierContainer.AddListener(ownerPlayerId, 120000, OnSpeedModifierChanged, false);
			_playerModifierContainer.AddListener(ownerPlayerId, 120008, OnSpeedModifierChanged, false);
		}

		private void OnSpeedModifierChanged(int modifierId, float value)
		{
			switch (modifierId)
			{
			case 120000:
				// Each callback multiplies the changed value by the current value of the other
				// modifier: 1.2 here with 0.5 for 120008 gives 0.6.
				_speedModifier = value * _playerModifierContainer.GetModifierValue(_ownerId, 120008);
				break;
			case 120008:
				_speedModifier = value * _playerModifierContainer.GetModifierValue(_ownerId, 120000);
				break;
			}
		}

		public void AlignmentRectifierStarted()
		{
			_functionalsEnabled = false;
			UpdateFunctionalStates();
		}

		public void AlignmentRectifierEnded()
		{
			_functionalsEnabled = true;
			UpdateFunctionalStates();
		}

		public void Tick(float deltaTime)
		{
			// Drop blades whose objects were destroyed before counting, so the loops below never
			// touch them.
			_hoverBlades.RemoveAll((CubeHoverBlade h) => h == null);
			int num = 0;
			for (int i = 0; i < _hoverBlades.Count; i++)
			{
				CubeHoverBlade cubeHoverBlade = _hoverBlades[i];
				if (cubeHoverBlade.gameObject.activeSelf)
				{
					num++;
				}
			}
			// This runs only on a change in count; _numberHoverBlades starts at 0, so the first
			// tick with any active blade triggers it.
			if (_numberHoverBlades != num)
			{
				UpdateHoverBladeCount(num);
				UpdateFunctionalStates();
			}
		}

		private void UpdateFunctionalStates()
		{
			int count = _hoverBlades.Count;
			float num = 0f;
			int num2 = 0;
			if (count != 0)
			{
				for (int i = 0; i < count; i++)
				{
					CubeHoverBlade cubeHoverBlade = _hoverBlades[i];
					if (cubeHoverBlade.gameObject.activeSelf && cubeHoverBlade.otherHoverHeightBonus > float.Epsilon)
					{
						num += cubeHoverBlade.otherHoverHeightBonus;
						num2++;
					}
				}
				// The bonus is averaged over active blades with a positive bonus only: bonuses 2
				// and 4 add 3 to every blade; with none, 0 is added and heights return to their
				// originals.
				if (num2 != 0)
				{
					num /= num2;
				}
			}
			for (int j = 0; j < count; j++)
			{
				CubeHoverBlade cubeHoverBlade2 = _hoverBlades[j];
				cubeHoverBlade2.SetFunctionalsEnabled(_functionalsEnabled);
				cubeHoverBlade2.maxHoverHeight = cubeHoverBlade2.maxHoverHeightOriginal + num;
			}
		}

		private void UpdateHoverBladeCount(int numHoverBlades)
		{
			_numberHoverBlades = numHoverBlades;
			if (_numberHoverBlades != 0)
			{
				// Sorting by level descending makes the highest-level active blade the one flagged
				// first; inactive blades keep their old values.
				CubeHoverBlade[] array = _hoverBlades.OrderByDescending((CubeHoverBlade x) => x.Level).ToArray();
				int num = array.Length;
				bool flag = false;
				for (int i = 0; i < num; i++)
				{
					CubeHoverBlade cubeHoverBlade = array[i];
					if (cubeHoverBlade.gameObject.activeSelf)
					{
						if (!flag)
						{
							cubeHoverBlade.firstHoverBlade = true;
							flag = true;
						}
						else
						{
							cubeHoverBlade.firstHoverBlade = false;
						}
						cubeHoverBlade.numHoverBlades = numHoverBlades;
						cubeHoverBlade.diminishingReturns.CalculateDiminishingReturnsScale(numHoverBlades);
						cubeHoverBlade.brakeDiminishingReturns.CalculateDiminishingReturnsScale(numHoverBlades);
						// The brake scale is kept within 0.9 to 1.
						cubeHoverBlade.brakeDiminishingReturns.diminishingReturnsValue = Mathf.Clamp(cubeHoverBlade.brakeDiminishingReturns.diminishingReturnsValue, 0.9f, 1f);
					}
				}
			}
		}

		public float GetAverageHoverHeight(CubeHoverBlade ignoreCube)
		{
			// Starting at 1e-5 instead of 0 keeps the result above zero when no other active blade
			// exists; heights 2 and 4 give 3.000005.
			float num = 1E-05f;
			int num2 = 0;
			for (int i = 0; i < _hoverBlades.Count; i++)
			{
				CubeHoverBlade cubeHoverBlade = _hoverBlades[i];
				if (cubeHoverBlade.gameObject.activeSelf && cubeHoverBlade != ignoreCube)
				{
					num += cubeHoverBlade.desiredHoverHeight;
					num2++;
				}
			}
			if (num2 > 0)
			{
				num /= num2;
			}
			return num;
		}
	}
}
