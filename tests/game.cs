using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as the start does: the scene from the game's data file, then the player's commands.
public static class game
{
	public static string folder;

	// A first start on a new data folder.
	public static string start(params string[] commands)
	{
		folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		return restart(commands);
	}

	// Another start on the same data folder.
	public static string restart(params string[] commands)
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
		sceneBuilder.build(Path.Combine(AppContext.BaseDirectory, "game.json"));
		return play(commands);
	}

	public static string play(params string[] commands)
	{
		StringWriter output = new StringWriter();
		Player.output = output;
		Player.Run(new StringReader(string.Join("\n", commands)));
		return output.ToString();
	}

	// Rows put in the inventory as the game stores them (items with wear Field-Tested), then the page
	// drawn again.
	public static void give(params string[] names)
	{
		foreach (string name in names)
		{
			Transform crates = at("Coordinator/Crates").transform;
			bool worn = Enumerable.Range(0, crates.childCount).Any(i => crates.GetChild(i).GetComponent<crateDrops>().drops.Any(d => d.id == name && d.item_class == 2));
			crateComposer.singleton.DataService.addItem(name, worn ? 3 : 0, 0, 0);
		}
		play("send Coordinator movePage 0");
	}

	public static GameObject at(string path)
	{
		string[] parts = path.Split('/', 2);
		return GameObject.Find(parts[0]).transform.Find(parts.Length > 1 ? parts[1] : "").gameObject;
	}

	public static string text(string path) => at(path).GetComponent<Text>().text;
	public static bool shown(string path) => at(path).activeInHierarchy;
	public static itemBase slot(int i) => at("Coordinator/main/inventory/grid/" + i).GetComponent<itemBase>();
	public static string[] names() => crateComposer.singleton.DataService.GetItems().Select(x => x.name).ToArray();
}
