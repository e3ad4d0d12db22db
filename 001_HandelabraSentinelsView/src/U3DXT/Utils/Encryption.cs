using System;
using System.Linq;

namespace U3DXT.Utils
{
	/// <summary>
	/// Simple encryption.
	/// 
	/// BIG WARNING: This is VERY UNSECURE ENCRYPTION. It is designed to obfuscate important data like in-game currency,
	/// but should NOT be used to protect users from their own files or hacking. It is not meant to be secure! 
	/// 
	/// It is assumed that the key will be available on the client.
	/// </summary>
	public class Encryption
	{
		private Encryption() { }

		/// <summary>
		/// Returns null on any failure, including invalid Base64 or an empty key, which makes the
		/// modulo throw.
		/// </summary>
		public static string SimpleDecryptToString(string data, string key)
		{
			string resultString;
			try
			{
				byte[] dataBytes = Convert.FromBase64String(data);
				for (int i = 0; i < dataBytes.Length; i++)
				{
					// The key repeats over the bytes; each data byte is XORed with the low byte of
					// a key char.
					dataBytes[i] = (byte)(dataBytes[i] ^ key[i % key.Length]);
				}
				resultString = dataBytes.ToStraightString();
			}
			catch (Exception)
			{
				resultString = null;
			}
			return resultString;
		}
		
		/// <summary>
		/// Unlike decryption, this throws on a null string or an empty key.
		/// </summary>
		public static string SimpleEncryptFromString(string str, string key)
		{
			var stringBytes = str.ToStraightBytes();
			for (int i = 0; i < stringBytes.Length; i++)
			{
				stringBytes[i] = (byte)(stringBytes[i] ^ key[i % key.Length]);
			}
			var resultString = Convert.ToBase64String(stringBytes);
			return resultString;
		}
	}

	// Straight here means that the string is simply made up of the actual bytes, and not all the facrory-recommended Unicode bytes.
	public static class StringBytesExtension
	{
		public static byte[] ToStraightBytes(this string str)
		{
			// because in .net a char == 2 bytes, twice as many bytes
			var ret = new byte[str.Length * 2];
			// convert data to bytes (copying exactly what is in memory)
			Buffer.BlockCopy(str.ToCharArray(), 0, ret, 0, ret.Length);
			return ret;
		}

		public static string ToStraightString(this byte[] bytes)
		{
			// because in .net a char == 2 bytes, divide by two total chars
			var toret = new char[bytes.Length / 2];
			// convert data from bytes (copying exactly what is in memory)
			Buffer.BlockCopy(bytes, 0, toret, 0, bytes.Length);
			return new string(toret);
		}
	}
}
