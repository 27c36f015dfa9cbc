// The start (a stand-in for the Unity player): dotnet run --project stubs/Player [--save DIR] [--server FILE] [COMMANDFILE]
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string save = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "pokopang-player");
		TextReader input = Console.In;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--save") save = args[++i];
			else if (args[i] == "--server") PlayerHost.ServerFile = args[++i];
			else input = new StreamReader(args[i]);
		}
		Engine.Verbose = true;	// the player log: script exceptions and Debug lines on stderr
		PlayerHost.Start(save);
		Console.WriteLine("scene Load started; commands: tap, type, touch, drag, release, key, wait, show, member, restart, quit");
		string line;
		while ((line = input.ReadLine()) != null)
			if (!PlayerHost.Execute(line, Console.Out))
				break;
		PlayerHost.Server.Dispose();
		return 0;
	}
}
