/*
 * Writes a high score through PlayerPrefControl, saves it and reads it back with a new instance. A
 * key that was never written returns the default it is given, and the saved file holds neither the
 * key name nor the value as plain text.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
	[Fact]
	public void EncryptedSaveReadsBackUnderACipheredKey()
	{
		Engine.Reset();
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		PlayerPrefControl pref = new PlayerPrefControl();

		pref.SetCipherData(PLAYERDATA.HIGHPOINTKEY, "12345");
		pref.SaveData();

		Assert.Equal("12345", new PlayerPrefControl().GetCipherData(PLAYERDATA.HIGHPOINTKEY));
		Assert.Equal(7, pref.GetCipherDataToInt(PLAYERDATA.HIGHCOMBOKEY, 7));
		string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
		Assert.DoesNotContain("HIGHPOINTKEY", file);
		Assert.DoesNotContain("12345", file);
	}
}
