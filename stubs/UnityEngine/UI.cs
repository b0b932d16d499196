// Stand-in of the game engine's UI components: only what the game's scripts call, and what the
// player's show command prints of each.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		string _text = string.Empty;
		public Color color = Color.white;
		public Font font;
		public int fontSize = 14;

		// Null is kept as an empty text, as in the engine.
		public string text
		{
			get => _text;
			set => _text = value ?? string.Empty;
		}

		internal override string describe() => "\"" + text.Replace("\r", "").Replace("\n", "\\n") + "\"";
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = Color.white;

		internal override string describe() => "Image(" + (enabled ? "on" : "off") + " " + (sprite?.texture.name ?? "none") + " " + color + ")";
	}

	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
	}

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();

			public void AddListener(Action call) => listeners.Add(call);

			public void Invoke()
			{
				foreach (Action call in listeners.ToArray())
				{
					call();
				}
			}
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white };
		public bool interactable = true;

		internal override string describe() => "Button(" + (interactable ? "interactable" : "disabled") + " " + colors.normalColor + ")";
	}

	public class InputField : MonoBehaviour
	{
		public string text = string.Empty;

		internal override string describe() => "InputField(\"" + text + "\")";
	}

	public class Slider : MonoBehaviour
	{
		/// <summary>
		/// A plain field: setting it neither clamps to a range nor raises a change event, unlike
		/// Unity's Slider.value, which does both.
		/// </summary>
		public float value;

		internal override string describe() => "Slider(" + value.ToString(CultureInfo.InvariantCulture) + ")";
	}

	public class Toggle : MonoBehaviour
	{
		public bool isOn;

		internal override string describe() => "Toggle(" + isOn + ")";
	}

	public class Dropdown : MonoBehaviour
	{
		public class OptionData
		{
			public string text;

			public OptionData(string text)
			{
				this.text = text;
			}
		}

		public List<OptionData> options = new List<OptionData>();
		public int value;

		internal override string describe() => "Dropdown(" + value + " " + (value < options.Count ? options[value].text : "") + ")";
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public Vector2 cellSize;
	}
}
