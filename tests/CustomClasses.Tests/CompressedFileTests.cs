using System;
using System.IO;
using System.Security.Cryptography;
using CustomClasses;
using CustomClasses.Utils;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.GZip;
using Serialization;
using Xunit;

// Job 2: compressed asset bundles (.unity3d_c) unpacked after login.
public class CompressedFileTests : IDisposable
{
	readonly string dir = Directory.CreateTempSubdirectory("htests-bundle").FullName;

	public void Dispose() => Directory.Delete(dir, true);

	static byte[] Data(int length)
	{
		var data = new byte[length];
		new Random(15).NextBytes(data);
		return data;
	}

	string Pack(byte[] data, CompressionType type, string name = "a.unity3d", byte[] header = null)
	{
		string path = Path.Combine(dir, "a.unity3d_c");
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

	// The unpacker skips a bundle whose hash equals the one stored in its compressed copy.
	[Fact]
	public void StoredHashMatchesTheUnpackedBundle()
	{
		byte[] data = Data(1000);
		string bundle = Path.Combine(dir, "a.unity3d");
		File.WriteAllBytes(bundle, data);

		byte[] stored = CompressedFile.ExtractFileHashFromCompressedFile(Pack(data, CompressionType.GZip), out HashType type);

		Assert.Equal(HashType.SHA256, type);
		Assert.True(HashUtil.AreHashesEqual(type.ComputeHash(bundle), stored));
		data[0] ^= 1;
		Assert.False(HashUtil.AreHashesEqual(type.ComputeHash(data), stored));
	}

	[Fact]
	public void EachHashTypeComputesItsOwnDigest()
	{
		byte[] data = Data(100);

		Assert.Equal(MD5.HashData(data), HashType.MD5.ComputeHash(data));
		Assert.Throws<Exception>(() => HashType.unknown.ComputeHash(data));
	}
}
