using System;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public sealed class AesStringCipher
{
	public AesStringCipher() { }

	public static string Encrypt(string Message, string Salt, string Passphrase)
	{
		// Exceptions
		if (string.IsNullOrEmpty(Message))
		{
			throw new ArgumentNullException(StringTable.xd(-1916521661));
		}

		// Salts shorter than 8 characters are padded with leading zeros, because
		// Rfc2898DeriveBytes rejects salts under 8 bytes. A null salt throws
		// NullReferenceException here, before the later null check.
		Salt = Salt.PadLeft(8, '0');

		// RijndaelManaged object used to encrypt the data.
		RijndaelManaged aesAlg = _generateRijndaelKey(Salt, Passphrase);

		// Create an encryptor to perform the stream transform.
		ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

		// Create the streams used for encryption.
		var msEncrypt = new MemoryStream();
		// Disposing the writer and the crypto stream flushes the final padded block. The output
		// must be read only after both using blocks have closed.
		using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
		{
			using (var swEncrypt = new StreamWriter(csEncrypt))
			{
				//Write all data to the stream.
				swEncrypt.Write(Message);
			}
		}

		// MemoryStream.ToArray still works after the stream has been closed.
		return Convert.ToBase64String(msEncrypt.ToArray());
	}

	public static bool IsBase64String(string Message)
	{
		Message = Message.Trim();
		// Base64 text is always a multiple of 4 characters long.
		if (Message.Length % 4 != 0)
			return false;
		return Regex.IsMatch(Message, StringTable.xd(-1916503570), RegexOptions.None);
	}

	public static string Decrypt(string Message, string Salt, string Passphrase)
	{
		// Exceptions
		if (string.IsNullOrEmpty(Message))
		{
			throw new ArgumentNullException(StringTable.xd(-1916503668));
		}

		// Input is checked before decoding, so text that isn't Base64 fails with this exception
		// rather than FormatException.
		if (!IsBase64String(Message))
			throw new Exception(StringTable.xd(-1916503651));

		// Salt
		Salt = Salt.PadLeft(8, '0');

		// Variables
		string plaintext = null;

		// RijndaelManaged object used to decrypt the data.
		RijndaelManaged aesAlg = _generateRijndaelKey(Salt, Passphrase);

		// Create a decryptor to perform the stream transform.
		ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

		// Create the streams used for decryption.                
		byte[] bytes = Convert.FromBase64String(Message);

		using (var msDecrypt = new MemoryStream(bytes))
		{
			using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
			{
				using (var srDecrypt = new StreamReader(csDecrypt))
				{
					// Read the decrypted bytes from the decrypting stream and place them in a string.
					plaintext = srDecrypt.ReadToEnd();
				}
			}
		}
		return plaintext;
	}

	private static RijndaelManaged _generateRijndaelKey(string Salt, string Passphrase)
	{
		if (Salt == null)
		{
			throw new ArgumentNullException(StringTable.xd(-1916504000));
		}

		// The salt is encoded as ASCII, so non-ASCII characters become '?' and different salts can
		// give the same key.
		byte[] saltBytes = Encoding.ASCII.GetBytes(Salt);

		// Create an encryption key from the password and salt.
		var key = new Rfc2898DeriveBytes(Passphrase, saltBytes);

		// Create a RijndaelManaged object with the specified key and IV.
		var aesAlg = new RijndaelManaged();
		// Key and IV come from one derivation stream, in this order. The default 256-bit key takes
		// the first 32 bytes and the IV takes the next 16. Swapping the two calls changes both
		// values.
		aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
		aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);

		return aesAlg;
	}
}
