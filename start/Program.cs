using System;
using System.IO;
using UnityEngine;

public static class Program
{
	// The game's data file is the first argument, else game.json beside the program.
	public static void Main(string[] args)
	{
		sceneBuilder.build(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "game.json"));
		Player.Run(Console.In);
	}
}
