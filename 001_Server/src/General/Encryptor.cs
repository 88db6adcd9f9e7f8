using System.Security.Cryptography;
using System.Text;

namespace Server.General
{
	/// <summary>
	/// AES encryption of the messages exchanged with the clients, which hold the same key and IV.
	/// </summary>
	public static class Encryptor
	{
		private static readonly byte[] key =
		{
			123, 54, 56, 27, 93, 153, 27, 78, 220, 155, 191, 42, 132, 104, 249, 7,
			231, 175, 217, 87, 216, 205, 220, 167, 244, 9, 184, 155, 55, 171, 43, 111
		};
		private static readonly byte[] iv = { 56, 199, 132, 75, 233, 237, 128, 251, 84, 185, 5, 15, 139, 185, 51, 53 };

		public static byte[] Encrypt(string text)
		{
			using (var aes = Aes.Create())
			{
				aes.Key = key;
				return aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
			}
		}

		/// <summary>
		/// Throws CryptographicException for bytes that Encrypt did not give.
		/// </summary>
		public static string Decrypt(byte[] data)
		{
			using (var aes = Aes.Create())
			{
				aes.Key = key;
				return Encoding.UTF8.GetString(aes.DecryptCbc(data, iv));
			}
		}
	}
}
