using System;
using System.IO;
using Services.Local;
using UnityEngine;
using Xunit;

// Config.xml beside the data folder is read, clamped and written back.
[Collection("EngineLoop")]
public class ConfigTests
{
	static string Load(string xml)
	{
		string root = Directory.CreateTempSubdirectory("htests-config").FullName;
		Directory.CreateDirectory(root + "/Game_Data");
		File.WriteAllText(root + "/Config.xml", xml);
		string old = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", root + "/Game_Data");
		try
		{
			var request = new LoadLocalConfigRequest();
			request.Execute();
			EngineLoop.RunFrames(1);
			Assert.True(request.isDone);
			return File.ReadAllText(root + "/Config.xml");
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", old);
			Directory.Delete(root, true);
		}
	}

	[Fact]
	public void OutOfRangeValuesAreClampedAndSavedBack()
	{
		string saved = Load("<Config><Graphics><BattleMaxFPS>500</BattleMaxFPS></Graphics></Config>");

		Assert.Equal(144, Config.Current.Graphics.BattleMaxFPS);
		Assert.Contains("<BattleMaxFPS>144</BattleMaxFPS>", saved);
		Assert.Contains("<CubeManipulation>", saved);
	}

	[Fact]
	public void ABrokenFileGivesDefaultsAndIsLeftAsItWas()
	{
		string saved = Load("<Config><Graphics>");

		Assert.Equal(new Config().Graphics.BattleMaxFPS, Config.Current.Graphics.BattleMaxFPS);
		Assert.Equal("<Config><Graphics>", saved);
	}
}
