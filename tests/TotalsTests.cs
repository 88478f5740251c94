/*
 * Tests the totals screen after a lost stage, plus the continue rules and sums that
 * GlobalDataControl and RankManager compute from the save. LoseToTotals loses stage 1 in the
 * chosen mode and pages through to Game2, so the first two tests share that path and differ only
 * by mode. The last two tests set save fields directly at the title and call the checks without
 * playing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TotalsTests
{
	/// <summary>Loses stage 1 in the mode by misses, then plays through the bad ending to the totals.</summary>
	static GlobalDataControl LoseToTotals(string mode)
	{
		Play.ToTitle();
		Play.ToSearch(mode);
		// Four taps on the background end stage 1 as lost, as the Game Over label checked next
		// shows.
		for (int i = 0; i < 4; i++) Play.Tap("Layer0/BackGround");
		Assert.Equal("Stage1 Game Over!", Play.Label("Text/Clear"));
		Play.Tap("nextButton", 2);
		Play.PageOn("Game2");
		return Play.Find<GlobalDataControl>();
	}

	[Fact]
	public void AfterALostStageTheTotalsShowAndNextContinuesFromTheLastScene()
	{
		GlobalDataControl d = LoseToTotals("NormalButton");
		Assert.Equal("Game Over!", Play.Label("Text/Clear"));
		Assert.Equal("E", Play.Label("Text/Rank"));
		// One of nine scenes cleared gives rank E on the totals.
		Assert.Equal("1/9 Clear", Play.Label("Text/Scene"));

		Play.Tap("nextButton");
		// In Normal mode a continue prompt follows, and confirming it reloads Game0 at scene 1
		// with life 2 and status START.
		Assert.Contains("(あと3回)", Play.Label("PopUpController/Message"));
		Assert.Equal("はい", Play.Label("LeftButton/Label"));
		Play.Tap("LeftButton", 2);
		Assert.Equal("Game0", Application.loadedLevelName);
		Assert.Equal((1, 2, STORY_STATUS.START), (d.story.story_now, d.saveData.life, d.story.status));
		Play.PageOn("Game1");
		Play.NoErrors();
	}

	[Fact]
	public void OutOfLivesNextOpensTheSpecialFunctionPrompt()
	{
		GlobalDataControl d = LoseToTotals("HardButton");
		// In Hard mode, next offers only the special-function prompt without a left button; taking
		// it returns to the title with pre_no cleared to 0.
		Play.Tap("nextButton");
		Assert.StartsWith("スペシャル機能を開放すると", Play.Label("PopUpController/Message"));
		Assert.False(World.Find("LeftButton").activeInHierarchy);
		Play.Tap("CenterButton", 2);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Equal(0, d.saveData.pre_no);
		Play.NoErrors();
	}

	[Fact]
	public void ContinuesAreOfferedOnlyForALostRunWithLivesAndASceneToReplay()
	{
		Play.ToTitle();
		GlobalDataControl d = Play.Find<GlobalDataControl>();
		// Each mode has its own lowest endno that counts as a happy ending: 4 is enough for Easy
		// but not for Hard.
		Assert.True(d.checkHappyEnding(PLAY_MODE.EASY, 4) && d.checkHappyEnding(PLAY_MODE.NORMAL, 5) && d.checkHappyEnding(PLAY_MODE.HARD, 99));
		Assert.False(d.checkHappyEnding(PLAY_MODE.EASY, 5) || d.checkHappyEnding(PLAY_MODE.HARD, 4));

		GlobalDataControl.STORY_SAVE s = d.saveData;
		(s.mode, s.endno, s.life, s.pre_no) = (PLAY_MODE.NORMAL, 1, 1, 3);
		// A Normal run at endno 1 with life 1 and pre_no 3 offers one continue, and at life 0 the
		// count drops to 0 and checkContinueZero turns true.
		Assert.Equal((1, false), (d.checkContinueCount(), d.checkContinueZero()));
		s.life = 0;
		Assert.Equal((0, true), (d.checkContinueCount(), d.checkContinueZero()));
		// With pre_no 0 there is no scene to replay, so checkContinueZero stays false.
		s.pre_no = 0;
		Assert.Equal((0, false), (d.checkContinueCount(), d.checkContinueZero()));
		(s.endno, s.pre_no, s.life) = (5, 3, 2);
		// endno 5 is a happy ending for Normal, so even with life 2 no continue is offered.
		Assert.Equal((0, false), (d.checkContinueCount(), d.checkContinueZero()));
		(s.endno, s.life) = (1, 0);
		// A bought copy at life 0 gets continueLifeMax continues.
		d.setPurchasedSpecial(true);
		Assert.Equal((d.continueLifeMax, false), (d.checkContinueCount(), d.checkContinueZero()));
	}

	[Fact]
	public void TotalsSumTheClearedScenesAndRankByHowManyWereCleared()
	{
		Play.ToTitle();
		GlobalDataControl d = Play.Find<GlobalDataControl>();
		RankManager r = d.GetComponent<RankManager>();
		d.saveData.mode = PLAY_MODE.EASY;
		d.saveData.bonuspoint = 5;
		// Slot 9 is uncleared with large values, and the sums below leave it out: points 100
		// through 800 plus the 5 bonus make 3605.
		d.saveData.scene[9] = new GlobalDataControl.SCENE { clear = false, rank = 1, point = 999, combo = 99, combomax = 99, time = 99 };
		int[] rankAfter = new int[9];
		// rankAfter[k] holds the total rank after k scenes are cleared, so Skip(1) compares one to
		// eight cleared scenes.
		for (int i = 0; i < 8; i++)
		{
			d.saveData.scene[i] = new GlobalDataControl.SCENE { clear = true, rank = 1, point = 100 * (i + 1), combo = i, combomax = i % 3, time = 10 };
			rankAfter[i + 1] = r.getTotalRankToInt();
		}
		Assert.Equal(new[] { 5, 4, 4, 3, 3, 3, 3, 1 }, rankAfter.Skip(1));
		// The combos 0 to 7 sum to 28, combomax is the largest i % 3, which is 2, and the time is
		// 8 × 10.
		Assert.Equal((3605, 28, 2, 80f, 9), (r.getTotalPoint(), r.getTotalCombo(), r.getTotalComboMax(), r.getTotalTime(), r.getCheckStage()));
		// Raising the last cleared scene's rank to 2 changes the total rank string to B.
		d.saveData.scene[7].rank = 2;
		Assert.Equal("B", r.getTotalRank());
	}
}
