// Stand-in for SharpAESCrypt: decrypts the AES Crypt file format, version 2 (password key, encrypted IV and key, both HMAC-SHA256 checked).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SharpAESCrypt
{
	public class SharpAESCrypt
	{
		public static void Decrypt(string password, Stream input, Stream output)
		{
			MemoryStream all = new MemoryStream();
			input.CopyTo(all);
			byte[] file = all.ToArray();
			if (file.Length < 5 || file[0] != 'A' || file[1] != 'E' || file[2] != 'S' || file[3] != 2)
				throw new CryptographicException("not an AES Crypt version 2 file");
			int at = 5;
			for (int length = 1; length != 0; at += length)
			{
				length = file[at] << 8 | file[at + 1];
				at += 2;
			}
			int dataLength = file.Length - at - 16 - 48 - 32 - 33;
			if (dataLength < 0 || dataLength % 16 != 0)
				throw new CryptographicException("damaged AES Crypt file");
			byte[] iv1 = file.AsSpan(at, 16).ToArray();
			byte[] key1 = PasswordKey(password, iv1);
			byte[] ivKey = file.AsSpan(at + 16, 48).ToArray();
			if (!CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(key1, ivKey), file.AsSpan(at + 64, 32)))
				throw new CryptographicException("wrong password or damaged AES Crypt file");
			using (Aes aes = Aes.Create())
			{
				aes.Key = key1;
				ivKey = aes.DecryptCbc(ivKey, iv1, PaddingMode.None);
				byte[] data = file.AsSpan(at + 96, dataLength).ToArray();
				int lastLength = file[at + 96 + dataLength] & 15;
				if (!CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(ivKey.AsSpan(16, 32), data), file.AsSpan(at + 97 + dataLength, 32)) || (dataLength == 0 && lastLength != 0))
					throw new CryptographicException("damaged AES Crypt file");
				aes.Key = ivKey.AsSpan(16, 32).ToArray();
				byte[] plain = aes.DecryptCbc(data, ivKey.AsSpan(0, 16).ToArray(), PaddingMode.None);
				output.Write(plain, 0, lastLength == 0 ? dataLength : dataLength - 16 + lastLength);
			}
		}

		internal static byte[] PasswordKey(string password, byte[] iv)
		{
			byte[] passwordBytes = Encoding.Unicode.GetBytes(password);
			byte[] buffer = new byte[32 + passwordBytes.Length];
			byte[] key = new byte[32];
			iv.CopyTo(key, 0);
			passwordBytes.CopyTo(buffer, 32);
			for (int i = 0; i < 8192; i++)
			{
				key.CopyTo(buffer, 0);
				key = SHA256.HashData(buffer);
			}
			return key;
		}
	}
}
