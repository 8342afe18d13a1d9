using System;
using System.IO;

/// <summary>
/// dotnet run --project start -- [--save DIR] [--console | --level FILE] SCRIPT   (SCRIPT "-" reads
/// standard input; --level builds the world from that one level file, set as Load.Path after the menu)
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string save = Path.Combine(Path.GetTempPath(), "game-save"), script = null;
		bool console = false;
		for(int i = 0; i < args.Length; i++)
		{
			if(args[i] == "--save")
				save = args[++i];
			else if(args[i] == "--console")
				console = true;
			else if(args[i] == "--level")
				Host.Level = args[++i];
			else
				script = args[i];
		}
		// A level file is built ahead of either settings, so the console's demo takes none.
		if(script == null || console && Host.Level != null)
		{
			Console.Error.WriteLine("usage: start [--save DIR] [--console | --level FILE] SCRIPT|-");
			return 2;
		}
		Directory.CreateDirectory(save);
		Host.Setup(save, console);
		using(var reader = script == "-" ? Console.In : new StreamReader(script))
			return Host.Run(reader, Console.Out);
	}
}
