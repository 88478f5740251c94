/*
 * Drives the search stage through the Play and ProgressTests helpers and checks both the screen
 * and the state held by GameControl and GlobalDataControl. It covers clearing the rounds, the
 * anagram list, penalties for misses and hints, the time limit, zoom uses, combo chains, the
 * counting labels, the timer's limits and its text, and rank thresholds. Each test starts from a
 * fresh title screen. Steps samples a label once per engine step to record each value the label
 * shows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SearchTests
{
	[Fact]
	public void FindingEveryListedItemClearsTheStageAndNextGoesToTheNextStory()
	{
		Play.ToTitle();
		PlayControl p = Play.ToSearch();
		GlobalDataControl d = Play.Find<GlobalDataControl>();
		Assert.Equal(SEARCH_MODE.SILHOUETTE, d.story.search_mode);
		// In easy silhouette mode each of the two rounds shows its list as sprites named "p" plus
		// the three-digit id. A found item's object is removed.
		for (int round = 1; round <= 2; round++)
		{
			Assert.Equal(round, d.story.round_now);
			int[] list = p.piece_srh_list.ToArray();
			Assert.False(World.Find("TextAnagram").activeInHierarchy);
			Assert.Equal(list.Select(id => "p" + id.ToString("000")),
				Enumerable.Range(0, 6).Select(i => World.Find("Shilhouette/Item" + i)).Where(s => s.activeInHierarchy).Select(s => s.GetComponent<UISprite>().spriteName));
			foreach (int id in list) Play.Tap("rnd" + id);
			Assert.All(list, id => Assert.True(World.Find("rnd" + id) == null));
		}
		// The wait gives the result panel time to open after the last find.
		World.Wait(1);

		// Finishing both rounds in 9 seconds gives rank A, 3300 points and a combo of 7. Three of
		// the six Items slots are filled.
		Assert.Equal("Stage1 Clear!", Play.Label("Text/Clear"));
		Assert.Equal("A", Play.Label("Text/Rank"));
		Assert.Equal("00:09", Play.Label("Text/Time"));
		Assert.Equal("03300", Play.Label("Text/Score"));
		Assert.Equal(" × 007", Play.Label("Text/Combo"));
		Assert.Equal("すべて見つけた", Play.Label("Text/Message"));
		Assert.Equal(3, Enumerable.Range(0, 6).Count(i => World.Find("Items/Item" + i).activeInHierarchy));
		// Next loads the story scene for story 2, and scene 1 is saved as cleared.
		Play.Tap("nextButton", 2);
		Assert.Equal("Game0", Application.loadedLevelName);
		Assert.Equal(2, d.story.story_now);
		Assert.True(d.saveData.scene[0].clear);
		Play.NoErrors();
	}

	[Fact]
	public void InAnagramModeTheListShowsShuffledNamesAndAFoundItemShowsItsName()
	{
		Play.ToTitle();
		GlobalDataControl d = Play.Find<GlobalDataControl>();
		Play.Tap("StartButton"); Play.Tap("NewButton");
		(d.gameDebug.start, d.gameDebug.silhouette, d.gameDebug.anagram) = (true, false, true);
		Play.Tap("EasyButton", 2);
		Play.PageOn("Game1");
		PlayControl p = Play.Find<PlayControl>();
		Assert.Equal(SEARCH_MODE.ANAGRAMTEXT, d.story.search_mode);
		Assert.False(World.Find("Shilhouette").activeInHierarchy);
		string[] names = p.piece_srh_list.Select(id => d.gameInit.pieceName[id]).ToArray();
		// Sorting the letters checks that each shown text is a shuffle of its item's name, in list
		// order, without depending on how the letters were shuffled.
		string Letters(string s) { return string.Concat(s.OrderBy(c => c)); }
		Assert.Equal(names.Select(Letters), Enumerable.Range(0, 4).Where(i => World.Find("TextAnagram/Item" + i).activeInHierarchy).Select(i => Letters(Play.Label("TextAnagram/Item" + i))));
		// Finding the first item replaces its shuffled text with the real name.
		Play.Tap("rnd" + p.piece_srh_list[0]);
		Assert.Equal(names[0], Play.Label("TextAnagram/Item0"));
		Play.NoErrors();
	}

	[Fact]
	public void EverySecondMissCostsAHundredUntilTheStageIsLost()
	{
		Play.ToTitle();
		PlayControl p = Play.ToSearch();
		GameControl g = Play.Find<GameControl>();
		// One find gives 100. The first miss costs nothing and the second takes 100, so the score
		// reaches 0.
		Play.Tap("rnd" + p.piece_srh_list[0]);
		Play.Tap("Layer0/BackGround");
		Assert.Equal(100, g.totalScore);
		Play.Tap("Layer0/BackGround");
		Assert.Equal(0, g.totalScore);
		// After five misses the stage still runs. The sixth ends it as Game Over with rank E and a
		// score of 0.
		for (int i = 0; i < 3; i++) Play.Tap("Layer0/BackGround");
		Assert.False(World.Find("TotalScore").activeInHierarchy);

		Play.Tap("Layer0/BackGround");
		Assert.Equal("Stage1 Game Over!", Play.Label("Text/Clear"));
		Assert.Equal("E", Play.Label("Text/Rank"));
		Assert.Equal("00000", Play.Label("Text/Score"));
		Assert.Equal("ほとんど見落とした", Play.Label("Text/Message"));
		Play.NoErrors();
	}

	[Fact]
	public void TheStageEndsWhenTimeIsOver()
	{
		Play.ToTitle();
		Play.ToSearch();
		// The result stays closed through 175 more seconds. Within 5 seconds after that the stage
		// ends as Time Over, showing 03:00 and rank E.
		World.Wait(175);
		Assert.False(World.Find("TotalScore").activeInHierarchy);
		World.Wait(5);
		Assert.Equal("Stage1 Time Over!", Play.Label("Text/Clear"));
		Assert.Equal("03:00", Play.Label("Text/Time"));
		Assert.Equal("E", Play.Label("Text/Rank"));
		Play.NoErrors();
	}

	[Fact]
	public void AHintCostsAHundredAndShinesOnAnItemLeftAndZoomRunsOutOfUses()
	{
		Play.ToTitle();
		PlayControl p = Play.ToSearch();
		GameControl g = Play.Find<GameControl>();
		int[] list = p.piece_srh_list.ToArray();
		foreach (int id in list.Take(3)) Play.Tap("rnd" + id);
		int score = g.totalScore;
		// With three of the four items found, a hint costs 100 and its shine sits at the x and y
		// of the one item left.
		Play.Tap("hintButton");
		Assert.Equal(score - 100, g.totalScore);
		Vector3 shine = Play.Find<Effect_05>().transform.position, left = World.Find("rnd" + list[3]).transform.position;
		Assert.Equal((left.x, left.y), (shine.x, shine.y));

		// The first zoom shows 00:30. Each tap raises the level by one, so four taps reach level
		// 5, where a fifth tap is refused.
		Assert.True(World.Tap("zoomButton"));
		Assert.Equal("00:30", Play.Label("zoom/TimeLabel"));
		for (int i = 0; i < 3; i++) World.Tap("zoomButton");
		Assert.Equal("[FFB812]Zoom Lv[-] 5", Play.Label("zoom/ZoomLabel"));
		Assert.False(World.Tap("zoomButton"));
		// Actual size returns to level 1 and uses up one zoom. Two more zooms, each left to run
		// past its 30 seconds, use the rest, and after that zoom is refused.
		Play.Tap("actualButton", 30);
		Assert.Equal("[FFB812]Zoom Lv[-] 1", Play.Label("zoom/ZoomLabel"));
		Assert.Equal("残り2回", Play.Label("zoom/TimeLabel"));
		for (int i = 0; i < 2; i++) Play.Tap("zoomButton", 31);
		Assert.Equal("残り0回", Play.Label("zoom/TimeLabel"));
		Assert.False(World.Tap("zoomButton"));
		Play.NoErrors();
	}

	[Fact]
	public void TapsWithinThreeSecondsChainCombosAndOnlyACountedMissBreaksTheChain()
	{
		Play.ToTitle();
		PlayControl p = Play.ToSearch();
		GameControl g = Play.Find<GameControl>();
		int[] list = p.piece_srh_list.ToArray();
		// The 4-second wait breaks the chain, so the second find gives a plain 100 (200 in total).
		// A find within 3 seconds adds 120 with combo 1. After a miss that is not counted, the
		// next find adds 140, for 460 and combo 2.
		Play.Tap("rnd" + list[0], 4);
		Play.Tap("rnd" + list[1]);
		Assert.Equal((200, 0), (g.totalScore, g.totalCombo));
		Play.Tap("rnd" + list[2]);
		Assert.Equal((320, 1), (g.totalScore, g.totalCombo));
		Play.Tap("Layer0/BackGround");
		Play.Tap("rnd" + list[3]);
		Assert.Equal((460, 2, 2), (g.totalScore, g.totalCombo, g.totalComboMaxCount));

		// The first of these misses is counted: it drops the score to 360 and resets
		// totalComboMaxCount to 0, while totalComboMax stays 2. The second costs nothing.
		Play.Tap("Layer0/BackGround");
		Play.Tap("Layer0/BackGround");
		Assert.Equal((360, 2, 0), (g.totalScore, g.totalComboMax, g.totalComboMaxCount));
		// After the counted miss, a find adds only 100 and totalCombo stays at 2.
		Play.Tap("rnd" + p.piece_srh_list[0]);
		Assert.Equal((460, 2), (g.totalScore, g.totalCombo));
		Play.NoErrors();
	}

	/// <summary>
	/// Waits one engine step at a time while active() holds, for at most 500 steps. It records the
	/// label each time it changes, so the result is the sequence of distinct values shown.
	/// </summary>
	static List<string> Steps(System.Func<bool> active, string label)
	{
		List<string> seen = new List<string>();
		for (int i = 0; i < 500 && active(); i++)
		{
			World.Wait(Engine.step);
			if (seen.LastOrDefault() != Play.Label(label)) seen.Add(Play.Label(label));
		}
		return seen;
	}

	[Fact]
	public void ScoreAndComboLabelsCountInShrinkingSteps()
	{
		Play.ToTitle();
		Play.ToSearch();
		ScoreControl s = Play.Find<ScoreControl>();
		ComboControl c = Play.Find<ComboControl>();
		s.setNum(1250);
		// Counting up from 0 to 1250 moves by 600, 300, 120, 120, 60, 30 and 12, then by 1 over
		// the last 8. Counting down walks the same gaps in the same order.
		int[] up = { 0, 600, 900, 1020, 1140, 1200, 1230, 1242, 1243, 1244, 1245, 1246, 1247, 1248, 1249, 1250 };
		Assert.Equal(up.Select(n => n.ToString("00000")), Steps(s.isActive, "ScoreLabel"));
		s.setNum(0);
		int[] down = { 1250, 650, 350, 230, 110, 50, 20, 8, 7, 6, 5, 4, 3, 2, 1, 0 };
		Assert.Equal(down.Select(n => n.ToString("00000")), Steps(s.isActive, "ScoreLabel"));
		c.setNum(25);
		// The combo label counts 0 to 25 in steps of 12 and 6, then by 1.
		Assert.Equal(new[] { 0, 12, 18, 19, 20, 21, 22, 23, 24, 25 }.Select(n => "x " + n.ToString("000")), Steps(c.isActive, "ComboLabel"));
		// setNumForce shows the value within one step and leaves the counter inactive.
		s.setNumForce(42);
		World.Wait(Engine.step);
		Assert.False(s.isActive());
		Assert.Equal("00042", Play.Label("ScoreLabel"));
	}

	[Fact]
	public void TheTimerIsCappedAtAnHourAndAZoomCountOf99IsUnlimited()
	{
		Play.ToTitle();
		Play.ToSearch();
		TimeControl t = Play.Find<TimeControl>();
		ZoomControl z = Play.Find<ZoomControl>();
		// With 99 uses the label shows the unlimited text. Level 5 also outlasts its 30 seconds
		// and scales the layers by 2.
		z.ZoomInit(30, 99);
		Assert.Equal("無制限", Play.Label("zoom/TimeLabel"));
		for (int i = 0; i < 5; i++) z.ZoomUp();
		World.Wait(40);
		Assert.Equal("[FFB812]Zoom Lv[-] 5", Play.Label("zoom/ZoomLabel"));
		Assert.Equal(2f, World.Find("LayerScroll/Layers").transform.localScale.x);
		Assert.Equal("無制限", Play.Label("zoom/TimeLabel"));
		z.ZoomActual();
		z.ZoomInit(0.5f, 3);
		z.ZoomUp();
		Assert.Equal("[FFB812]Zoom Lv[-] 1", Play.Label("zoom/ZoomLabel"));

		// startTimer caps its value at 3600. With true, 125.7 is cut down to 02:05. With false,
		// 125.2 is rounded up to 02:06. timeToString cuts 3599.9 down to 59:59.
		t.startTimer(5000);
		Assert.Equal(3600f, t.getNowTimer());
		Assert.Equal(("02:05", "02:06", "59:59"), (t.getNowTimerToString(true, 125.7f), t.getNowTimerToString(false, 125.2f), TimeControl.timeToString(3599.9f)));
		// A 2-second timer is over after 3 seconds and stops at 0, never going below it.
		t.startTimer(2);
		World.Wait(3);
		Assert.True(t.isTimeOver);
		Assert.Equal((0f, "00:00"), (t.getNowTimer(), Play.Label("time/TimeLabel")));
		Play.NoErrors();
	}

	[Fact]
	public void RanksFollowTheTimeBonusAndThresholdsLoweredBySearchMode()
	{
		Play.ToTitle();
		GlobalDataControl d = Play.Find<GlobalDataControl>();
		d.story.story_now = 1;
		// Under these settings the time bonus is 2000 at 11 seconds, 1334 at 44, 1000 at 46, 166
		// at 134 and 0 at 136.
		d.setRankTime(180, 15, 8);
		Assert.Equal(new[] { 2000, 1334, 1000, 166, 0 }, new[] { 11f, 44f, 46f, 134f, 136f }.Select(d.getRankTimePoint));

		// With the same time of 150, modes with light or anagram text lower the thresholds, so the
		// same points earn equal or higher ranks.
		string Ranks(SEARCH_MODE m)
		{
			d.story.search_mode = m;
			return string.Concat(new[] { 2500, 1880, 1640, 1080 }.Select(point => d.getRank(150, point)));
		}
		Assert.Equal("BCCD", Ranks(SEARCH_MODE.DEFAULT));
		Assert.Equal("ABCD", Ranks(SEARCH_MODE.SILHOUETTEANDLIGHT));
		Assert.Equal("BCCD", Ranks(SEARCH_MODE.NOMALTEXT));
		Assert.Equal("ABBC", Ranks(SEARCH_MODE.NOMALTEXTANDLIGHT));
		Assert.Equal("ABCD", Ranks(SEARCH_MODE.ANAGRAMTEXT));
		Assert.Equal("ABBC", Ranks(SEARCH_MODE.ANAGRAMTEXTANDLIGHT));

		// At 11 seconds the time bonus of 2000 is added to 1300, and scene 0 stores 3300.
		Assert.Equal("A", d.getRank(11, 1300, 7, 7));
		Assert.Equal(3300, d.saveData.scene[0].point);
		// A negative total gives rank E and stores 0 points, rank 5 and clear set to true.
		Assert.Equal("E", d.getRank(11, -50));
		Assert.Equal((0, 5, true), (d.saveData.scene[0].point, d.saveData.scene[0].rank, d.saveData.scene[0].clear));
	}
}
