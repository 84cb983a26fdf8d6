/*
 * The game's start: registers the four scenes, loads Menu, then runs commands, one a line, from
 * standard input or from the file named as the argument, and prints what they show.
 */
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Player.Start();
		string line;
		while (!Player.Finished && (line = input.ReadLine()) != null)
		{
			string output = Player.Run(line);
			if (output.Length > 0) Console.Write(output);
		}
		return 0;
	}
}
