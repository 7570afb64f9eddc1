// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events): the controls this project and its start use.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		Action calls;

		public void AddListener(Action call) => calls += call;
		public void Invoke() => calls?.Invoke();
	}

	public class UnityEvent<T0>
	{
		Action<T0> calls;

		public void AddListener(Action<T0> call) => calls += call;
		public void Invoke(T0 arg0) => calls?.Invoke(arg0);
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";

		internal override string Show() => "\"" + text.Replace("\n", "\\n") + "\"";
	}

	public class InputField : MonoBehaviour
	{
		/// <summary>
		/// Setting text fires no event here; Unity's InputField raises onValueChanged when text is
		/// set.
		/// </summary>
		public string text = "";
		public UnityEvent<string> onEndEdit = new UnityEvent<string>();

		internal override string Show() => "[" + text + "]";
	}

	public class Toggle : MonoBehaviour
	{
		/// <summary>
		/// A plain field: setting it fires no event, unlike Unity's Toggle, which raises
		/// onValueChanged.
		/// </summary>
		public bool isOn;

		internal override string Show() => isOn ? "[x]" : "[ ]";
	}

	public class Button : MonoBehaviour
	{
		public UnityEvent onClick = new UnityEvent();

		internal override string Show() => "(button)";
	}

	public class RawImage : MonoBehaviour
	{
		public Texture texture;

		internal override string Show() => texture == null ? "(no image)" : "(image " + texture.data.Length + " bytes)";
	}

	public class Image : MonoBehaviour
	{
		public float fillAmount = 1;

		internal override string Show() => "fill " + fillAmount.ToString("0.##");
	}

	public class Dropdown : MonoBehaviour
	{
		public class OptionData
		{
			public string text;
		}

		public List<OptionData> options = new List<OptionData>();
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();
		int chosen;

		// As in Unity: a set changes nothing on an empty dropdown, else it fires onValueChanged when the value changes.
		public int value
		{
			get { return chosen; }
			set
			{
				if (value == chosen || options.Count == 0)
					return;
				chosen = Math.Clamp(value, 0, options.Count - 1);
				onValueChanged.Invoke(chosen);
			}
		}

		public void ClearOptions()
		{
			options.Clear();
			chosen = 0;
		}

		public void AddOptions(List<string> options)
		{
			this.options.AddRange(options.Select(o => new OptionData { text = o }));
		}

		internal override string Show() => string.Join(" | ", options.Select((o, i) => i == chosen ? "<" + o.text + ">" : o.text));
	}
}
