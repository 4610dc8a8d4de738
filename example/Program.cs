// The start: `dotnet run --project example -- [--size WxH] [--data DIR] [--scene NAME]` opens a scene (Home by
// default) on the engine stand-in and reads commands from standard input, one a line, until `quit` or the end:
//   click X Y | drag X1 Y1 X2 Y2 [SECONDS] | press KEY | hold KEY | release KEY | wait SECONDS | yes | no | show | quit
// (X Y in GUI pixels from the top left; KEY: escape, space, shift, left, right). Lines the stand-ins write
// (music, sfx, log, dialog, banner) and `show` go to standard output.
using System;
using System.IO;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		int width = 1024, height = 768;
		string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
		string scene = "Home";
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--size") {
				string[] wh = args[i + 1].ToLowerInvariant().Split('x');
				width = int.Parse(wh[0]);
				height = int.Parse(wh[1]);
			}
			else if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--scene") scene = args[i + 1];
			else {
				Console.Error.WriteLine("usage: Example [--size WxH] [--data DIR] [--scene Home|Stage|Level|Game|Option]");
				return 2;
			}
		}
		Startup.Init(width, height, data);
		try {
			Startup.Open(scene);
		}
		catch (CommandException e) {
			Console.Error.WriteLine(e.Message);
			return 2;
		}
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null) {
			try {
				if (!Startup.Execute(line)) break;
			}
			catch (CommandException e) {
				Console.Error.WriteLine(e.Message);
			}
		}
		return 0;
	}
}
