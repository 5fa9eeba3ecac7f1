using System.Collections;
using System.Collections.Generic;
using Svelto.Tasks;
using UnityEngine;
using Xunit;

// The tasks run on the engine stand-in's frame loop, which is shared state.
[Collection("EngineLoop")]
public class SveltoTaskTests
{
	class FlagTask : ITask
	{
		public bool isDone { get; set; }
		public bool executed;
		public void Execute() { executed = true; }
	}

	static IEnumerator Step(List<string> log, string name, int frames)
	{
		for (int i = 0; i < frames; i++)
			yield return null;
		log.Add(name);
	}

	[Fact]
	public void SerialCollectionRunsInOrderOnTheFrameLoop()
	{
		var log = new List<string>();
		var serial = new SerialTaskCollection();
		serial.Add(Step(log, "slow", 3));
		serial.Add(Step(log, "fast", 1));
		serial.onComplete += () => log.Add("done");

		TaskRunner.Instance.Run(serial);
		EngineLoop.RunFrames(10);

		Assert.Equal(new[] { "slow", "fast", "done" }, log);
	}

	[Fact]
	public void ParallelCollectionWaitsForEveryTask()
	{
		var log = new List<string>();
		var task = new FlagTask();
		var parallel = new ParallelTaskCollection();
		parallel.Add(Step(log, "slow", 3));
		parallel.Add(Step(log, "fast", 1));
		parallel.Add(task);
		parallel.onComplete += () => log.Add("done");

		TaskRunner.Instance.Run(parallel);
		EngineLoop.RunFrames(10);
		Assert.True(task.executed);
		Assert.Equal(new[] { "fast", "slow" }, log);

		task.isDone = true;
		EngineLoop.RunFrames(2);
		Assert.Equal("done", log[2]);
	}

	[Fact]
	public void StoppedRoutineDoesNotContinue()
	{
		var log = new List<string>();
		var routine = TaskRunner.Instance.CreateTask(Step(log, "ran", 2));

		routine.Start();
		routine.Stop();
		EngineLoop.RunFrames(5);

		Assert.Empty(log);
	}
}
