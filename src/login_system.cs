/*
 * Handles login and registration against a local HTTP server and saves the outcome in
 * ZPlayerPrefs, which Start initializes. The login and register methods start coroutines that send
 * the credentials as query parameters, wait for the reply, parse its JSON into UserResponseData or
 * ServerResponse, and show fields of it in the title and message texts. doLogin compares the dlc
 * field with a digest from utils.Md5Sum to decide whether to set the DLC flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public static class utils{
	public static string Md5Sum(string strToEncrypt){
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[ ] bytes = ue.GetBytes(strToEncrypt);

		// hash bytes
		System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		// Convert the hash bytes to a string (base 16)
		string hashString = string.Empty;
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each byte becomes two lowercase hex digits; the padding keeps bytes below 16 from
			// losing their leading zero, so 0x0A gives "0a".
			hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		return hashString.PadLeft(32, '0');
	}
}


[System.Serializable]
public class ServerResponse
{
	public string state;
	public string message;
	public string body;
	public static ServerResponse CreateFromJSON(string jsonString)
	{
		return JsonUtility.FromJson<ServerResponse>(jsonString);
	}
}
[System.Serializable]
public class UserResponseData
{
	public string email;
	public string password;
	public int money;
	public string moneyHash;
	public string dlc;
	public static UserResponseData CreateFromJSON(string jsonString)
	{
		return JsonUtility.FromJson<UserResponseData>(jsonString);
	}
}


public class login_system : MonoBehaviour {

	public InputField loginEmail;
	public InputField loginPass;
	public InputField regEmail;
	public InputField regPass;
	public InputField regRePass;
	public GameObject regPanel;
	public Text title;
	public Text message;

	// Use this for initialization
	void Start () {
		ZPlayerPrefs.Initialize("PLACEHOLDER_PASSWORD", "PLACEHOLDER_SALT");
	}

	public void login(){
		StartCoroutine (doLogin());
	}

	public void register(){
		StartCoroutine (doRegister ());
	}

	public IEnumerator doLogin(){
		string url = "http://localhost/login.php?user=" + Uri.EscapeDataString(loginEmail.text) + "&pass=" + Uri.EscapeDataString(loginPass.text);
		WWW request = new WWW (url);
		yield return request;
		UserResponseData res = UserResponseData.CreateFromJSON (request.text);
		title.text = res.email;
		message.text = res.password;
		// The server marks a failed login by putting "Error" in email; only other replies are
		// saved.
		if (res.email != "Error") {
			Debug.Log (res.email);
			ZPlayerPrefs.SetInt ("campaing_money", res.money);
			ZPlayerPrefs.SetString ("email", res.email);
			ZPlayerPrefs.SetString ("password", res.password);
			// The flag is set only when dlc equals the digest of the email with a fixed suffix
			// appended; otherwise any earlier campaing_dlc value stays unchanged.
			if (utils.Md5Sum(res.email + "1unboxer") == res.dlc)
			{
				ZPlayerPrefs.SetInt("campaing_dlc", 1);
			}
		}
	}

	public IEnumerator doRegister(){
		// Without matching passwords of at least four characters no request is sent, and the
		// mismatch message shows even when only the length check failed.
		if (regPass.text == regRePass.text && regPass.text.Length >= 4) {
			string url = "http://localhost/register.php?user=" + Uri.EscapeDataString(regEmail.text) + "&pass=" + Uri.EscapeDataString(regPass.text);
			WWW request = new WWW (url);
			yield return request;
			Debug.Log (request.text);
			ServerResponse res = ServerResponse.CreateFromJSON (request.text);
			title.text = res.state;
			message.text = res.message;
			if (res.state == "Success") {
				ZPlayerPrefs.SetString ("email", regEmail.text);
				ZPlayerPrefs.SetString ("password", regPass.text);
				ZPlayerPrefs.SetInt ("campaing_dlc", 0);
			}
		} else {
			regPanel.SetActive (true);
			title.text = "Error";
			message.text = "Passwords mismatch!";
		}
	}

}
