using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The game server protocol's cipher: AES-128 in CBC mode with PKCS7 padding, Base64 text. The key and
/// IV strings are taken as UTF-8 bytes, zero-padded (or cut) to 16 bytes.
/// </summary>
public class AESCipher
{
	readonly byte[] key;
	readonly byte[] iv;

	public AESCipher(string key, string iv)
	{
		this.key = Bytes16(key);
		this.iv = Bytes16(iv);
	}

	static byte[] Bytes16(string text)
	{
		byte[] bytes = new byte[16];
		byte[] raw = Encoding.UTF8.GetBytes(text);
		Array.Copy(raw, bytes, Math.Min(raw.Length, bytes.Length));
		return bytes;
	}

	Aes Create()
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = key;
		aes.IV = iv;
		return aes;
	}

	public string Encrypt(string plainText)
	{
		using (Aes aes = Create())
		{
			byte[] plain = Encoding.UTF8.GetBytes(plainText);
			return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
		}
	}

	public string Decrypt(string cipherText)
	{
		using (Aes aes = Create())
		{
			byte[] cipher = Convert.FromBase64String(cipherText);
			return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
		}
	}
}
