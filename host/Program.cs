// The host's start: reads the settings, starts the world and runs the commands read from standard input.
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
	const string USAGE = "commands: wait SECONDS | tap NAME | set NAME VALUE | show | pause | resume | quit";

	static void Main(string[] args)
	{
		string data = Application.persistentDataPath; // the engine's default: a folder of the user's own
		bool offline = false, debug = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--offline") offline = true;
			else if (args[i] == "--debug") debug = true;
			else { Console.WriteLine("usage: Host [--data DIR] [--offline] [--debug]"); return; }
		}
		Run(() => World.Start(data, offline, debug));
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == "") continue;
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			if (cmd == "quit") break;
			if (cmd == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float sec)) Run(() => World.Wait(sec));
			else if (cmd == "tap" && arg != "") Run(() => World.Tap(arg));
			else if (cmd == "set" && arg.IndexOf(' ') > 0) Run(() => World.Set(arg.Substring(0, arg.IndexOf(' ')), arg.Substring(arg.IndexOf(' ') + 1)));
			else if (cmd == "show") Run(() => Console.Write(World.Show()));
			else if (cmd == "pause" || cmd == "resume") Run(() => World.Pause(cmd == "pause"));
			else Console.WriteLine(USAGE);
		}
	}

	// A script's exception is printed and the host reads on, as the player logs it and plays on.
	static void Run(Action a)
	{
		try { a(); }
		catch (Exception e) { Console.WriteLine("exception: " + e); }
	}
}
