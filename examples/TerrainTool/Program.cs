/*
 * The terrain tool's start: stands in for the tool's editor window with one GameObject holding
 * terraincomposer_save, then runs commands, one a line, from standard input or from the file named
 * as the argument, and prints what they show.
 */
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		TerrainTool.Start();
		string line;
		while (!TerrainTool.Finished && (line = input.ReadLine()) != null)
		{
			string output = TerrainTool.Run(line);
			if (output.Length > 0) Console.Write(output);
		}
		return 0;
	}
}
