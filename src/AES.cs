using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts save data for PlayerPrefControl: AES with the game's fixed key and IV, Base64 text
/// out. The same input always gives the same output, so encrypted key names can be found again.
/// </summary>
public class AES
{
	private static readonly byte[] KEY = Encoding.UTF8.GetBytes("DetectiveHiddenObjectSaveKey2014");
	private static readonly byte[] IV = Encoding.UTF8.GetBytes("CaseFileVector16");

	//暗号化
	public string Encode(string text)
	{
		using (Aes aes = Create()) {
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), IV));
		}
	}

	//復号化
	public string Decode(string text)
	{
		if (string.IsNullOrEmpty(text)) {
			return string.Empty;
		}
		using (Aes aes = Create()) {
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), IV));
		}
	}

	private static Aes Create()
	{
		Aes aes = Aes.Create();
		aes.Key = KEY;
		return aes;
	}
}
