using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using CustomClasses;
using CustomClasses.Utils;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.GZip;
using Serialization;
using UnityEngine;
using Xunit;

// Compressed asset bundles (.unity3d_c) unpacked after login.
[Collection("EngineLoop")]
public class CompressedFileTests : IDisposable
{
	readonly string dir = Directory.CreateTempSubdirectory("htests-bundle").FullName;

	public void Dispose() => Directory.Delete(dir, true);

	static byte[] Data(int length)
	{
		var data = new byte[length];
		new System.Random(15).NextBytes(data);
		return data;
	}

	string Pack(byte[] data, CompressionType type, string name = "a.unity3d", byte[] header = null, string path = null)
	{
		path = path ?? Path.Combine(dir, "a.unity3d_c");
		using (var w = new BinaryWriter(File.Create(path)))
		{
			w.Write(header ?? CompressedFile.Header);
			w.Write((ushort)HashType.SHA256);
			w.Write(SHA256.HashData(data));
			w.WriteStringUInt16Length(name);
			w.Write((byte)type);
			w.Write(data.Length);
			using (Stream z = type == CompressionType.GZip ? new GZipOutputStream(w.BaseStream) { IsStreamOwner = false } : new BZip2OutputStream(w.BaseStream) { IsStreamOwner = false })
				z.Write(data, 0, data.Length);
		}
		return path;
	}

	[Theory]
	[InlineData(CompressionType.GZip)]
	[InlineData(CompressionType.BZip)]
	public void DecompressWritesTheWholeBundleUnderItsStoredName(CompressionType type)
	{
		byte[] data = Data(300000);
		string packed = Pack(data, type);
		string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;

		CompressedFile.Decompress(packed, outDir);

		Assert.Equal(data, File.ReadAllBytes(Path.Combine(outDir, "a.unity3d")));
	}

	// The unpacker skips a bundle whose hash equals the one stored in its compressed copy.
	[Fact]
	public void AfterLoginOnlyMissingOrChangedBundlesAreUnpacked()
	{
		string bundles = Directory.CreateDirectory(Path.Combine(dir, "assetbundles", "compressed")).Parent.FullName;
		byte[] a = Data(1000), b = Data(2000), c = Data(3000);
		Pack(a, CompressionType.GZip, "a.unity3d", path: bundles + "/compressed/a.unity3d_c");
		Pack(b, CompressionType.BZip, "b.unity3d", path: bundles + "/compressed/b.unity3d_c");
		Pack(c, CompressionType.GZip, "c.unity3d", path: bundles + "/compressed/c.unity3d_c");
		File.WriteAllBytes(bundles + "/a.unity3d", a);
		File.WriteAllBytes(bundles + "/c.unity3d", b);
		var screen = new GameObject("loading").AddComponent<GenericLoadingScreen>();
		screen.label = screen.gameObject.AddComponent<UILabel>();

		Assert.Null(CompressedFileUnpacker.SetupBundleDecompressionTasks(new List<string> { bundles + "/a.unity3d" }, screen));
		TaskRunner.Instance.Run(CompressedFileUnpacker.SetupBundleDecompressionTasks(new List<string> { bundles + "/a.unity3d", bundles + "/b.unity3d", bundles + "/c.unity3d" }, screen));
		EngineLoop.RunFrames(5);

		Assert.Equal(b, File.ReadAllBytes(bundles + "/b.unity3d"));
		Assert.Equal(c, File.ReadAllBytes(bundles + "/c.unity3d"));
	}

	[Fact]
	public void DecompressRejectsAForeignHeaderAndANameOutsideTheFolder()
	{
		string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
		byte[] header = (byte[])CompressedFile.Header.Clone();
		header[8] ^= 1;

		Assert.Throws<InvalidFileHeaderException>(() => CompressedFile.Decompress(Pack(Data(10), CompressionType.GZip, header: header), outDir));
		Assert.Throws<InvalidFileHeaderException>(() => CompressedFile.Decompress(Pack(Data(10), CompressionType.GZip, "../outside.unity3d"), outDir));
		Assert.Throws<InvalidFileHeaderException>(() => CompressedFile.ExtractFileHashFromCompressedFile(Pack(Data(10), CompressionType.GZip, header: header), out _));
		Assert.Empty(Directory.GetFiles(outDir));
		Assert.False(File.Exists(Path.Combine(dir, "outside.unity3d")));
	}

	// The login loads the unpacked bundles as one list: its completion comes once, after the answer holds them all.
	[Fact]
	public void ABundleListCompletesOnceAfterItsAnswer()
	{
		var paths = new List<string> { Path.Combine(dir, "one.unity3d"), Path.Combine(dir, "two.unity3d") };
		paths.ForEach(path => File.WriteAllText(path, ""));
		var request = new Services.Local.LoadMultipleAssetBundlesRequest();
		var seen = new List<string>();
		request.Inject(paths);
		request.SetAnswer(new Svelto.ServiceLayer.ServiceAnswer<List<AssetBundle>>(loaded => seen.Add("answer " + loaded.Count), failed => seen.Add("failed")));
		request.OnComplete(succeeded => seen.Add("complete " + succeeded + " " + request.isDone));
		request.Execute();
		Assert.Equal(new[] { "answer 2", "complete True True" }, seen);
	}

	[Fact]
	public void AnUnknownHashTypeThrows()
	{
		Assert.Throws<Exception>(() => HashType.unknown.ComputeHash(Data(100)));
	}
}
