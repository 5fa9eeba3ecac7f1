using System.IO;
using System.Linq;
using CustomClasses.PowerUps;
using CustomClasses.ReplaySystem;
using UnityEngine;
using Xunit;

// Battle network events carry their data as *Dependency bytes (the replay version is shared with the scene starts).
[Collection("EngineLoop")]
public class DependencySerializationTests
{
	[Fact]
	public void FireMissReadsWhatItWritesAndOldDataWithoutMachineId()
	{
		var sent = new FireMissDependency(3, 7, new Byte3(1, 2, 3), new Vector3(100f, -20f, 5f), true, true, 12.5f, TargetType.Environment, Vector3.right);
		byte[] bytes = sent.Serialise();

		ReplayStatic.CompatibilityGameVersion = 6420;
		var got = new FireMissDependency(bytes);
		Assert.Equal((3, 7, new Byte3(1, 2, 3), true, true, 12.5f, TargetType.Environment), (got.shooter, got.machineId, got.weaponGridKey, got.hit, got.hitSelf, got.timeStamp, got.targetType));
		Assert.Equal(100f, got.hitPoint.x, 0.1f);
		Assert.Equal(-20f, got.hitPoint.y, 0.1f);

		ReplayStatic.CompatibilityGameVersion = 6400;
		var old = new FireMissDependency(bytes.Where((b, i) => i != 1).ToArray());
		Assert.Equal((3, -1, new Byte3(1, 2, 3), 12.5f, TargetType.Environment), (old.shooter, old.machineId, old.weaponGridKey, old.timeStamp, old.targetType));
		ReplayStatic.CompatibilityGameVersion = 6420;
	}

	[Fact]
	public void FireMissReadsTheHitNormalWhenThereIsATarget()
	{
		ReplayStatic.CompatibilityGameVersion = 6420;
		var sent = new FireMissDependency(3, 7, new Byte3(1, 2, 3), new Vector3(100f, -20f, 5f), true, false, 12.5f, TargetType.Environment, Vector3.right);
		var got = new FireMissDependency(sent.Serialise());
		Assert.Equal(1f, got.normal.x, 0.05f);
		Assert.Equal(0f, got.normal.y, 0.05f);
	}

	[Fact]
	public void PowerUpDatabaseReadsTheParticleColourOnlyWhenItDiffers()
	{
		var stream = new MemoryStream();
		using (var w = new BinaryWriter(stream))
		{
			w.Write((ushort)2);
			foreach (bool sameAura in new[] { true, false })
			{
				w.Write((ushort)(sameAura ? 40000 : 41));
				w.WriteStringByteLength(sameAura ? "Heal" : "Boost");
				w.WriteStringByteLength("prefab");
				w.WriteStringByteLength("mesh");
				w.Write((byte)(sameAura ? 5 : 6));
				w.Write(sameAura);
				w.Write((byte)255);
				w.Write(new ushort[] { 65535, 0, 0 }.SelectMany(v => new[] { (byte)v, (byte)(v >> 8) }).ToArray());
				if (!sameAura)
					w.Write(new byte[] { 128, 0, 0, 255, 255, 0, 0 });
			}
		}

		PowerUpDefinition[] defs = new PowerUpDatabaseDependency(stream.ToArray()).definitions;

		Assert.Equal(new uint[] { 40000, 41 }, defs.Select(d => d.id));
		Assert.Equal(new[] { "Heal", "Boost" }, defs.Select(d => d.displayName));
		Assert.Equal(new[] { 5, 6 }, defs.Select(d => d.audioEventId));
		Assert.Equal(defs[0].color, defs[0].particleColor);
		Assert.NotEqual(defs[1].color, defs[1].particleColor);
	}

	// The lobby's GameServerData (and a replay) carries each player as PlayerDataDependency bytes.
	[Fact]
	public void LobbyPlayersReadAlternativeRobotsOnlyFromVersion6300()
	{
		byte[] Player(bool alternatives)
		{
			var stream = new MemoryStream();
			using (var w = new BinaryWriter(stream))
			{
				w.Write("Bob");
				w.Write("Tank");
				w.Write("Slot 1");
				w.Write(new byte[] { 5, 6 });
				w.Write(1.5f);
				w.Write(new byte[] { 1, 255, 0, 3, 0, 2, 1 });
				w.Write(2);
				w.Write(new byte[] { 7, 8 });
				if (alternatives)
				{
					w.Write((byte)1);
					w.Write("Jet");
					w.Write((byte)0);
					w.Write(1);
					w.Write((byte)9);
				}
			}
			return stream.ToArray();
		}

		ReplayStatic.CompatibilityGameVersion = 6420;
		var now = new LobbyServiceLayer.PlayerDataDependency(Player(true));
		ReplayStatic.CompatibilityGameVersion = 6200;
		var old = new LobbyServiceLayer.PlayerDataDependency(Player(false));
		ReplayStatic.CompatibilityGameVersion = 6420;

		Assert.Equal(("Bob", 5u, 1.5f, 1, 255, false, true), (now.playerName, now.tier, now.robotRank, now.teamId, now.platoonId, now.isBoss, now.isPremium));
		Assert.Equal(new byte[] { 7, 8 }, now.robotData);
		Assert.Equal(2, now.robotCount);
		Assert.Equal("Jet", now.alternativeMachines[0].robotName);
		Assert.Equal(1, old.robotCount);
	}
}
