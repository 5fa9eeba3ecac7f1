using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Login waits for the client config before it connects.
[Collection("EngineLoop")]
public class ClientConfigDataTests
{
	[Fact]
	public void EveryLoadReportsAndTheValuesAreTyped()
	{
		var results = new List<bool>();
		TaskRunner.Instance.Run(ClientConfigData.Load(results.Add));
		EngineLoop.RunFrames(10);
		// A second login screen (after a logout) loads again and must be told too.
		TaskRunner.Instance.Run(ClientConfigData.Load(results.Add));
		EngineLoop.RunFrames(10);

		Assert.Equal(new[] { true, true }, results);
		Assert.True(ClientConfigData.TryGetValue("authMigrationUrl", out string url));
		Assert.StartsWith("https://", url);
		Assert.False(ClientConfigData.TryGetValue("UseS3System", out bool _));
		Assert.False(ClientConfigData.TryGetValue("missing", out string none));
		Assert.Null(none);
	}
}
