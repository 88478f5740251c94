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

	public static T Get<T>(string path) where T : Component { return World.Find(path).GetComponent<T>(); }

	public static string Label(string path) { return Get<UILabel>(path).text; }

	public static bool Printed(string text) { return Engine.Output.Any(l => l.Contains(text)); }

	/// <summary>No script threw: the engine prints a script's exception and plays on, as Unity does.</summary>
	public static void NoErrors() { Assert.DoesNotContain(Engine.Output, l => l.Contains("Exception")); }
}
