/*
 * Talks to the leaderboard web service. It registers a player id kept in PlayerPrefs under
 * steamid, posts stat updates, and fetches ranked pages into the rows of leaderBoard. Coroutines
 * are started by name, so those strings must match the method names. sendUpdate hands its
 * arguments to cSendUpdate through the cField and cValue fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class webService : MonoBehaviour
{
	public GameObject leaderBoard;
	public Dropdown dropDown;

	public static webService singleton;
	string cField;
	int cValue;
	WWWForm web;
	WWW fetchJSON;

	[Serializable]
	public class rankData
	{
		public string nick;
		public string avatar;
		public int unusuals;
		public int contracts;
		public int money;
		public int elite;
	}

	public void Start()
	{
		singleton = this;
	}

	public void sendUpdate(string field, int value)
	{
		// Updates are dropped without notice when offline or when no id is stored.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			cField = field;
			cValue = value;

			if (PlayerPrefs.GetString("steamid", String.Empty) != String.Empty)
			{
				StartCoroutine("cSendUpdate");
			}
		}
	}

	public IEnumerator cSendUpdate()
	{
		string url = "http://leaderboard.example/unboxer/update.php";

		web = new WWWForm();
		// Only the last three characters of the field name are sent as the action, so "stat_unus"
		// gives "nus". A name shorter than three characters makes Substring throw.
		web.AddField("action", cField.Substring(cField.Length - 3));
		web.AddField("s", PlayerPrefs.GetString("steamid", String.Empty));
		web.AddField("nt", cValue.ToString());

		WWW w = new WWW(url, web);
		yield return w;
	}
	
	public void verifyRegister()
	{
		// Takes the id from the InputField under the second child, then hides that child before
		// checking the id with the server.
		PlayerPrefs.SetString("steamid", transform.GetChild(1).GetChild(1).GetComponent<InputField>().text);

		transform.GetChild(1).gameObject.SetActive (false);

		StartCoroutine("checkRegister");
	}

	//send the user's stats and check the registration
	public IEnumerator checkRegister()
	{
		// The id travels in the query string and the local stats travel as form fields. Money is
		// stored as a float and rounded to a whole number.
		string url = "http://leaderboard.example/unboxer/check.php?s=" + PlayerPrefs.GetString("steamid", String.Empty);

		web = new WWWForm();
		web.AddField("unusuals", PlayerPrefs.GetInt("stat_unus"));
		web.AddField("contracts", PlayerPrefs.GetInt("stat_contr"));
		web.AddField("money", Mathf.RoundToInt (PlayerPrefs.GetFloat("money")));
		web.AddField("elite", PlayerPrefs.GetInt("stat_elite"));

		WWW w = new WWW(url, web);
		yield return w;

		try
		{
			// A reply of exactly "1" marks the id as valid, opens the fourth child and fetches
			// rankings. Any other reply clears the stored id.
			if (w.text == "1")
			{
				transform.GetChild(3).gameObject.SetActive(true);
				startRequest();
			}
			else
			{
				//invalid account
				PlayerPrefs.SetString("steamid", String.Empty);
			}
		}
		catch (Exception)
		{
			throw;
		}
	}
	
	//open register page
	public void openRegister()
	{
		Application.OpenURL("http://leaderboard.example/unboxer");
	}
	
	//check if the current device is registered
	public void checkIfSteamID()
	{
		// The check coroutine starts first. The branch below then judges by whatever id is stored
		// at this moment, and a failing check clears the id later on its own.
		StartCoroutine ("checkRegister");

		if (PlayerPrefs.GetString ("steamid", String.Empty) != String.Empty)
		{
			transform.GetChild(3).gameObject.SetActive(true);
			startRequest();
		}
		else
		{
			transform.GetChild(0).gameObject.SetActive(true);
		}
	}

	public IEnumerator doWebFetching()
	{
		// The lowercased drop-down caption names the stat to rank by, and the stored RankPage
		// gives the page, defaulting to 1.
		string action = dropDown.options[dropDown.value].text;

		string url = "http://leaderboard.example/unboxer/fetch.php?action=" + action.ToLower() + "&page=" + PlayerPrefs.GetInt("RankPage", 1).ToString();

		fetchJSON = new WWW(url);
		yield return fetchJSON;

		try
		{
			rankData[] rankers = JsonHelper.getJsonArray<rankData>(fetchJSON.text);

			// Ranker i is written into the leaderBoard child at index i, so a reply must not hold
			// more entries than there are rows.
			for (int i = 0; i < rankers.Length; i++)
			{
				int selectedValue = 0;

				switch (action.ToLower())
				{
				case "unusuals":
					selectedValue = rankers[i].unusuals;
					break;
				case "money":
					selectedValue = rankers[i].money;
					break;
				case "contracts":
					selectedValue = rankers[i].contracts;
					break;
				case "elite":
					selectedValue = rankers[i].elite;
					break;
				// Any other caption falls back to the unusuals count.
				default:
					selectedValue = rankers[i].unusuals;
					break;
				}

				// The label reads like "MONEY: $500", with the dollar sign added only for money.
				leaderBoard.transform.GetChild(i).GetComponent<userRank>().setPlayer(
					rankers[i].nick,
					action.ToUpper() + ": " + (action.ToUpper() == "MONEY" ? "$" : "") + selectedValue.ToString(),
					rankers[i].avatar);
			}

		}
		catch (Exception)
		{
			throw;
		}
	}

	/// <summary>
	/// Fetch the current player rankings.
	/// </summary>
	public void startRequest()
	{
		StartCoroutine("doWebFetching");
	}
}
