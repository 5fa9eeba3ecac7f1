using System;
using System.Collections;
using System.Collections.Generic;
using Framework.ES;
using UnityEngine;

/// <summary>
/// Runs the scene's world switch steps (IRunOnWorldSwitching): the ones that are not fade-ins
/// while the world switches away, the fade-ins once the new world has loaded. Steps run in order
/// of priority; steps of equal priority run together, and the next group waits for the longest.
/// </summary>
internal sealed class WorldSwitchingEngine : IEngine
{
	readonly List<IRunOnWorldSwitching> _steps = new List<IRunOnWorldSwitching>();

	public WorldSwitchingEngine(IDispatchWorldSwitching worldSwitching)
	{
		worldSwitching.OnWorldIsSwitching.Add(RunSteps(false));
		worldSwitching.OnWorldJustSwitched += isWorkshop => TaskRunner.Instance.Run(RunSteps(true));
	}

	public Type[] AcceptedComponents()
	{
		return new Type[] { typeof(IRunOnWorldSwitching) };
	}

	public void Add(IComponent component)
	{
		IRunOnWorldSwitching step = component as IRunOnWorldSwitching;
		if (step != null && !_steps.Contains(step))
			_steps.Add(step);
	}

	public void Remove(IComponent component)
	{
		_steps.Remove(component as IRunOnWorldSwitching);
	}

	IEnumerator RunSteps(bool fadeIn)
	{
		List<IRunOnWorldSwitching> steps = _steps.FindAll(step => step.FadeIn == fadeIn);
		steps.Sort((a, b) => a.Priority.CompareTo(b.Priority));
		bool isWorkshop = WorldSwitching.isMothership;

		int index = 0;
		while (index < steps.Count)
		{
			int priority = steps[index].Priority;
			float duration = 0f;
			for (; index < steps.Count && steps[index].Priority == priority; index++)
			{
				steps[index].Execute(isWorkshop);
				duration = Mathf.Max(duration, steps[index].Duration);
			}

			while ((duration -= Time.deltaTime) > 0f)
				yield return null;
		}
	}
}
