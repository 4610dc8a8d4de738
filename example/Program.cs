// The start: `dotnet run --project example -- [--size WxH] [--data DIR] [--scene NAME] [--fast]` opens a scene
// (Home by default) on the engine stand-in and runs frames of 1/30 s, no faster than the wall clock (--fast: as
// fast as it can); it reads commands from standard input, one a line, until `quit` or the end:
//   click X Y | drag X1 Y1 X2 Y2 [SECONDS] | press KEY | hold KEY | release KEY | wait SECONDS | yes | no | show | quit
// (X Y in GUI pixels from the top left; KEY: escape, space, shift, left, right). Lines the stand-ins write
// (music, sfx, log, dialog, banner) and `show` go to standard output.
using System;
using System.IO;
using UnityEngine;

public static class Program {
	const string Usage = "usage: Example [--size WxH] [--data DIR] [--scene Home|Stage|Level|Game|Option] [--fast]";

	public static int Main(string[] args) {
		int width = 1024, height = 768;
		string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
		string scene = "Home";
		Startup.RealTime = true;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--fast") {
				Startup.RealTime = false;
				continue;
			}
			string value = ++i < args.Length ? args[i] : "";
			string[] wh = value.ToLowerInvariant().Split('x');
			if (args[i - 1] == "--size" && wh.Length == 2 && int.TryParse(wh[0], out width) && int.TryParse(wh[1], out height)) continue;
			if (args[i - 1] == "--data" && value.Length > 0) data = value;
			else if (args[i - 1] == "--scene" && value.Length > 0) scene = value;
			else {
				Console.Error.WriteLine(Usage);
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
