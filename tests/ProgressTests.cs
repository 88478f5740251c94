// Job 7, progress saved and restored, and the save rules it rests on; the play-through helpers the job tests share.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests
{
	/// <summary>Taps each item every round lists, as a player finds them, then Next on the stage result.</summary>
	internal static void ClearSearch()
	{
		PlayControl play = World.Find("PlayControl").GetComponent<PlayControl>();
		for (int round = 0; round < 10 && !World.Find("TotalScore").activeInHierarchy; round++)
		{
			foreach (int id in play.piece_srh_list.ToArray()) Play.Tap("rnd" + id, 0.3f);
			World.Wait(2);
		}
		Assert.EndsWith("Clear!", Play.Label("TotalScore/Text/Clear"));
		Play.Tap("nextButton", 3);
	}

	/// <summary>Two hints cost 200 points: game over (rank E), then Next on the stage result.</summary>
	internal static void LoseSearch()
	{
		Play.Tap("hintButton");
		Play.Tap("hintButton", 3);
		Assert.EndsWith("Game Over!", Play.Label("TotalScore/Text/Clear"));
		Play.Tap("nextButton", 3);
	}

	[Fact]
	public void AClearedSceneTheHighsAndTheContinueComeBackAfterARestart()
	{
		string dir = Play.ToTitle();
		Play.ToSearch();
		ClearSearch();                 // scene 1 at rank A: on to scene 2
		Play.PageOn("Game1");
		LoseSearch();                  // scene 2 lost: its rank E ends the story (ending 1)
		Play.PageOn("Game2");
		Play.Tap("nextButton");        // the totals offer a continue
		Play.Tap("LeftButton", 3);     // yes: scene 2 again
		int point = Play.Data().saveData.scene[0].point;
		Assert.True(point > 0);

		Play.ToTitle(dir);
		GlobalDataControl.STORY_SAVE s = Play.Data().saveData;
		Assert.True(s.scene[0].clear);
		Assert.Equal(1, s.scene[0].rank);
		Assert.Equal(point, s.scene[0].point);
		Assert.Equal(point, s.highpoint);
		Assert.True(s.hightime > 0);
		Assert.True(s.viewscene[0] && s.viewscene[10]);   // scene 1 and ending 1 seen
		Assert.False(s.viewscene[2] || s.viewscene[13]);
		Assert.Equal(2, s.nextno);                 // the continue replays scene 2 from a blank record
		Assert.False(s.scene[1].clear);
		Assert.Equal(99, s.life);                  // Easy's lives are unlimited
		Play.NoErrors();
	}

	[Fact]
	public void TheSaveFileReadsBackWhatWasWrittenAndRefusesAnotherLayout()
	{
		Play.ToTitle();
		GlobalDataControl g = Play.Data();
		g.saveData.scene[2] = new GlobalDataControl.SCENE { clear = true, rank = 2, point = 1500, combo = 4, combomax = 3, time = 61.5f, date = 1700000000 };
		g.saveData.viewscene[12] = true;
		g.saveData.highpoint = 9000;
		g.saveData.hightime = 42.5f;
		g.saveData.happycount = 1;
		object[] written = (object[])g.createSaveData();
		Assert.True(g.saveToBinaryFile(written, SAVE_DATA.CLEAR));

		g.initSaveData(true);
		object read = g.loadFromBinaryFile(SAVE_DATA.CLEAR);
		Assert.NotNull(read);
		g.createLoadData(read);
		Assert.Equal(written, (object[])g.createSaveData());
		Assert.Equal(1500, g.saveData.scene[2].point);

		Assert.True(g.saveToBinaryFile(new object[] { "a", new System.Collections.Generic.List<int>() }, SAVE_DATA.CLEAR));
		Assert.Null(g.loadFromBinaryFile(SAVE_DATA.CLEAR));
		Assert.Null(g.loadFromBinaryFile(SAVE_DATA.LOG));      // no file
		Assert.True(g.saveToBinaryFile(new object[] { 1, 2 }, SAVE_DATA.CLEAR));
		Assert.Throws<System.InvalidCastException>(() => g.createLoadData(g.loadFromBinaryFile(SAVE_DATA.CLEAR)));
		Play.NoErrors();
	}

	[Fact]
	public void ClearDataLoadsPastEmptyAndCorruptEntriesAndARunResetKeepsTheHistory()
	{
		Play.ToTitle();
		GlobalDataControl g = Play.Data();
		PlayerPrefControl pref = new PlayerPrefControl();
		pref.SetCipherData(PLAYERDATA.SCENEDATA01KEY, "1,2,800,3,4,61,1700000000");
		pref.SetCipherData(PLAYERDATA.SCENEDATA01KEY + 1, "1,2,oops");
		pref.SetCipherData(PLAYERDATA.SCENEDATA01KEY + 2, "");
		pref.SetCipherData(PLAYERDATA.CLEARSCENEKEY, "0,0,0,1,0,0,0,0,0,0,0,0,0,1");
		pref.SetCipherData(PLAYERDATA.HIGHPOINTKEY, "5000");
		pref.SetCipherData(PLAYERDATA.HIGHCOMBOKEY, "");
		g.loadClearData();

		GlobalDataControl.STORY_SAVE s = g.saveData;
		Assert.Equal(new object[] { true, 2, 800, 3, 4, 61f }, new object[] { s.scene[0].clear, s.scene[0].rank, s.scene[0].point, s.scene[0].combo, s.scene[0].combomax, s.scene[0].time });
		Assert.False(s.scene[1].clear);            // a corrupt record is read as blank
		Assert.Equal(0, s.scene[1].rank);
		Assert.False(s.scene[2].clear);
		Assert.Equal(new[] { 3, 13 }, Enumerable.Range(0, 16).Where(i => s.viewscene[i]));
		Assert.Equal(18f, s.achievement);          // scene 1 cleared, slots 4 and 14 seen: 3 of 16, whole percent
		Assert.Equal(0, s.highcombo);

		g.initSaveData();                          // a run reset keeps what was seen and the highs
		s = g.saveData;
		Assert.False(s.scene[0].clear);
		Assert.Equal(12f, s.achievement);
		Assert.Equal(5000, s.highpoint);
		Play.NoErrors();
	}

	[Fact]
	public void PlayerPrefDefaultsStandForMissingOrUnreadableValues()
	{
		Engine.Reset();
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		PlayerPrefControl pref = new PlayerPrefControl();
		pref.SetCipherData(PLAYERDATA.PLAYINGLIFEKEY, "three");
		pref.SetCipherData(PLAYERDATA.HIGHTIMEKEY, "");
		pref.SetCipherData(PLAYERDATA.PLAYINGSTATUSKEY, "1");

		Assert.Equal(3, pref.GetCipherDataToInt(PLAYERDATA.PLAYINGLIFEKEY, 3));
		Assert.Equal(2.5f, pref.GetCipherDataToFloat(PLAYERDATA.HIGHTIMEKEY, 2.5f));
		Assert.Equal(7L, pref.GetCipherDataToLong(PLAYERDATA.LASTCLEARKEY, 7));
		Assert.True(pref.GetCipherDataToBool(PLAYERDATA.PLAYINGSTATUSKEY));
		Assert.False(pref.GetCipherDataToBool(PLAYERDATA.CLEARSCENEKEY));
		Assert.True(PlayerPrefControl.GetBool(PLAYERDATA.GAMECENTER));
		Assert.False(PlayerPrefControl.GetBool(PLAYERDATA.GC_REFUSAL, false));
		PlayerPrefControl.SetBool(PLAYERDATA.BGM, false);
		Assert.False(PlayerPrefControl.GetBool(PLAYERDATA.BGM));
		Assert.Equal("", pref.GetCipherData(PLAYERDATA.BGM));   // the plain and the ciphered keys are apart
	}

	[Fact]
	public void AGarbledSaveReadsAsEmptySoTheTitleOffersNoContinue()
	{
		string dir = Play.ToTitle();
		Pages.NewEasy();
		string file = Path.Combine(dir, "PlayerPrefs.json");
		System.Text.Json.Nodes.JsonObject prefs = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file)).AsObject();
		foreach (string key in prefs.Select(p => p.Key).ToList()) if (prefs[key].GetValueKind() == System.Text.Json.JsonValueKind.String) prefs[key] = "AAAA";
		File.WriteAllText(file, prefs.ToJsonString());

		Play.ToTitle(dir);
		Play.Tap("StartButton");
		Assert.False(Play.Get<UIButton>("ContinueButton").isEnabled);
		Assert.Equal(0, new PlayerPrefControl().GetCipherDataToInt(PLAYERDATA.PLAYINGLIFEKEY, 0));
		Play.NoErrors();
	}
}
