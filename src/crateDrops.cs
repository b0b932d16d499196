using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A crate's drop table; the Crates object's own drops are the idle-drop pool.
public class crateDrops : MonoBehaviour
{
	// The art's suffix and the name of each wear, 1 Battle Scarred to 5 Factory New.
	public static string[] qli = { "", "bs", "ww", "ft", "mw", "fn" };
	public static string[] qld = { "", "Battle Scarred", "Well-Worn", "Field-Tested", "Minimal Wear", "Factory New" };

	public List<Drops> drops = new List<Drops>();

	[Serializable]
	public class Drops
	{
		public string id;
		public string name;
		public int quality;
		public int item_class;
		public int state;
		public int strange;
		public bool unusual;
		public Sprite spr;
		public string description;
	}

	/// <summary>
	/// Draws one drop of this crate: each grade up is five times rarer than the one below it, among
	/// the grades that the crate holds; wear 1 to 5 only for item_class 2; 1 in 10 strange, 1 in 50
	/// unusual.
	/// </summary>
	public Drops openItem()
	{
		List<int> grades = drops.Select(d => d.quality).Distinct().OrderBy(q => q).ToList();
		int roll = UnityEngine.Random.Range(0, grades.Sum(q => weight(q)));
		int quality = grades.Last();
		foreach (int q in grades)
		{
			if (roll < weight(q))
			{
				quality = q;
				break;
			}
			roll -= weight(q);
		}

		List<Drops> pick = drops.Where(d => d.quality == quality).ToList();
		Drops drop = pick[UnityEngine.Random.Range(0, pick.Count)];

		Drops item = new Drops();
		item.id = drop.id;
		item.name = drop.name;
		item.description = drop.description;
		item.quality = drop.quality;
		item.item_class = drop.item_class;
		item.state = drop.item_class == 2 ? UnityEngine.Random.Range(1, 6) : 0;
		item.strange = UnityEngine.Random.Range(0, 10) == 0 ? 1 : 0;
		item.unusual = UnityEngine.Random.Range(0, 50) == 0;
		item.spr = getSprite(item);
		return item;
	}

	static int weight(int quality)
	{
		return (int)Math.Pow(5, 4 - Mathf.Clamp(quality, 1, 4));
	}

	// The art as updateItemsBase names it, pooled in crateComposer.texturePool.
	Sprite getSprite(Drops item)
	{
		string id = item.id + (item.state > 0 ? "_" + qli[item.state] : string.Empty);
		return itemBase.pooledSprite(id, () => Resources.Load<Texture2D>("files/" + name + "/" + id));
	}
}
