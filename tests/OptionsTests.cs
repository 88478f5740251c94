// Job 6, options, and job 13, sound: the options panel over the title, the music of each screen, and SoundManager's switch and mute.
using System.IO;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	/// <summary>A new data folder already holding records: 3 clears, high score 4321.</summary>
	internal static string WithRecords()
	{
		// The data path is pointed at a fresh folder before PlayerPrefControl is created. The
		// folder is returned so that Play.ToTitle starts on these records.
		Engine.Reset();
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		PlayerPrefControl pref = new PlayerPrefControl();
		// The values are stored through the ciphered setter, and the options panel shows them as
		// "3回" and "4321点".
		pref.SetCipherData(PLAYERDATA.CLEARCNTALLKEY, "3");
		pref.SetCipherData(PLAYERDATA.HIGHPOINTKEY, "4321");
		return Application.persistentDataPath;
	}

	[Fact]
	public void OptionsKeepSoundOffShowRecordsGoBackAndInitialiseAfterTheConfirm()
	{
		// The folder is kept so that the second ToTitle restarts on the same data, which shows
		// that the sound switch was saved.
		string dir = Play.ToTitle(WithRecords());
		Play.Tap("OptionButton");
		Assert.Equal("3回", Play.Label("OptionController/point0"));
		Assert.Equal("4321点", Play.Label("OptionController/point3"));
		Assert.Equal("ON", Play.Label("soundStatus"));
		Play.Tap("soundButton");
		Assert.Equal("OFF", Play.Label("soundStatus"));
		Play.Tap("backButton");
		Assert.False(World.Find("OptionController").activeSelf);
		Assert.True(World.Find("Top/StartButton").activeInHierarchy);

		// After a restart on the same folder, BGM mute reads back as true and the switch still
		// reads OFF.
		Play.ToTitle(dir);
		Assert.True(Play.Data().GetComponent<SoundManager>().volume.BGMMute);
		Play.Tap("OptionButton");
		Assert.Equal("OFF", Play.Label("soundStatus"));
		// Initialise asks for confirmation first. The high score stays 4321 until LeftButton, then
		// it becomes 0 and both record labels read 0.
		Play.Tap("initButton");
		Assert.Equal("セーブデータを初期化しますか？", Play.Label("PopUpController/Message"));
		Assert.Equal(4321, Play.Data().saveData.highpoint);
		Play.Tap("LeftButton");
		Assert.Equal(0, Play.Data().saveData.highpoint);
		Play.Tap("OptionButton");
		Assert.Equal("0回", Play.Label("OptionController/point0"));
		Assert.Equal("0点", Play.Label("OptionController/point3"));
		Play.NoErrors();
	}

	/// <summary>
	/// Each screen has its own track: "opening" on the title, "story1" on the story pages and
	/// "game" in the search.
	/// </summary>
	[Fact]
	public void EachScreensMusicPlaysAfterItsFadeAndSoundOffStopsIt()
	{
		Play.ToTitle();
		AudioSource bgm = Play.Data().GetComponent<AudioSource>();
		Assert.Equal("opening", bgm.clip.name);
		Assert.True(bgm.isPlaying);
		Play.Tap("StartButton");
		Play.Tap("NewButton");
		Play.Tap("EasyButton", 4);
		Assert.Equal("Game0", Application.loadedLevelName);
		Assert.Equal("story1", bgm.clip.name);
		Assert.True(bgm.isPlaying);
		Play.PageOn("Game1");
		Assert.Equal("game", bgm.clip.name);
		Assert.True(bgm.isPlaying);

		// The sound switch in the in-play options stops the track that is playing.
		Play.Tap("optionButton");
		Play.Tap("soundButton");
		Assert.False(bgm.isPlaying);
		Play.NoErrors();
	}

	[Fact]
	public void SoundManagerHoldsTheTrackWhileMutedAndResumesItAndOneSwitchMutesAll()
	{
		Play.ToTitle();
		SoundManager sound = Play.Data().GetComponent<SoundManager>();
		AudioSource bgm = sound.GetComponent<AudioSource>();
		// While BGM is muted, PlayBGM(BOSS) does not start anything, but the track is kept:
		// unmuting plays "boss". PlayBGM(NONE) then stops it.
		sound.MuteBGM(true);
		World.Wait(0.1f);
		Assert.False(bgm.isPlaying);
		sound.PlayBGM(SOUND_BGM.BOSS);
		Assert.False(bgm.isPlaying);
		sound.MuteBGM(false);
		World.Wait(0.1f);
		Assert.Equal("boss", bgm.clip.name);
		Assert.True(bgm.isPlaying);
		sound.PlayBGM(SOUND_BGM.NONE);
		Assert.False(bgm.isPlaying);

		PlayerPrefControl.SetBool(PLAYERDATA.BGM, false);   // the options' sound switch, read on start
		// Restarting with the switch off mutes BGM, SE and VC together. The title's "opening" clip
		// is loaded but not played.
		Play.ToTitle(Application.persistentDataPath);
		sound = Play.Data().GetComponent<SoundManager>();
		Assert.True(sound.volume.BGMMute && sound.volume.SEMute && sound.volume.VCMute);
		Assert.Equal("opening", sound.GetComponent<AudioSource>().clip.name);
		Assert.False(sound.GetComponent<AudioSource>().isPlaying);
		Play.NoErrors();
	}

	[Fact]
	public void WithNoSignInUnderWayTheSignInButtonIsOnAndSignsInOnceOnline()
	{
		// Offline, the sign-in button reads Login. Tapping it shows the not-connected notice,
		// which CenterButton closes.
		Play.ToTitle(offline: true);
		Play.Tap("OptionButton");
		Assert.Equal("Login", Play.Label("gameCButton/Label"));
		Play.Tap("gameCButton");
		Assert.Equal("ネットワークに接続されていません", Play.Label("PopUpController/Message"));
		Play.Tap("CenterButton");

		// Once the network is reachable, a tap authenticates, and the achievements button takes
		// the sign-in button's place.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Play.Tap("gameCButton");
		Assert.True(Play.Printed("Social.Authenticate true"));
		Assert.True(World.Find("achvButton").activeSelf);
		Assert.False(World.Find("gameCButton").activeSelf);
		Play.NoErrors();
	}
}
