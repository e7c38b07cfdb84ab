using System;
using System.Security.Cryptography;
using System.Text;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Helpers the requests share: passwords go to the server as the MD5 hash of their text.
	/// </summary>
	public static class Common
	{
		public static string EncodeMD5(string text)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
			StringBuilder result = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				result.Append(b.ToString("x2"));
			}
			return result.ToString();
		}
	}
}
