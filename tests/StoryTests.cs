using UnityEngine;
using Xunit;

/// <summary>Story pages (Game0): StoryScroll's buttons driving MessageControl.</summary>
public class StoryTests
{
	const string OPENING1 = "The town of Brackenmoor sleeps under fog.\nTonight the Lantern of Marrowby was stolen.";

	[Fact]
	public void PagesTypeOutPageOnWithinWhatWasReadAndLeadToTheSearch()
	{
		Play.ToTitle();
		Pages.NewEasy();
		MessageControl m = Play.Get<MessageControl>("StoryScroll");
		Assert.Equal(1, m.page_now);
		string typed = Play.Label("messageLabel");
		Assert.False(m.is_finish);
		Assert.True(typed.Length > 0 && typed.Length < OPENING1.Length && OPENING1.StartsWith(typed));

		Play.Tap("playButton", 0.1f);                  // SPEED: the page's text at once
		Assert.True(m.is_finish);
		Assert.Equal(OPENING1, Play.Label("messageLabel"));
		Pages.Buttons(first: false, next: false);

		Play.Tap("playButton", 0.1f);                  // PLAY: the next page types out
		Assert.Equal(2, m.page_now);
		Assert.False(m.is_finish);
		World.Wait(5);
		Assert.True(m.is_finish);
		Pages.Buttons(first: true, next: false);        // not read before: no paging past page 2

		Play.Tap("prevButton", 0.1f);
		Assert.Equal(OPENING1, Play.Label("messageLabel"));
		Assert.True(m.is_log);
		Pages.Buttons(first: false, next: true);
		Play.Tap("skipButton", 0.1f);                  // LAST: the furthest page read, not page_max
		Assert.Equal(2, m.page_now);
		Play.Tap("firstButton", 0.1f);
		Play.Tap("nextButton", 0.1f);
		Assert.Equal(2, m.page_now);
		Assert.False(m.is_log);

		Play.Tap("playButton", 0.1f);
		Play.Tap("playButton", 0.1f);
		Assert.Equal(m.page_max, m.page_now);
		Assert.False(m.is_next);
		Play.Tap("playButton", 2);                     // the opening's end: the first scene's story
		Assert.Equal(STORY_STATUS.START, Play.Data().story.status);
		Assert.Equal(1, Play.Get<MessageControl>("StoryScroll").page_now);

		Pages.PlayOn();
		World.Wait(1);
		Assert.Equal("Game1", Application.loadedLevelName);
		Play.NoErrors();
	}

	[Fact]
	public void AStorySeenBeforeMayBePagedToTheEnd()
	{
		Play.ToTitle();
		Play.Data().saveData.viewscene[0] = true;     // the opening's view slot
		Pages.NewEasy();
		MessageControl m = Play.Get<MessageControl>("StoryScroll");
		Pages.Buttons(first: false, next: true);
		Play.Tap("skipButton", 0.1f);
		Assert.Equal(m.page_max, m.page_now);
		Assert.True(m.is_finish);
		Pages.Buttons(first: true, next: false);
		Play.Tap("firstButton", 0.1f);
		Play.Tap("nextButton", 0.1f);
		Assert.Equal(2, m.page_now);
		Play.NoErrors();
	}
}

/// <summary>Story helpers for the title and story tests.</summary>
static class Pages
{
	/// <summary>From the title: Start, New, Easy, to the opening's first page typing.</summary>
	public static void NewEasy()
	{
		Play.Tap("StartButton");
		Play.Tap("NewButton");
		Play.Tap("EasyButton", 3);
		Xunit.Assert.Equal("Game0", Application.loadedLevelName);
	}

	/// <summary>Taps play until the story's scene is left.</summary>
	public static void PlayOn()
	{
		MessageControl m = Play.Get<MessageControl>("StoryScroll");
		for (int i = 0; i < 30 && m != null; i++) Play.Tap("playButton", 0.5f);
		Xunit.Assert.True(m == null, "the story did not end");
	}

	/// <summary>Which of StoryScroll's back (first/prev) and forward (next/skip) buttons are on.</summary>
	public static void Buttons(bool first, bool next)
	{
		Xunit.Assert.Equal(first, Play.Get<UIButton>("firstButton").isEnabled);
		Xunit.Assert.Equal(first, Play.Get<UIButton>("prevButton").isEnabled);
		Xunit.Assert.Equal(next, Play.Get<UIButton>("nextButton").isEnabled);
		Xunit.Assert.Equal(next, Play.Get<UIButton>("skipButton").isEnabled);
	}
}
