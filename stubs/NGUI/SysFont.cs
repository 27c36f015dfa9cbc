// Stand-in for the SysFont plugin's NGUI widgets (system-font label and input): they keep what is set on them.
using UnityEngine;

public class SysFont
{
	public enum Alignment { Left, TOP }
}

public class UISysFontLabel : UIWidget
{
	public string Text { get; set; } = "";
	public int FontSize { get; set; }
	public int MaxWidthPixels { get; set; }
	public int MaxHeightPixels { get; set; }
	public SysFont.Alignment Alignment { get; set; }
}

public class UIInputSysFont : MonoBehaviour
{
	public int maxChars;
	public string mDefaultText = "";
	string mText = "";

	// Typed text, cut to maxChars when that is set.
	public string text
	{
		get { return mText; }
		set { mText = maxChars > 0 && value.Length > maxChars ? value.Substring(0, maxChars) : value; }
	}
}
