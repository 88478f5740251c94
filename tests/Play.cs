// Test helpers: start the host's world on a fresh data folder and read what the screen shows.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

static class Play
{
	/// <summary>Starts the game on a new data folder (or the given one) and returns the folder.</summary>
	public static string Start(string dir = null, bool offline = false, bool debug = false)
	{
		dir = dir ?? Directory.CreateTempSubdirectory().FullName;
		AndroidInAppPurchaseManager.Reset();
		World.Start(dir, offline, debug);
		return dir;
	}

	/// <summary>Starts the game and waits past the loading screen and the fade to the title.</summary>
	public static string ToTitle(string dir = null, bool offline = false, bool debug = false)
	{
		dir = Start(dir, offline, debug);
		World.Wait(5);
		Assert.Equal("Title", Application.loadedLevelName);
		return dir;
	}

	/// <summary>Taps a button that must be there.</summary>
	public static void Tap(string name, float wait = 1)
	{
		Assert.True(World.Tap(name), "no button " + name);
		World.Wait(wait);
	}

	/// <summary>From the title: Start, New, the mode, then play on through the story pages to the search.</summary>
	public static PlayControl ToSearch(string mode = "EasyButton")
	{
		Tap("StartButton");
		Tap("NewButton");
		Tap(mode, 2);
		PageOn("Game1");
		return Find<PlayControl>();
	}

	/// <summary>Taps play on the story pages until the scene is reached.</summary>
	public static void PageOn(string scene)
	{
		for (int i = 0; i < 60 && Application.loadedLevelName != scene; i++) Tap("playButton");
		Assert.Equal(scene, Application.loadedLevelName);
		World.Wait(1);
	}

	public static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

	public static GlobalDataControl Data() { return Find<GlobalDataControl>(); }

	public static T Get<T>(string path) where T : Component { return World.Find(path).GetComponent<T>(); }

	public static string Label(string path) { return Get<UILabel>(path).text; }

	public static bool Printed(string text) { return Engine.Output.Any(l => l.Contains(text)); }

	/// <summary>No script threw: the engine prints a script's exception and plays on, as Unity does.</summary>
	public static void NoErrors() { Assert.DoesNotContain(Engine.Output, l => l.Contains("Exception")); }
}
