/*
 * Shows a single seat prompt while the avatar is near a chair. The engine collects chair
 * components, plus one launcher component that serves as the avatar. Each tick it tests the active
 * chairs and toggles the prompt object, which is built once during framework initialization.
 */
using System;
using System.Collections.Generic;
using Framework.ES;
using Framework.Tick;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
	internal sealed class ChairLabelEngine : IWaitForFrameworkInitialization, IEngine, ITickable
	{
		public ChairLabelEngine(IGameObjectFactory factory)
		{
			this._factory = factory;
			this._ready = false;
			this._chairs = new List<CubeChair>();
		}

		public Type[] AcceptedComponents()
		{
			return new Type[]
			{
				typeof(CubeChair),
				typeof(CubeLauncher)
			};
		}

		public void OnFrameworkInitialized()
		{
			this._label = this._factory.Build("SeatPrompt");
			this._label.SetActive(false);
		}

		public void Add(IComponent component)
		{
			if (component is CubeChair)
			{
				this._chairs.Add(component as CubeChair);
			}
			if (component is CubeLauncher)
			{
				// Only one avatar is tracked: a later launcher replaces it, and removing any
				// launcher clears it.
				this._avatar = (component as CubeLauncher);
			}
			// Ready means there is both an avatar and at least one chair; Tick hides the prompt
			// otherwise.
			this._ready = (this._avatar != null && this._chairs.Count > 0);
		}

		public void Remove(IComponent component)
		{
			if (component is CubeChair)
			{
				this._chairs.Remove(component as CubeChair);
			}
			if (component is CubeLauncher)
			{
				this._avatar = null;
			}
			this._ready = (this._avatar != null && this._chairs.Count > 0);
		}

		public void Tick(float delta)
		{
			if (!this._ready)
			{
				if (this._label.activeSelf)
				{
					this._label.SetActive(false);
				}
			}
			else
			{
				bool flag = false;
				if (this._chairs.Count > 0 && this._avatar != null)
				{
					// While the avatar is inactive, the prompt keeps whatever state it had.
					if (!this._avatar.gameObject.activeSelf)
					{
						return;
					}
					foreach (CubeChair cubeChair in this._chairs)
					{
						if (!(cubeChair == null) && cubeChair.go.activeSelf)
						{
							Vector3 position = cubeChair.transform.position;
							Vector3 position2 = this._avatar.transform.position;
							Vector3 forward = this._avatar.transform.forward;
							Vector3 a = position - position2;
							// Comparing squared distances avoids a square root. Inside the near
							// radius the prompt shows whatever way the avatar faces.
							if (a.sqrMagnitude < cubeChair.nearDistanceCheck * cubeChair.nearDistanceCheck)
							{
								flag = true;
								break;
							}
							if (a.sqrMagnitude < cubeChair.farDistanceCheck * cubeChair.farDistanceCheck)
							{
								Vector3 normalized = a.normalized;
								// Between the near and far radius the chair must also lie in
								// front: the dot product of two unit vectors is the cosine of
								// their angle, so a threshold of 0.5 accepts chairs within 60
								// degrees of forward.
								if (Vector3.Dot(normalized, forward) > cubeChair.cosineAngleCheck)
								{
									flag = true;
									break;
								}
							}
						}
					}
				}
				if (flag)
				{
					this._label.SetActive(true);
				}
				else if (this._label.activeSelf)
				{
					this._label.SetActive(false);
				}
			}
		}

		private List<CubeChair> _chairs;

		private CubeLauncher _avatar;

		private GameObject _label;

		private IGameObjectFactory _factory;

		private bool _ready;
	}
}
