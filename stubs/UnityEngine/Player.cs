// The engine stand-in's player: it runs frames (Starts, Updates, coroutines, then the frame's destroys)
// over the scene's roots and plays it from typed commands, one a line (README lists them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	/// <summary>
	/// Start goes to each behaviour on an active object without checking its enabled flag, unlike
	/// Unity, which starts only enabled behaviours.
	/// </summary>
	public static class Player
	{
		public const float frameTime = 0.02f;
		public static TextWriter output = Console.Out;
		// The fields that show prints of a game script, by its class name.
		public static readonly Dictionary<string, string[]> shownFields = new Dictionary<string, string[]>();
		internal static readonly List<Object> destroyed = new List<Object>();
		internal static bool quitting;
		static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
		const BindingFlags anyMember = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// An empty scene and engine state, as when the engine loads a scene anew.
		public static void Reset()
		{
			GameObject.roots.Clear();
			coroutines.Clear();
			destroyed.Clear();
			quitting = false;
			Time.fixedTime = 0;
			Time.timeScale = 1;
			AudioListener.volume = 1;
			Advertisements.Advertisement.reset();
		}

		// Plays the scene: its first frame, then each command until quit or the end of the input.
		public static void Run(TextReader input)
		{
			frames();
			string line;
			while (!quitting && (line = input.ReadLine()) != null)
			{
				call(() => Execute(line));
			}
		}

		public static void Execute(string line)
		{
			string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				return;
			}

			string arg(int i) => words.Length > i ? words[i] : null;
			bool needsPath = words[0] is "click" or "send" or "active" or "set" || (words[0] == "show" && words.Length > 1);
			GameObject target = needsPath ? find(arg(1)) : null;
			if (needsPath && target == null)
			{
				output.WriteLine("no object at " + arg(1));
				return;
			}

			switch (words[0])
			{
				case "click":
					Button button = target.GetComponent<Button>();
					if (button == null || !button.interactable || !target.activeInHierarchy)
					{
						output.WriteLine(arg(1) + " is not a button that can be pressed");
						return;
					}
					call(button.onClick.Invoke);
					break;
				case "send":
					target.SendMessage(arg(2), arg(3));
					break;
				case "active":
					target.SetActive(bool.Parse(arg(2)));
					break;
				case "set":
					setValue(target, line.Trim().Split(' ', 3)[2]);
					break;
				case "wait":
					for (int i = 0; i < Math.Round(float.Parse(arg(1), CultureInfo.InvariantCulture) / frameTime); i++)
					{
						frame();
					}
					break;
				case "pause":
					foreach (MonoBehaviour behaviour in behaviours())
					{
						invoke(behaviour, "OnApplicationPause", bool.Parse(arg(1)));
					}
					break;
				case "show":
					output.WriteLine(string.Format(CultureInfo.InvariantCulture, "time {0:0.00} timeScale {1} volume {2}", Time.fixedTime, Time.timeScale, AudioListener.volume));
					foreach (GameObject root in target != null ? new List<GameObject> { target } : GameObject.roots.ToList())
					{
						show(root.transform, 0);
					}
					return;
				case "quit":
					quitting = true;
					return;
				default:
					output.WriteLine("unknown command: " + words[0]);
					return;
			}

			frames();
		}

		// A root by name, then its children by path; inactive objects too.
		static GameObject find(string path)
		{
			if (path == null)
			{
				return null;
			}

			string[] parts = path.Split('/', 2);
			return GameObject.roots.Select(r => r.name == parts[0] ? r.transform.Find(parts.Length > 1 ? parts[1] : "") : null).FirstOrDefault(t => t != null)?.gameObject;
		}

		static void setValue(GameObject target, string value)
		{
			if (target.GetComponent<InputField>() is InputField input)
				input.text = value;
			else if (target.GetComponent<Toggle>() is Toggle toggle)
				toggle.isOn = bool.Parse(value);
			else if (target.GetComponent<Slider>() is Slider slider)
				slider.value = float.Parse(value, CultureInfo.InvariantCulture);
			else if (target.GetComponent<Dropdown>() is Dropdown dropdown)
				dropdown.value = int.Parse(value);
			else
				output.WriteLine(target.name + " has no value to set");
		}

		static void show(Transform transform, int depth)
		{
			IEnumerable<string> parts = transform.gameObject.components.Select(c => c.describe()).Where(d => d != null);
			string hidden = transform.gameObject.activeInHierarchy ? string.Empty : " (inactive)";
			output.WriteLine(new string(' ', depth * 2) + string.Join(" ", new[] { transform.name + hidden }.Concat(parts)));
			foreach (Transform child in transform.children.Where(c => c.gameObject.activeSelf))
			{
				show(child, depth + 1);
			}
		}

		// One frame, then more while a coroutine waits.
		static void frames()
		{
			frame();
			for (int i = 0; i < 1000 && coroutines.Count > 0; i++)
			{
				frame();
			}
		}

		static void frame()
		{
			Time.fixedTime += frameTime * Time.timeScale;
			List<MonoBehaviour> active = behaviours();
			foreach (MonoBehaviour behaviour in active.Where(b => !b.started && b.gameObject.activeInHierarchy))
			{
				behaviour.started = true;
				invoke(behaviour, "Start");
			}

			// Update likewise ignores enabled, whereas Unity skips disabled behaviours.
			foreach (MonoBehaviour behaviour in active.Where(b => b.started && b.gameObject.activeInHierarchy))
			{
				invoke(behaviour, "Update");
			}

			foreach (IEnumerator routine in coroutines.ToList())
			{
				coroutines.Remove(routine);
				step(routine);
			}

			foreach (Object obj in destroyed.ToList())
			{
				// A destroyed component takes its whole GameObject out of the scene here, unlike
				// Unity, where Destroy on a component removes only that component.
				GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
				if (go?.transform.parent != null)
				{
					go.transform.parent.children.Remove(go.transform);
				}
				GameObject.roots.Remove(go);
			}
			destroyed.Clear();
		}

		static List<MonoBehaviour> behaviours()
		{
			return GameObject.roots.ToList().SelectMany(r => r.transform.walk()).Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToList();
		}

		// Runs the coroutine up to its next yield; a WWW that it yields is complete by the next frame.
		internal static void step(IEnumerator routine)
		{
			call(() =>
			{
				// The yielded value is never looked at, so every yield, a WaitForSeconds too,
				// resumes on the next frame, unlike Unity, which waits out the given time.
				if (routine.MoveNext())
				{
					coroutines.Add(routine);
				}
			});
		}

		internal static MethodInfo method(Type type, string name)
		{
			return type.GetMethods(anyMember).FirstOrDefault(m => m.Name == name);
		}

		static void invoke(MonoBehaviour behaviour, string name, params object[] args)
		{
			MethodInfo m = method(behaviour.GetType(), name);
			if (m != null && m.GetParameters().Length == args.Length)
			{
				call(() => m.Invoke(behaviour, args));
			}
		}

		// An exception is printed and the player goes on, as the engine does.
		internal static void call(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null)
				{
					e = e.InnerException;
				}
				output.WriteLine(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
			}
		}
	}
}
