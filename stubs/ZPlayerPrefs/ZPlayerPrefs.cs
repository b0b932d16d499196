// Stand-in of the encrypted-prefs plug-in, with only the members that the scripts call: each value is
// stored AES-encrypted in PlayerPrefs, with a key made from the password and salt.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
	static byte[] key, iv;

	public static void Initialize(string password, string salt)
	{
		byte[] derived = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.UTF8.GetBytes(salt), 10000, HashAlgorithmName.SHA256, 48);
		key = derived[..32];
		iv = derived[32..];
	}

	public static void SetInt(string name, int value) => SetString(name, value.ToString());

	public static void SetString(string name, string value)
	{
		using Aes aes = Aes.Create();
		aes.Key = key;
		PlayerPrefs.SetString(name, Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(value), iv)));
	}
}
