// Stand-in for the data CDN's file encryption: writes the AES Crypt file format, version 2, that stubs/SharpAESCrypt reads.
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal static class AesCryptWriter
{
	public static byte[] Encrypt(string password, byte[] plain)
	{
		byte[] iv1 = RandomNumberGenerator.GetBytes(16);
		byte[] ivKey = RandomNumberGenerator.GetBytes(48);
		byte[] createdBy = Encoding.ASCII.GetBytes("CREATED_BY\0Pokopang CDN stand-in");
		int lastLength = plain.Length % 16;
		byte[] padded = new byte[plain.Length + (lastLength == 0 ? 0 : 16 - lastLength)];
		plain.CopyTo(padded, 0);
		for (int i = plain.Length; i < padded.Length; i++)
			padded[i] = (byte)(16 - lastLength);
		MemoryStream file = new MemoryStream();
		file.Write(new byte[] { (byte)'A', (byte)'E', (byte)'S', 2, 0, 0, (byte)createdBy.Length });
		file.Write(createdBy);
		file.Write(new byte[] { 0, 128 });
		file.Write(new byte[128 + 2]);
		file.Write(iv1);
		using (Aes aes = Aes.Create())
		{
			aes.Key = SharpAESCrypt.SharpAESCrypt.PasswordKey(password, iv1);
			byte[] encryptedIvKey = aes.EncryptCbc(ivKey, iv1, PaddingMode.None);
			file.Write(encryptedIvKey);
			file.Write(HMACSHA256.HashData(aes.Key, encryptedIvKey));
			aes.Key = ivKey[16..];
			byte[] data = aes.EncryptCbc(padded, ivKey[..16], PaddingMode.None);
			file.Write(data);
			file.WriteByte((byte)lastLength);
			file.Write(HMACSHA256.HashData(ivKey[16..], data));
		}
		return file.ToArray();
	}
}
