/*
 * Loads the cube list from the service layer once the framework is initialized and answers
 * per-cube lookups of ratings, health, shields and flags. Callers hand a callback to
 * RunWhenCubeListLoaded: it runs at once if the list is present, or is queued until the load
 * answer arrives. The lookup methods read cubeList directly, so they must only be called after
 * loading. Each one returns a fallback value and logs an error when the id is missing.
 */
using System;
using System.Collections.Generic;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

internal sealed class CubeRatingData : IWaitForFrameworkInitialization
{
	[Inject(true)]
	public IServiceRequestFactory serviceFactory { private get; set; }

	public Action RunWhenCubeListLoaded
	{
		set
		{
			if (this.cubeList != null)
			{
				value();
			}
			else
			{
				// Callbacks set before loading are combined into one multicast delegate and run in
				// the order they were set.
				this._runWhenCubeListLoaded += value;
			}
		}
	}

	public void OnFrameworkInitialized()
	{
		this.Initialize();
	}

	private void Initialize()
	{
		ILoadCubeListRequest loadCubeListRequest = this.serviceFactory.Create<ILoadCubeListRequest>();
		loadCubeListRequest.SetAnswer(new ServiceAnswer<Dictionary<CubeTypeID, CubeListData>>(delegate(Dictionary<CubeTypeID, CubeListData> list)
		{
			this.cubeList = list;
			this._runWhenCubeListLoaded();
			// The queued callbacks are replaced by an empty delegate after running, so they cannot
			// run a second time.
			this._runWhenCubeListLoaded = delegate()
			{
			};
		}, delegate(ServiceBehaviour behaviour)
		{
			// On failure, the exception is logged (or a substitute if none was recorded) and the
			// standard error window is shown. cubeList stays null, so queued callbacks never run.
			if (behaviour.exceptionThrown != null)
			{
				Debug.LogException(behaviour.exceptionThrown);
			}
			else
			{
				Debug.LogException(new Exception("ServiceBehaviour returned from ILoadCubeListRequest was null"));
			}
			ErrorWindow.ShowStandardErrorWindow(behaviour);
		}));
		loadCubeListRequest.Execute();
	}

	public bool IsCubeValid(CubeTypeID id)
	{
		return this.cubeList.ContainsKey(id);
	}

	public float GetCubeRobotRating(CubeTypeID id)
	{
		CubeListData cube;
		if (this.TryGetCube(id, out cube))
		{
			return (float)cube.robotRating;
		}
		return 1f;
	}

	public uint GetCubeCPURating(CubeTypeID id)
	{
		CubeListData cube;
		if (this.TryGetCube(id, out cube))
		{
			return cube.cpuRating;
		}
		return 1U;
	}

	public float GetCubeCPUMultiplier(CubeTypeID id)
	{
		CubeListData cube;
		if (this.TryGetCube(id, out cube))
		{
			return cube.cpuMultiplier;
		}
		return 1f;
	}

	public float GetCubeDestroyedAward(CubeTypeID id)
	{
		CubeListData cube;
		if (this.TryGetCube(id, out cube))
		{
			return cube.destroyAward;
		}
		return 0f;
	}

	public int GetCubeHealth(CubeTypeID id)
	{
		CubeListData cube;
		if (this.TryGetCube(id, out cube))
		{
			return cube.health;
		}
		return 1;
	}

	public int GetCubeShields(CubeTypeID id)
	{
		CubeListData cube;
		if (this.TryGetCube(id, out cube))
		{
			return cube.shields;
		}
		return 0;
	}

	public bool IsPilotSeat(CubeTypeID id)
	{
		CubeListData cube;
		return this.TryGetCube(id, out cube) && cube.isPilotSeat;
	}

	public bool IsMegabot(CubeTypeID id)
	{
		CubeListData cube;
		return this.TryGetCube(id, out cube) && cube.isMegabot;
	}

	public bool IsIncompatibleWithMegabot(CubeTypeID id)
	{
		CubeListData cube;
		return this.TryGetCube(id, out cube) && cube.isMegaIncompatible;
	}

	/// <summary>
	/// A miss logs the id and leaves result at its default. Each getter then returns its own
	/// fallback: 1 for robot rating, CPU rating, CPU multiplier and health, 0 for destroy award and
	/// shields, and false for the three flags.
	/// </summary>
	private bool TryGetCube(CubeTypeID id, out CubeListData result)
	{
		if (this.cubeList.TryGetValue(id, out result))
		{
			return true;
		}
		Utility.Console.LogError(string.Format("Cube not found: {0}", id));
		return false;
	}

	private Dictionary<CubeTypeID, CubeListData> cubeList;

	/// <summary>
	/// Starts as an empty delegate, so invoking it works even when nothing was queued.
	/// </summary>
	private Action _runWhenCubeListLoaded = delegate()
	{
	};
}
