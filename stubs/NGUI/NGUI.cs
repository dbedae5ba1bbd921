// Stand-in for NGUI's widgets, panel, buttons, table and slider (not the real library).
using System.Collections.Generic;
using UnityEngine;

public class BetterList<T> : List<T> { }

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	UIPanel mPanel;

	// The nearest panel up the hierarchy; like NGUI, the root gets one if there is none.
	public UIPanel panel
	{
		get
		{
			for (Transform t = transform; mPanel == null && t != null; t = t.parent) mPanel = t.GetComponent<UIPanel>();
			if (mPanel == null) mPanel = transform.root.gameObject.AddComponent<UIPanel>();
			return mPanel;
		}
	}

	public Transform cachedTransform { get { return transform; } }

	public virtual void MakePixelPerfect() { }

	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) { }
}

public class UISprite : UIWidget
{
	protected Rect mOuterUV = new Rect(0f, 0f, 1f, 1f);
	public string spriteName;
}

public class UIFilledSprite : UISprite
{
	public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
	public string text = "";
	public int lineWidth;
	public UIFont font;
}

public class UIFont : MonoBehaviour { }

public class UITexture : UIWidget
{
	public Material material;
}

public class UIPanel : MonoBehaviour
{
	// Nothing is drawn, so there is nothing to rebuild.
	public void Refresh() { }
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
}

public class UIButton : MonoBehaviour
{
	// A disabled button has its collider off, so it cannot be touched.
	public bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return c == null || c.enabled; }
		set { Collider c = GetComponent<Collider>(); if (c != null) c.enabled = value; }
	}
}

public class UITable : MonoBehaviour
{
	public bool repositionNow;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// Orders the children by name.
	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) children.Add(transform.GetChild(i));
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < children.Count; i++) children[i].SetSiblingIndex(i);
	}
}

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	float mValue = 1f;

	// A change is sent to functionName on eventReceiver with the new value.
	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, v);
		}
	}
}
