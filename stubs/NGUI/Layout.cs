// Stand-in for NGUI 2.x layout and control scripts (UIGrid, UITable, UIDraggablePanel, UICenterOnChild, UISlider,
// UISpriteAnimation) and NGUITools.AddChild; positions are in the parent's local units (NGUI pixels).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	// A copy of the prefab (or a new object) under parent (if any), with the prefab's local transform and the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab == null ? new GameObject() : (GameObject)Object.Instantiate(prefab);
		if (parent == null)
			return go;
		Transform t = go.transform;
		Vector3 position = t.localPosition, scale = t.localScale;
		Quaternion rotation = t.localRotation;
		t.parent = parent.transform;
		t.localPosition = position;
		t.localRotation = rotation;
		t.localScale = scale;
		go.layer = parent.layer;
		return go;
	}

	internal static List<Transform> ActiveChildren(Transform parent, bool sorted)
	{
		var list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
			if (parent.GetChild(i).gameObject.activeInHierarchy)
				list.Add(parent.GetChild(i));
		if (sorted)
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}
}

// Places its active children in rows of maxPerLine cells (0: one row), by name when sorted, else in child order.
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;
	public bool sorted;

	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in NGUITools.ActiveChildren(transform, sorted))
		{
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				y++;
			}
		}
	}
}

// Stacks its active children downwards, each as tall as its tallest widget.
public class UITable : MonoBehaviour
{
	public void Reposition()
	{
		float y = 0f;
		foreach (Transform t in NGUITools.ActiveChildren(transform, false))
		{
			t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z);
			float height = 0f;
			foreach (UIWidget w in t.gameObject.GetComponentsInChildren<UIWidget>())
				height = System.Math.Max(height, w.cachedTransform.localScale.y);
			y -= height;
		}
	}
}

// Moves its content (itself) along the axes of scale; a finger dragging on its area (a box collider as big as its clip
// range, which stays put) moves it as far (a screen pixel is an NGUI pixel under the UIRoot).
public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale = Vector3.one;
	public float scrollWheelFactor = 0.25f;
	internal Vector3 mMoved;

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		mMoved += relative;
		BoxCollider area = GetComponent<BoxCollider>();
		if (area != null)
			area.center -= relative;
	}

	void OnDrag(Vector2 delta)
	{
		MoveRelative(Vector3.Scale(scale, delta));
	}

	// A scroll step: the content moves with delta (the museum's left arrow scrolls by a positive delta to bring the page on the left).
	public void Scroll(float delta)
	{
		MoveRelative(scale * (delta * scrollWheelFactor));
	}
}

// On a draggable panel's child: picks the child nearest the panel's view centre and moves the panel to centre it.
public class UICenterOnChild : MonoBehaviour
{
	GameObject mCenteredObject;
	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable() { Recenter(); }

	public void Recenter()
	{
		Transform pt = transform;
		UIDraggablePanel panel = null;
		while (pt != null && (panel = pt.GetComponent<UIDraggablePanel>()) == null)
			pt = pt.parent;
		if (panel == null)
			return;
		Vector3 centre = -panel.mMoved, best = Vector3.zero;
		mCenteredObject = null;
		foreach (Transform child in NGUITools.ActiveChildren(transform, false))
		{
			Vector3 p = Vector3.zero;
			for (Transform t = child; t != pt; t = t.parent)
				p += t.localPosition;
			if (mCenteredObject == null || (p - centre).sqrMagnitude < (best - centre).sqrMagnitude)
			{
				mCenteredObject = child.gameObject;
				best = p;
			}
		}
		if (mCenteredObject != null)
		{
			Vector3 offset = centre - best;
			panel.MoveRelative(new Vector3(panel.scale.x != 0f ? offset.x : 0f, panel.scale.y != 0f ? offset.y : 0f, 0f));
		}
	}
}

// A progress bar: the foreground is scaled to sliderValue of fullSize (by default the foreground's first scale).
public class UISlider : MonoBehaviour
{
	public Transform foreground;
	float mValue = 1f;
	Vector2 mFullSize;
	bool mSized;

	public float sliderValue
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); ForceUpdate(); }
	}

	public Vector2 fullSize
	{
		get { Measure(); return mFullSize; }
		set { mFullSize = value; mSized = true; }
	}

	public void ForceUpdate()
	{
		Measure();
		if (foreground != null)
			foreground.localScale = new Vector3(mFullSize.x * mValue, mFullSize.y, 1f);
	}

	void Measure()
	{
		if (!mSized && foreground != null)
		{
			mFullSize = foreground.localScale;
			mSized = true;
		}
	}
}

// Cycles its sprite over the frames namePrefix + 1 .. namePrefix + frames (the atlas is not here, so frames
// is the number of frames that prefix had in it: an inspector value).
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public int frames = 1;
	string mPrefix;
	float mTime;

	public string namePrefix
	{
		get { return mPrefix; }
		set { mPrefix = value; mTime = 0f; }
	}

	void Update()
	{
		if (mPrefix == null)
			return;
		mTime += Time.deltaTime;
		GetComponent<UISprite>().spriteName = mPrefix + ((int)(mTime * framesPerSecond) % frames + 1);
	}
}
