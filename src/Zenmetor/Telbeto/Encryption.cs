using System;
using System.Security.Cryptography;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// The session's key: a random 16-byte symmetric key, sent to the server encrypted with its RSA
	/// public key (base64 of the key's SubjectPublicKeyInfo).
	/// </summary>
	public static class Encryption
	{
		public static byte[] GenerateSessionKey()
		{
			byte[] key = new byte[16];
			RandomNumberGenerator.Fill(key);
			return key;
		}

		public static string EncryptRSA(string publicKey, byte[] data)
		{
			using (RSA rsa = RSA.Create())
			{
				rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
				return Convert.ToBase64String(rsa.Encrypt(data, RSAEncryptionPadding.Pkcs1));
			}
		}
	}
}
