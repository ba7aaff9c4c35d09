// Stand-ins for the GUI controls the game's scenes use (sprite text, packed sprites, panels, tabs,
// radio buttons, sliders, text fields and scroll lists). They hold what the code sets and do what
// their names say; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string Text = "";
}

public class UVAnimation
{
	public float clipPosition;
	public void SetClipPosition(float pos) => clipPosition = Mathf.Clamp01(pos);
}

public class PackedSprite : MonoBehaviour
{
	readonly Dictionary<string, UVAnimation> anims = new Dictionary<string, UVAnimation>();
	public Vector3 screenPosition;
	public UVAnimation GetAnim(string name) => anims.TryGetValue(name, out UVAnimation a) ? a : anims[name] = new UVAnimation();
	public void PositionOnScreen(int x, int y, float depth) => screenPosition = new Vector3(x, y, depth);
}

public class UIPanelBase : MonoBehaviour { }

/// <summary>Brings its UIPanelBase children in one at a time; the others are dismissed.</summary>
public class UIPanelManager : MonoBehaviour
{
	public UIPanelBase CurrentPanel;

	List<UIPanelBase> Panels() => transform.children.Select(c => c.GetComponent<UIPanelBase>()).Where(p => p != null).ToList();

	public void BringIn(int index)
	{
		var panels = Panels();
		foreach (UIPanelBase p in panels) p.gameObject.SetActiveRecursively(false);
		CurrentPanel = panels[index];
		CurrentPanel.gameObject.SetActiveRecursively(true);
	}

	/// <summary>The next panel; past the last one nothing changes.</summary>
	public void MoveForward()
	{
		var panels = Panels();
		int next = panels.IndexOf(CurrentPanel) + 1;
		if (next < panels.Count) BringIn(next);
	}
}

public class UIRadioBtn : MonoBehaviour
{
	public bool Value;
}

public class UIPanelTab : UIRadioBtn { }

/// <summary>A drag sets Value and calls the method wired to the slider.</summary>
public class UISlider : MonoBehaviour
{
	public float Value;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;
}

public class UITextField : MonoBehaviour
{
	public string Text = "";
}

/// <summary>Holds its rows, each a GameObject placed under the list.</summary>
public class UIScrollList : MonoBehaviour
{
	public readonly List<GameObject> rows = new List<GameObject>();
	public float scrollPosition;

	public void AddItem(GameObject item)
	{
		item.transform.parent = transform;
		rows.Add(item);
	}

	public void ClearList(bool destroy)
	{
		foreach (GameObject row in rows) if (destroy) Engine.Destroy(row);
		rows.Clear();
	}

	public void ScrollListTo(float pos) => scrollPosition = pos;
}
