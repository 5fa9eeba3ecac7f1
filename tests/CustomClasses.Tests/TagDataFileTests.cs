using System;
using System.IO;
using CustomClasses;
using CustomClasses.Mothership.CubeDescriptions;
using CustomClasses.Mothership.CubeTags;
using UnityEngine;
using Xunit;

// Cube tags (selector order, rows, hiding) and cube descriptions, read from XML files under Assets/Data.
[Collection("EngineLoop")]
public class TagDataFileTests : IDisposable
{
	readonly string root = Directory.CreateTempSubdirectory("htests-game").FullName;

	public TagDataFileTests()
	{
		string old = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", root + "/Game_Data");
		AssetsFolder.Start();
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", old);
	}

	public void Dispose() => Directory.Delete(root, true);

	static string Ids(params uint[] ids) => "<CubeIds>" + string.Concat(Array.ConvertAll(ids, id => $"<unsignedInt>{id}</unsignedInt>")) + "</CubeIds>";

	static CubeTagManager LoadTags()
	{
		string dir = CubeTagManager.TagDataFolder;
		File.WriteAllText(dir + "/sort_weapons.xml", "<TagDataFile><priority>50</priority>" + Ids(20) + "</TagDataFile>");
		File.WriteAllText(dir + "/sort_wheels.xml", "<TagDataFile><priority>100</priority>" + Ids(10, 11) + "</TagDataFile>");
		File.WriteAllText(dir + "/hide_t1_to_t9_chassis.xml", "<TagDataFile>" + Ids(11) + "</TagDataFile>");
		File.WriteAllText(dir + "/broken.xml", "<TagDataFile><priority>x</priority>");

		var request = new LoadCubeTagDataRequest();
		request.Execute();
		EngineLoop.RunFrames(3);
		Assert.True(request.isDone);
		var manager = new CubeTagManager();
		manager.OnFrameworkInitialized();
		return manager;
	}

	[Fact]
	public void TagFilesOrderTheSelectorByPriorityAndHideListedCubes()
	{
		CubeTagManager tags = LoadTags();

		Assert.Equal(new CubeTypeID[] { new CubeTypeID(10), new CubeTypeID(11), new CubeTypeID(20) }, tags.GetCubeTypeIDsWithTagSorted("sort_"));
		Assert.Equal("hide_t1_to_t9_chassis", tags.GetFlagTagExact(new CubeTypeID(11), "hide_t1_to_t9_chassis"));
		Assert.Null(tags.GetFlagTagExact(new CubeTypeID(10), "hide_t1_to_t9_chassis"));
		Assert.Null(tags.GetFlagTag(new CubeTypeID(99), "sort_"));
	}

	// The selector starts a new row where CompareAndSetFlagTags says the cube's sort tag changed.
	[Fact]
	public void ANewSortTagStartsANewRow()
	{
		CubeTagManager tags = LoadTags();
		tags.ClearCurrentFlagTag("sort_");

		Assert.True(tags.CompareAndSetFlagTags(new CubeTypeID(10), "sort_"));
		Assert.True(tags.CompareAndSetFlagTags(new CubeTypeID(11), "sort_"));
		Assert.False(tags.CompareAndSetFlagTags(new CubeTypeID(20), "sort_"));
		Assert.Equal("sort_weapons", tags.GetCurrentFlagTag("sort_"));
		Assert.False(tags.CompareAndSetFlagTags(new CubeTypeID(99), "sort_"));
	}

	[Fact]
	public void HigherPriorityDescriptionFilesOverrideOnlyWhatTheyName()
	{
		string dir = CubeDescriptionManager.DescriptionDataFolder;
		File.WriteAllText(dir + "/high.xml", "<DescriptionDataFile><DisplayStats><CubeStat Name=\"A\" Value=\"9\" /><CubeStat Name=\"Line\" IsSeparator=\"true\" /></DisplayStats>"
			+ "<Priority>5</Priority><Description>high</Description><DescriptionFontSize>20</DescriptionFontSize>" + Ids(10) + "</DescriptionDataFile>");
		File.WriteAllText(dir + "/low.xml", "<DescriptionDataFile><DisplayStats><CubeStat Name=\"A\" Value=\"1\" /><CubeStat Name=\"B\" Value=\"2\" /></DisplayStats>"
			+ "<Priority>1</Priority><Description>low</Description>" + Ids(10, 11) + "</DescriptionDataFile>");
		File.WriteAllText(dir + "/top.xml", "<DescriptionDataFile><Priority>9</Priority>" + Ids(10) + "</DescriptionDataFile>");

		var request = new LoadCubeDescriptionDataRequest();
		request.Execute();
		EngineLoop.RunFrames(5);
		Assert.True(request.isDone);
		var manager = new CubeDescriptionManager();
		manager.OnFrameworkInitialized();

		DescriptionData cube = manager.GetData(new CubeTypeID(10));
		Assert.Equal("high", cube.description);
		Assert.Equal(20, cube.descriptionFontSize);
		Assert.Equal("9", cube.displayStats["A"]);
		Assert.Equal("2", cube.displayStats["B"]);
		Assert.Equal("%SEPARATOR%", cube.displayStats["Line"]);
		Assert.Equal("low", manager.GetData(new CubeTypeID(11)).description);
		Assert.Null(manager.GetData(new CubeTypeID(99)));
	}
}
