using System.Collections.Generic;
using System.IO;
using CustomClasses;
using CustomClasses.ReplaySystem;
using Svelto.Context;
using Services.Web.Internal;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;
using Xunit;

// A replay file starts with its metadata; playback reads it and enters the recorded battle
// (as every switch to a planet, once the overclocker levels are cached).
[Collection("EngineLoop")]
public class ReplayTests
{
	[Fact]
	public void MetadataReadsBackWhatTheRecorderWrote()
	{
		var sent = new ReplayMetadata(6420, 3, true, GameModeType.TDM);
		sent.SetBool("ranked", true);
		sent.SetByte("ranked", 7);
		sent.SetInt(ReplayStatic.IntegerTotalTicks, -5);
		sent.SetString("map", "RC_Planet_Mars_01");
		sent.SetFloat(ReplayStatic.GameEndNetTime, 612.5f);
		var stream = new MemoryStream();
		using (var w = new BinaryWriter(stream))
			sent.Serialize(w);

		ReplayMetadata got = ReplayMetadata.DeserializeMetadata(stream.ToArray());

		Assert.Equal((6420, 3, true, GameModeType.TDM), (got.gameVersion, got.replaySystemVersion, got.liveServerGame, got.gamemode));
		Assert.True(got.GetBool("ranked"));
		Assert.Equal(7, got.GetByte("ranked"));
		Assert.Equal(-5, got.GetInt(ReplayStatic.IntegerTotalTicks));
		Assert.Equal("RC_Planet_Mars_01", got.GetString("map"));
		Assert.Equal(612.5f, got.GetFloat(ReplayStatic.GameEndNetTime));
		Assert.Equal(10, got.GetByte("tier", 10));
	}

	[Fact]
	public void AFileWithoutTheReplayHeaderIsRejected()
	{
		byte[] data = new byte[32];
		ReplayStatic.Header.CopyTo(data, 0);
		data[6] ^= 1;

		Assert.Throws<ReplayHeaderException>(() => ReplayMetadata.DeserializeMetadata(data));
	}

	[Fact]
	public void PlaybackEntersTheRecordedBattleWithItsFlags()
	{
		var container = new ContextContainer(new List<object>(), new BaseContainerHooks());
		container.Bind<IServiceRequestFactory>().AsSingle<WebStorageRequestFactory>();
		container.Bind<WorldSwitching>().AsSingle<WorldSwitching>();
		// The overclocker levels were downloaded in this session, so the switch takes them from the cache.
		CacheDTO.overclockerLevelData = new Dictionary<uint, OverclockerLevelData>();
		CacheDTO.overclockerLevelDataExpire = System.DateTime.UtcNow.AddHours(1);
		var lobby = new LobbyClientEditModeUnity { commandFactory = new CommandFactory(container) };
		var replay = new Replay();
		replay.GetMetadata().gamemode = GameModeType.TDM;
		replay.GetMetadata().SetBool("ranked", true);
		replay.GetMetadata().SetString("map", "RC_Planet_Mars_02");

		LobbyClientUnity.InitiateReplayPlayback(replay, lobby);
		EngineLoop.RunFrames(3);
		ReplayManager.SubmitStatus(ReplayStatus.Disabled);

		Assert.True(WorldSwitching.IsRanked());
		Assert.False(LobbyClientUnity.isAprilFools);
		Assert.Equal(("localhost", 0, "RC_Planet_Mars_02"), (LobbyClientUnity.ipAddress, LobbyClientUnity.port, Application.loadedLevelName));
	}

	[Fact]
	public void APlanetWaitsForTheOverclockerLevelsWhenNoneAreCached()
	{
		var container = new ContextContainer(new List<object>(), new BaseContainerHooks());
		container.Bind<IServiceRequestFactory>().AsSingle<WebStorageRequestFactory>();
		container.BindSelf<WorldSwitching>();
		CacheDTO.overclockerLevelData = null;
		WorldSwitching.SubmitSingleplayerMapName("RC_Planet_Mars_03");

		TaskRunner.Instance.Run(container.Build<WorldSwitching>().SwitchToPlanetSinglePlayer(1));
		EngineLoop.RunFrames(3);

		// The download waits for a signed-in web-service client; the planet is not loaded without the levels.
		Assert.NotEqual("RC_Planet_Mars_03", Application.loadedLevelName);
	}
}
