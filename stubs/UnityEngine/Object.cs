// Stand-in of the game engine's object model (Object, GameObject, Component, Transform, MonoBehaviour):
// only what the game's scripts call. The stand-in's Player runs Start, Update and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		// The object leaves the scene at the end of the frame, not at once.
		public static void Destroy(Object obj)
		{
			Player.destroyed.Add(obj);
		}

		public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null);
		/// <summary>
		/// Compares references only: in Unity a destroyed object also compares equal to null, but
		/// here it does not.
		/// </summary>
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !ReferenceEquals(a, b);
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();

		public Transform transform { get; }
		public GameObject gameObject => this;
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name)
		{
			this.name = name;
			transform = new RectTransform { gameObject = this };
			components.Add(transform);
			roots.Add(this);
		}

		public void SetActive(bool value)
		{
			// Only the flag changes, while Unity also calls OnEnable or OnDisable on the object's
			// scripts.
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			// On an active object Unity runs a new script's Awake and OnEnable at once, but this
			// stub runs neither.
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			return components.OfType<T>().FirstOrDefault();
		}

		// An active object by name anywhere in the scene, or by a path with '/' from a root.
		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split('/', 2);
				Transform found = roots.Where(r => r.name == parts[0] && r.activeSelf).Select(r => r.transform.Find(parts[1])).FirstOrDefault(t => t != null);
				return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
			}

			return roots.SelectMany(r => r.transform.walk()).Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		// Calls the method on each MonoBehaviour of the object, the value turned into its parameter's type.
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo method = Player.method(behaviour.GetType(), methodName);
				if (method == null)
				{
					continue;
				}

				received = true;
				ParameterInfo[] parameters = method.GetParameters();
				Player.call(() =>
				{
					// A string argument is converted to the parameter's type here, while Unity
					// passes the value unchanged.
					object[] args = parameters.Length == 0 ? null : new[] { value is string s && parameters[0].ParameterType != typeof(string) ? Convert.ChangeType(s, parameters[0].ParameterType, CultureInfo.InvariantCulture) : value };
					method.Invoke(behaviour, args);
				});
			}

			if (!received)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name
		{
			get => gameObject.name;
			set => gameObject.name = value;
		}

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}

		// What the player's show command prints of this component.
		internal virtual string describe() => null;
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		public Transform parent
		{
			get => _parent;
			set => SetParent(value);
		}

		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// worldPositionStays is ignored, unlike Unity, which keeps the world position when it is
		/// true.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (_parent != null)
			{
				_parent.children.Remove(this);
			}
			else
			{
				GameObject.roots.Remove(gameObject);
			}

			_parent = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
			}
			else
			{
				GameObject.roots.Add(gameObject);
			}
		}

		// A child by path, inactive ones too; "" is this transform itself.
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				current = current.children.FirstOrDefault(c => c.name == part);
				if (current == null)
				{
					return null;
				}
			}

			return current;
		}

		internal IEnumerable<Transform> walk()
		{
			return new[] { this }.Concat(children.ToList().SelectMany(c => c.walk()));
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 pivot;
		public Vector2 sizeDelta;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>
		/// Returns nothing, where Unity returns a Coroutine.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Player.step(routine);
		}

		public void StartCoroutine(string methodName)
		{
			Player.call(() => StartCoroutine((IEnumerator)Player.method(GetType(), methodName).Invoke(this, null)));
		}

		internal override string describe()
		{
			return Player.shownFields.TryGetValue(GetType().Name, out string[] fields)
				? GetType().Name + "(" + string.Join(" ", fields.Select(f => f + "=" + GetType().GetField(f).GetValue(this))) + ")"
				: null;
		}
	}
}
