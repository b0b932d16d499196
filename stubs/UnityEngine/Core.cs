// Stand-in of the game engine's core types: PlayerPrefs, Application, Screen, Time, audio, Debug, Mathf,
// Random, colours, vectors, textures, sprites and Resources. Only what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	// Kept in a file under Application.persistentDataPath; a key keeps the type it was set with.
	public static class PlayerPrefs
	{
		static string file;
		static Dictionary<string, string[]> prefs;

		static Dictionary<string, string[]> all()
		{
			string current = Path.Combine(Application.persistentDataPath, "playerprefs.json");
			if (current != file)
			{
				file = current;
				prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)) : new Dictionary<string, string[]>();
			}
			return prefs;
		}

		static void set(string key, string type, string value)
		{
			all()[key] = new[] { type, value };
			// Each set rewrites the whole file at once, unlike Unity, which writes prefs to disk
			// on quit or on PlayerPrefs.Save.
			File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		}

		static string get(string key, string type)
		{
			return all().TryGetValue(key, out string[] entry) && entry[0] == type ? entry[1] : null;
		}

		public static void SetInt(string key, int value) => set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => set(key, "string", value);
		public static int GetInt(string key, int defaultValue = 0) => get(key, "int") is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => get(key, "float") is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => get(key, "string") ?? defaultValue;
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		// The setting PERSISTENT_DATA_PATH, else the folder playerdata in the current one.
		public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") is string p && p != "" ? p : "playerdata").FullName;
		/// <summary>
		/// Both values are fixed here, while Unity reports the build's version and the device's
		/// actual network state.
		/// </summary>
		public static string version => "1.0";
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Player.quitting = true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 480x800 here, while Unity gives the real screen or window size.
		/// </summary>
		public static int width => 480;
		public static int height => 800;
	}

	public static class Time
	{
		public static float fixedTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1;
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;

		/// <summary>
		/// Plays nothing in this stub, while Unity plays the source's clip.
		/// </summary>
		public void Play()
		{
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Player.output.WriteLine(message);
		public static void LogError(object message) => Player.output.WriteLine("Error: " + message);
	}

	public static class Mathf
	{
		public static int Clamp(int value, int min, int max) => Math.Min(Math.Max(value, min), max);
		public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Pow(float f, float p) => MathF.Pow(f, p);
		// Halves go to the even number, as in the engine.
		public static float Round(float f) => MathF.Round(f);
		public static int RoundToInt(float f) => (int)MathF.Round(f);
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		// The int form leaves out max; the float form takes it in.
		public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
		public static float Range(float min, float max) => min + (float)(random.Next(int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min);
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white => new Color(1, 1, 1);

		/// <summary>
		/// Prints a hex string such as #FFFFFFFF for white, unlike Unity, which prints RGBA(1.000,
		/// 1.000, 1.000, 1.000).
		/// </summary>
		public override string ToString()
		{
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", (int)Math.Round(r * 255), (int)Math.Round(g * 255), (int)Math.Round(b * 255), (int)Math.Round(a * 255));
		}
	}

	public struct Color32
	{
		public byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2(0, 0);
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public enum TextureFormat { DXT1 }

	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height, TextureFormat format = TextureFormat.DXT1, bool mipChain = true)
		{
			this.width = width;
			this.height = height;
			name = string.Empty;
		}

		// The size from a PNG's header; other data gives the engine's 8x8 error texture.
		internal void load(byte[] png, string name)
		{
			bool isPng = png != null && png.Length > 24 && png[1] == 'P' && png[2] == 'N' && png[3] == 'G';
			width = isPng ? (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19] : 8;
			height = isPng ? (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23] : 8;
			this.name = name;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			// Ignores rect, pivot and pixelsPerUnit, which Unity uses to shape the sprite.
			return new Sprite { texture = texture, name = texture.name };
		}
	}

	public class Font : Object
	{
	}

	public static class Resources
	{
		// The game's Resources folder, copied beside the program.
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(folder, path + ".png");
			// Any type other than Texture2D gives null here, while Unity loads any asset type
			// found at the path.
			if (typeof(T) != typeof(Texture2D) || !File.Exists(file))
			{
				return null;
			}

			Texture2D texture = new Texture2D(0, 0);
			texture.load(File.ReadAllBytes(file), Path.GetFileName(path));
			return texture as T;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}
}
