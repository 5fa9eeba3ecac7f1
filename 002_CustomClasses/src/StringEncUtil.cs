using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Protects the saved login with AES under a key derived from this machine and user, so the
/// settings file is of no use elsewhere. Also hashes strings for chat room names.
/// </summary>
public static class StringEncUtil
{
	static readonly byte[] SALT = Encoding.UTF8.GetBytes("PersistentSettings.Login");
	const int KEY_ITERATIONS = 10000;

	static byte[] _key;

	static byte[] Key
	{
		get
		{
			if (_key == null)
				_key = Rfc2898DeriveBytes.Pbkdf2(Environment.MachineName + "/" + Environment.UserName, SALT, KEY_ITERATIONS, HashAlgorithmName.SHA256, 32);
			return _key;
		}
	}

	/// <summary>
	/// Base64 of the random IV followed by the cipher text.
	/// </summary>
	public static string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key;
			aes.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
			byte[] cipher = aes.EncryptCbc(plain, aes.IV);
			byte[] result = new byte[aes.IV.Length + cipher.Length];
			Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
			Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
			return Convert.ToBase64String(result);
		}
	}

	/// <summary>
	/// An empty string for nothing saved yet, or for text this machine did not encrypt.
	/// </summary>
	public static string Decrypt(string encrypted)
	{
		if (string.IsNullOrEmpty(encrypted))
			return string.Empty;

		try
		{
			byte[] data = Convert.FromBase64String(encrypted);
			using (Aes aes = Aes.Create())
			{
				aes.Key = Key;
				int ivLength = aes.BlockSize / 8;
				byte[] iv = new byte[ivLength];
				Buffer.BlockCopy(data, 0, iv, 0, ivLength);
				byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, ivLength, data.Length - ivLength), iv);
				return Encoding.UTF8.GetString(plain);
			}
		}
		catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Lower-case hex of the MD5 of the UTF-8 text.
	/// </summary>
	public static string CalculateMD5Hash(string text)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
		StringBuilder builder = new StringBuilder(hash.Length * 2);
		for (int i = 0; i < hash.Length; i++)
			builder.Append(hash[i].ToString("x2"));
		return builder.ToString();
	}
}
