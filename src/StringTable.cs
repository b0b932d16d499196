/*
 * Provides a scene-wide lookup for text, item data and colors. Start publishes the instance
 * through the static singleton. Callers then search the inspector-filled db and colorTypes arrays,
 * or the crateDrops components under the Crates object.
 */
using UnityEngine;

public class StringTable : MonoBehaviour {
	
	/// <summary>
	/// Reads the first six characters as RR GG BB hex pairs and always gives full opacity, so
	/// "FF8000" becomes 255,128,0,255. A string shorter than six characters makes Substring throw.
	/// </summary>
	Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r, g, b, 255);
	}
	
	[System.Serializable]
	public class Strings
	{
		public string id;
		public string data;
	}

	[System.Serializable]
	public class ColorTypes
	{
		public int id;
		public string color;
	}

	public Strings[] db;
	public ColorTypes[] colorTypes;

	public static StringTable singleton;

	// Use this for initialization
	void Start () {
		// The static field stays null until Start has run.
		singleton = this;
	}
	
	public string getItemString(string id)
	{
		// Returns the name of the first drop whose id matches, searching the crateDrops components
		// among the direct children of Crates, or an empty string when none matches.
		GameObject crates = GameObject.Find ("Crates");

		for (int j = 0; j < crates.transform.childCount; j++)
		{
			if (crates.transform.GetChild(j).GetComponent<crateDrops>() != null)
			{
				foreach (var item in crates.transform.GetChild(j).GetComponent<crateDrops>().drops)
				{
					if (item.id == id)
					{
						return item.name;
					}
				}
			}
		}
		
		return string.Empty;
	}
	
	public string getTranslation(string obj)
	{
		//search for item text:
		foreach (var item in db)
		{
			// Matches in either direction: an id yields its data and a data value yields its id,
			// and the first entry matching on either side wins.
			if (item.id == obj)
			{
				return item.data;
			}
			else if (item.data == obj)
			{
				return item.id;
			}
		}

		//if nothing is found return "%null%"
		return "%null%";
	}
	
	public int getQuality(string id)
	{
		// Loop through crate types
		GameObject crates = GameObject.Find ("Crates");

		for (int j = 0; j < crates.transform.childCount; j++)
		{
			if (crates.transform.GetChild(j).GetComponent<crateDrops>() != null)
			{
				foreach (var item in crates.transform.GetChild(j).GetComponent<crateDrops>().drops)
				{
					if (item.id == id)
					{
						return item.quality;
					}
				}
			}
		}
		
		// Unmatched ids get quality 0, just as getColor falls back to white.
		return 0;
	}
	
	public Color getColor(int id)
	{
		foreach (var item in colorTypes)
		{
			if (item.id == id)
				return HexToColor (item.color);
		}

		return Color.white;
	}
}
