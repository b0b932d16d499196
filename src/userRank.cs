/*
 * Drives one leaderboard row. Start finds its icon and three text children by child index and
 * shows placeholder values. setPlayer then fills in a player and downloads the avatar in a
 * coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class userRank : MonoBehaviour
{
	int id;
	private Image icon;
	private Text nick;
	private Text stat;
	private Text pos;

	private string imageURL;

	private void Start()
	{
		icon = transform.GetChild(0).GetComponent<Image> ();
		icon.color = new Color(1,1,1,.15f);
		
		nick = transform.GetChild(1).GetComponent<Text>();
		nick.text = "Empty Slot";

		stat = transform.GetChild(2).GetComponent<Text>();
		stat.text = "No Stat";

		pos = transform.GetChild(3).GetComponent<Text>();
		// Rank = (page − 1) × 10 + the row's name read as a number, so row "4" on page 3 shows
		// #24. A non-numeric name makes Convert throw.
		pos.text = "#" + ((PlayerPrefs.GetInt("RankPage", 1) - 1) * 10 + Convert.ToInt32 (this.name)).ToString ();
	}
	
	public void setPlayer(string nick, string amount, string avatar)
	{
		this.nick.text = nick;
		this.imageURL = avatar;
		this.stat.text = amount;
		StartCoroutine ("setAvatarImage");
	}

	private IEnumerator setAvatarImage()
	{
		Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
		WWW www = new WWW(this.imageURL);
		yield return www;
		www.LoadImageIntoTexture (tex);

		// Once the image has loaded, full alpha replaces the faint tint set in Start.
		icon.color = new Color(1,1,1,1);
		icon.sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0,0), 100);
	}

}
