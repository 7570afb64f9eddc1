// dotnet run --project example -- admin|viewer
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 1 && args[0] == "admin")
			Scenes.Admin();
		else if (args.Length == 1 && args[0] == "viewer")
			Scenes.Viewer();
		else
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- admin|viewer");
			return 2;
		}
		// Awake and OnEnable reach the scene only here, after Admin or Viewer has built it. Run
		// then lets Start and the first fetches finish, for 15 seconds at most.
		Host.Load();
		Host.Run(15);
		Console.WriteLine(Host.Print());
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null)
		{
			try
			{
				Scenes.Act(line);
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException)
			{
				Console.WriteLine(e.Message);
			}
			Host.Run(15);
			Console.WriteLine(Host.Print());
		}
		// When input ends, quit explicitly so that OnApplicationQuit still reaches the behaviours.
		if (!Host.quit)
			Application.Quit();
		return 0;
	}
}
