using System.Collections.Generic;
using CustomClasses;
using PlayerIOClient;
using Services.Web;
using Xunit;

// Small rules the game leans on: movement-part scaling, tech points replies, server strings, custom maps.
// In the engine's collection: the game logs through Utility.Console, which is made for one thread.
[Collection("EngineLoop")]
public class GameRulesTests
{
	[Fact]
	public void DiminishingReturnsFallLinearlyBetweenTheLimits()
	{
		var scalar = new DiminishingReturnsScalar(4, 12, 1f);

		Assert.Equal(1f, scalar.CalculateDiminishingReturnsScale(0));
		Assert.Equal(1f, scalar.CalculateDiminishingReturnsScale(4));
		Assert.Equal(0.875f, scalar.CalculateDiminishingReturnsScale(8), 4);
		Assert.Equal(0.5f, scalar.CalculateDiminishingReturnsScale(16), 4);
	}

	[Fact]
	public void TechPointsAreReadAsCountedPairs()
	{
		var mex = Message.Create("LoadTechPoints", "x", 2, 1u, 30u, 2u, 45u, "after");

		uint next = TechPointsRequestParser.ParseTechPointMessage(mex, 1, out Dictionary<uint, uint> points);

		Assert.Equal(new Dictionary<uint, uint> { { 1, 30 }, { 2, 45 } }, points);
		Assert.Equal("after", mex.GetString(next));
	}

	[Fact]
	public void AddressedStringsMergeAndLastTwoHours()
	{
		Assert.True(AddressedStrings.NeedsRefresh());
		AddressedStrings.Submit(new Dictionary<int, string> { { 1, "one" }, { 2, "two" } });
		AddressedStrings.Submit(new Dictionary<int, string> { { 2, "TWO" } });

		Assert.False(AddressedStrings.NeedsRefresh());
		Assert.Equal("one", AddressedStrings.Get(1));
		Assert.Equal("TWO", AddressedStrings.Get(2));
		Assert.Equal("missing.str.3", AddressedStrings.Get(3));
	}

	[Fact]
	public void OnlyListedStockMapsAreNotCustom()
	{
		Assert.False(CustomMaps.IsCustomMap("RC_Planet_Mars_01"));
		Assert.True(CustomMaps.IsCustomMap("rc_planet_mars_01"));
		Assert.True(CustomMaps.HasCustomLoadingScreen("RC_Planet_Mars_01_CTF"));
	}
}
