// Stand-in for NGUI 2.x (Tasharen): the widgets keep what is set on them; no drawing.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { Center, Bottom }

	public Color color { get; set; } = Color.white;
	public int depth { get; set; }
	public Pivot pivot { get; set; }
	public virtual Material material { get; set; } = new Material();   // a scene's widget holds its material
	public Texture mainTexture { get; set; }
	public Transform cachedTransform { get { return transform; } }

	// Snaps the widget to whole pixels; widgets drawn from a whole texture also take its size.
	public virtual void MakePixelPerfect()
	{
		Vector3 p = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), p.z);
	}
}

public class UILabel : UIWidget
{
	public string text { get; set; } = "";
	public UIFont font { get; set; }
	public int SpacingX { get; set; }
	public int SpacingY { get; set; }
}

public class UISprite : UIWidget
{
	public string spriteName { get; set; }
}

public class UISlicedSprite : UISprite { }

public class UIFilledSprite : UISprite { }

public class UITexture : UIWidget
{
	public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

	// Set to null, the material is made anew from the widget's texture when next read.
	public override Material material
	{
		get
		{
			if (base.material == null && mainTexture != null)
				base.material = new Material { mainTexture = mainTexture };
			return base.material;
		}
		set { base.material = value; }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture != null ? mainTexture : (material != null ? material.mainTexture : null);
		if (tex != null)
			cachedTransform.localScale = new Vector3(Mathf.RoundToInt(tex.width * uvRect.width), Mathf.RoundToInt(tex.height * uvRect.height), 1f);
	}
}

public class UIFont : MonoBehaviour { }

// Scales its object so that the screen's height in NGUI pixels spans 2 world units, as NGUI's UI camera sees it.
public class UIRoot : MonoBehaviour
{
	void Awake() { float s = 2f / Screen.height; transform.localScale = new Vector3(s, s, s); }
}

public class UIAnchor : MonoBehaviour { }

public class UIPanel : MonoBehaviour
{
	// The panel's draw list: its active widgets in depth order, rebuilt by Refresh.
	public List<UIWidget> widgets = new List<UIWidget>();

	public void Refresh()
	{
		widgets = new List<UIWidget>(gameObject.GetComponentsInChildren<UIWidget>());
		widgets.Sort((a, b) => a.depth.CompareTo(b.depth));
	}
}
