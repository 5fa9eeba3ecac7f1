using System;
using System.IO;
using System.Linq;
using CustomClasses;
using UnityEngine;
using Xunit;

// The custom logger writes the game's log lines, as plain text, into Logs beside the data folder.
[Collection("EngineLoop")]
public class CustomLoggerTests
{
	[Fact]
	public void LoggedLinesReachTheFileWithoutRichTextWhenTheLoggerCloses()
	{
		string root = Directory.CreateTempSubdirectory("htests-logs").FullName;
		Directory.CreateDirectory(root + "/Game_Data");
		string old = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", root + "/Game_Data");
		try
		{
			var go = new GameObject("logger");
			var logger = go.AddComponent<CustomLogger>();
			logger.logType = CustomLogType.All;
			logger.filename = "test";
			EngineLoop.RunFrames(1);

			Utility.Console.Log("<color=red>boom</color> <b>now</b>");
			UnityEngine.Object.Destroy(go);
			EngineLoop.RunFrames(1);
			Utility.Console.Log("after close");

			string text = File.ReadAllText(Directory.GetFiles(root + "/Logs", "log_test_*.log").Single());
			Assert.Contains("[Log] boom now", text);
			Assert.DoesNotContain("after close", text);
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", old);
			Directory.Delete(root, true);
		}
	}
}
