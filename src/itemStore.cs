/*
 * Fetches the lowest market price for the item currently held by crateComposer.singleton and
 * writes it to the Text on this GameObject. startPerform runs the perform coroutine, which copies
 * the item fields, builds the query, waits for the request and parses the JSON reply into
 * itemData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class itemStore : MonoBehaviour {

	public string Name;
	public int Type;
	public bool isStrange;
	public bool isUnusual;
	private WWW web;
	public Text priceLabel;
	/// <summary>
	/// Indexed by Type; Type 0 adds no suffix, so Type 3 appends " (Field-Tested)".
	/// </summary>
	private string[] states = { "", "Battle Scarred", "Well-Worn", "Field-Tested", "Minimal Wear", "Factory New" };

	// Use this for initialization
	void Start () {
		priceLabel = GetComponent<Text>();
	}

	public void startPerform(){
		StartCoroutine ("perform");
	}

	public IEnumerator perform(){
		GetComponent<Text>().text = "Loading...";

		Name = crateComposer.singleton.itemName;
		Type = crateComposer.singleton.itemState;
		isStrange = crateComposer.singleton.isStrange;
		isUnusual = crateComposer.singleton.isUnusual;
		string url = "http://steamcommunity.com/market/priceoverview/?currency=1&appid=440&market_hash_name=" + 
			Uri.EscapeDataString((isStrange?"Strange ":"")+(isUnusual?"Unusual ":"") + Name + (Type!=0?" (" + states[Type] + ")":""));
		// Parentheses are percent-encoded here whatever EscapeDataString left in place.
		url = url.Replace("(","%28");
		url = url.Replace(")","%29");

		web = new WWW(url);
		yield return web;
		try{
			if(JsonUtility.FromJson<itemData>(web.text).success){
				// A successful reply without lowest_price shows "Priceless!!!".
				priceLabel.text = JsonUtility.FromJson<itemData>(web.text).lowest_price ?? "Priceless!!!";
			}else{
				GetComponent<Text>().text = "Not Found :(";
			}
		}catch(Exception){
			GetComponent<Text>().text = "Not Found :(";
			throw;
		}


	}


}

public class itemData{
	public bool success;
	public string lowest_price;
	public string volume;
	public string median_price;
}
