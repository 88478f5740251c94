/*
 * Checks story, route and background data loaded from the Resources text files through the game's
 * own loaders. Load sets the play mode and story number on GlobalDataControl and runs
 * loadStoryData. AssertRounds rebuilds the expected round split from the file's option/searchmode
 * counts, read through Option and Count, and checks the drawn search list against it. Tests start
 * from Play.ToTitle and Play.Data and end with Play.NoErrors; where modes or rounds are drawn at
 * random, every outcome is checked rather than one fixed result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{

	// Scene no's story in the mode, loaded as StoryScroll loads it when a story starts.
	static GlobalDataControl.STORY_DATA Load(GlobalDataControl g, PLAY_MODE mode, int no)
	{
		g.saveData.mode = mode;
		g.story.story_now = no;
		g.GetComponent<DataLoadManager>().loadStoryData();
		return g.story;
	}

	// The story file's option/searchmode and first pattern, read with the loader's own helpers.
	static IDictionary Option(int no, string key)
	{
		// "000" pads the number, so story 3 loads Text/st003, from .json first, then .txt.
		TextAsset t = (TextAsset)Resources.Load("Text/st" + no.ToString("000"), typeof(TextAsset));
		IDictionary d = DataLoadManager.LoadIDictionaryTypeFromJson(t.text);
		// A null key returns the whole file's dictionary; otherwise the key is read inside option.
		return key == null ? d : DataLoadManager.LoadIDictionaryTypeFromHash(DataLoadManager.LoadIDictionaryTypeFromHash(d, "option"), key);
	}

	static int Count(int no, string key, PLAY_MODE mode)
	{
		// The value is a comma list with one count per play mode, picked by the enum's number:
		// "3,4,5" gives 4 for the mode numbered 1.
		return int.Parse(DataLoadManager.LoadStringType(Option(no, "searchmode")[key]).Split(',')[(int)mode]);
	}

	// The drawn list: rounds of the drawn mode's size (silhouettes searchMin of searchMax, names
	// searchMinTxt of searchMaxTxt), each id once, all from the loaded pattern, its fixed ids in.
	static void AssertRounds(GlobalDataControl.STORY_DATA s, int no, PLAY_MODE mode)
	{
		// DEFAULT and SILHOUETTEANDLIGHT use the silhouette counts; every other mode uses the text
		// counts.
		bool sil = s.search_mode == SEARCH_MODE.DEFAULT || s.search_mode == SEARCH_MODE.SILHOUETTEANDLIGHT;
		int per = Count(no, sil ? "searchMin" : "searchMinTxt", mode), all = Count(no, sil ? "searchMax" : "searchMaxTxt", mode);
		// Ceiling division: all = 10 with per = 4 gives 13 / 4 = 3 rounds.
		int rounds = (all + per - 1) / per;
		Assert.Equal(rounds, s.round_all);
		Assert.Equal(1, s.round_now);
		// Sorted largest first, the sizes must be per repeated, then the remainder: 4, 4, 2 in
		// that case. The order of the rounds is not checked.
		Assert.Equal(Enumerable.Range(0, rounds).Select(i => System.Math.Min(per, all - i * per)),
			s.search_list.Select(r => r.Length).OrderByDescending(n => n));
		int[] ids = s.search_list.SelectMany(r => r).ToArray();
		// The sizes already sum to all, so all distinct ids also means no id appears twice.
		Assert.Equal(all, ids.Distinct().Count());
		Assert.Subset(s.item.Select(i => i.id).ToHashSet(), ids.ToHashSet());
		IList storyData = DataLoadManager.LoadIListType(DataLoadManager.LoadIDictionaryTypeFromHash(Option(no, null), "storys")["storyData"]);
		// The comma list under search in the loaded pattern's data; every drawn id must be one of
		// its numbers.
		string search = DataLoadManager.LoadStringTypeFromKeyHash(DataLoadManager.LoadIListTypeFromKeyHash(storyData, 1, "pattern"), 0, "search");
		Assert.Subset(ids.ToHashSet(), search.Split(',').Select(int.Parse).ToHashSet());
	}

	[Fact]
	public void InitAndAStoryLoadIntoRoundsOfThePatternsItems()
	{
		Play.ToTitle();
		GlobalDataControl g = Play.Data();
		Assert.Equal(10, g.gameInit.story_all);
		Assert.Equal(new[] { "A", "B", "C", "D", "E" }, g.gameInit.rankList);

		GlobalDataControl.STORY_DATA s = Load(g, PLAY_MODE.HARD, 3);

		AssertRounds(s, 3, PLAY_MODE.HARD);
		Assert.All(s.item, i => Assert.False(string.IsNullOrEmpty(g.gameInit.pieceName[i.id])));
		Assert.Equal(g.GetComponent<ImageControl>().getBGImageLayerCount(s.bg_id), s.back.Length);
		Play.NoErrors();
	}

	[Fact]
	public void RankAFromSceneOneReachesEachModesHappyEndingThroughItsScenes()
	{
		Play.ToTitle();
		GlobalDataControl g = Play.Data();
		foreach ((PLAY_MODE mode, int scenes, int happy) in new[] { (PLAY_MODE.EASY, 8, 4), (PLAY_MODE.NORMAL, 9, 5), (PLAY_MODE.HARD, 10, 99) })
		{
			List<int> path = new List<int>();
			GlobalDataControl.STORY_DATA s;
			// Follows nextno[0] from scene 1. The path guard fails a cycle at its eleventh scene
			// instead of looping forever. The break leaves s on the last scene for the ending
			// checks.
			for (int no = 1; ; no = s.nextno[0])
			{
				path.Add(no);
				Assert.True(path.Count <= 10, mode + " loops: " + string.Join(",", path));
				s = Load(g, mode, no);
				// Every next story and ending a scene refers to must exist as a file.
				foreach (int n in s.nextno.Where(n => n > 0))
					Assert.True(Resources.Load("Text/st" + n.ToString("000"), typeof(TextAsset)) != null, mode + " scene " + no + " leads to missing st" + n);
				foreach (int e in s.endno.Where(e => e > 0))
					Assert.True(Resources.Load("Text/ed" + e.ToString("000"), typeof(TextAsset)) != null, mode + " scene " + no + " ends in missing ed" + e);
				if (s.nextno[0] < 1) break;
			}
			// EASY runs scenes 1 to 8 into ending 4, NORMAL 1 to 9 into ending 5, and HARD 1 to 10
			// into ending 99.
			Assert.Equal(Enumerable.Range(1, scenes), path);
			Assert.Equal(happy, s.endno[0]);
			Assert.True(g.checkHappyEnding(mode, s.endno[0]));
		}
		Play.NoErrors();
	}

	[Fact]
	public void RoundsSplitByTheDrawnSearchModesCountsAndOnlyEnabledModesAreDrawn()
	{
		Play.ToTitle();
		GlobalDataControl g = Play.Data();
		GlobalDataControl.GAME_DEBUG d = g.gameDebug;
		d.start = true;
		d.silhouette = d.text = d.anagram = d.light = true;
		HashSet<SEARCH_MODE> drawn = new HashSet<SEARCH_MODE>();
		// Modes are drawn at random, so loads repeat until all six appear, with 300 tries as the
		// limit. Each draw is checked against its own mode's counts.
		for (int i = 0; i < 300 && drawn.Count < 6; i++)
		{
			GlobalDataControl.STORY_DATA s = Load(g, PLAY_MODE.HARD, 1);
			drawn.Add(s.search_mode);
			AssertRounds(s, 1, PLAY_MODE.HARD);
		}
		Assert.Equal(6, drawn.Count);

		// With silhouette and text off, only the two anagram modes remain. With light off as well,
		// only ANAGRAMTEXT is left.
		d.silhouette = d.text = false;
		for (int i = 0; i < 20; i++)
			Assert.Contains(Load(g, PLAY_MODE.NORMAL, 2).search_mode, new[] { SEARCH_MODE.ANAGRAMTEXT, SEARCH_MODE.ANAGRAMTEXTANDLIGHT });
		d.light = false;
		Assert.Equal(SEARCH_MODE.ANAGRAMTEXT, Load(g, PLAY_MODE.NORMAL, 2).search_mode);
		AssertRounds(g.story, 2, PLAY_MODE.NORMAL);
		Play.NoErrors();
	}

	[Fact]
	public void BackgroundsKeepTwoSlotsAndEachLoadsItsLayers()
	{
		Play.ToTitle();
		GlobalDataControl g = Play.Data();
		ImageControl img = g.GetComponent<ImageControl>();
		// Expected layer count per background, by BACKGROUND number 0 to 9.
		int[] layers = { 2, 4, 4, 3, 4, 4, 4, 5, 3, 3 };
		for (int bg = 0; bg < 10; bg++)
		{
			g.GetComponent<DataLoadManager>().LoadBGImage((BACKGROUND)bg);
			Assert.Equal(layers[bg], img.getBGImageLayerCount((BACKGROUND)bg));
			for (int l = 0; l < layers[bg]; l++) Assert.True(img.getNowBGImage((LAYER)l) != null, "bg " + bg + " layer " + l);
		}
		Assert.Equal(0, img.getBGImageLayerCount(BACKGROUND.NONE));

		// A fresh ImageControl shows two slots. A second set on a filled layer is ignored, and
		// NONE keeps the current slot. A new background reuses the less recently chosen slot, so
		// SCENE4 evicts SCENE3 and SCENE2's image survives.
		ImageControl im = new GameObject("Images").AddComponent<ImageControl>();
		Texture2D a = new Texture2D(1, 1), b = new Texture2D(1, 1);
		Assert.True(im.getNowBGImage(LAYER.LAYER0) == null);
		im.initNowBGImage(BACKGROUND.SCENE2);
		im.setNowBGImage(LAYER.LAYER0, a);
		im.setNowBGImage(LAYER.LAYER0, b);
		Assert.Same(a, im.getNowBGImage(LAYER.LAYER0));
		im.initNowBGImage(BACKGROUND.SCENE3);
		im.setNowBGImage(LAYER.LAYER0, b);
		Assert.Same(b, im.getNowBGImage(LAYER.LAYER0));
		im.initNowBGImage(BACKGROUND.SCENE2);
		Assert.Same(a, im.getNowBGImage(LAYER.LAYER0));
		im.initNowBGImage(BACKGROUND.SCENE2);
		im.initNowBGImage(BACKGROUND.NONE);
		Assert.Same(a, im.getNowBGImage(LAYER.LAYER0));
		im.initNowBGImage(BACKGROUND.SCENE4);
		Assert.True(im.getNowBGImage(LAYER.LAYER0) == null);
		im.initNowBGImage(BACKGROUND.SCENE2);
		Assert.Same(a, im.getNowBGImage(LAYER.LAYER0));
		im.initNowBGImage(BACKGROUND.SCENE3);
		Assert.True(im.getNowBGImage(LAYER.LAYER0) == null);
		Play.NoErrors();
	}
}
