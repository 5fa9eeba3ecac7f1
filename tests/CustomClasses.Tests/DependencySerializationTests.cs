using System.IO;
using System.Linq;
using CustomClasses.PowerUps;
using CustomClasses.ReplaySystem;
using UnityEngine;
using Xunit;

// Job 8: battle network events carry their data as *Dependency bytes (the replay version is shared with the scene starts).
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
}
