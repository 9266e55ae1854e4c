// Stand-in for the NGUI package's widgets, grid, panel, toggle, slider, localisation and
// NGUITools (the package is not here); nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
	public UIAtlas atlas;
}

public class UIAtlas : UnityEngine.Object { }

public class UIImageButton : MonoBehaviour
{
	public bool isEnabled = true;
}

/// <summary>Lays its active children out in one column, top-down.</summary>
public class UIGrid : MonoBehaviour
{
	public bool sorted;
	public bool reverse;
	public float cellHeight = 100f;

	/// <summary>Child order, or by name when sorted; reversed when reverse. Child i goes to y = -i * cellHeight.</summary>
	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf) list.Add(child);
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		if (reverse) list.Reverse();
		for (int i = 0; i < list.Count; i++)
			list[i].localPosition = new Vector3(0f, -i * cellHeight, list[i].localPosition.z);
	}
}

public class UIPanel : MonoBehaviour
{
	/// <summary>Clip rectangle: centre x, centre y, width, height, from the panel's position; a 0 size clips nothing.</summary>
	public Vector4 clipRange;

	public void Refresh() { }

	public bool IsVisible(UIWidget w)
	{
		if (clipRange.z == 0f || clipRange.w == 0f) return true;
		Vector3 p = w.transform.position - transform.position;
		return Math.Abs(p.x - clipRange.x) <= clipRange.z / 2f && Math.Abs(p.y - clipRange.y) <= clipRange.w / 2f;
	}
}

public class UIDraggablePanel : MonoBehaviour { }

public class UISlider : MonoBehaviour
{
	public float value;
}

/// <summary>A check box; in a non-zero group, turning one on turns the others off.</summary>
public class UIToggle : MonoBehaviour
{
	public int group;
	public bool startsActive;
	bool isOn;

	public bool value
	{
		get { return isOn; }
		set
		{
			isOn = value;
			if (!value || group == 0) return;
			foreach (GameObject go in Engine.objects)
				foreach (Component c in go.components)
					if (c is UIToggle other && other != this && other.group == group) other.isOn = false;
		}
	}

	void Start()
	{
		if (startsActive) value = true;
	}
}

/// <summary>Sets the label on its own object to the localised text of key, on Start.</summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	void Start()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.instance.Get(key);
	}
}

/// <summary>Reads "KEY = value" lines from the Resources text "Localization".</summary>
public class Localization
{
	static Localization current;
	readonly Dictionary<string, string> values = new Dictionary<string, string>();

	public static Localization instance { get { return current ?? (current = new Localization()); } }

	Localization()
	{
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		if (asset == null) return;
		foreach (string line in asset.text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.TrimStart().StartsWith("//")) continue;
			values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	/// <summary>The value, or the key itself when missing.</summary>
	public string Get(string key) => key != null && values.TryGetValue(key, out string value) ? value : key;

	internal static void Reset() => current = null;
}

public static class NGUITools
{
	/// <summary>The component on the object itself or the nearest parent that has one.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null) return found;
		}
		return null;
	}
}
