using UnityEngine;

// The sprite of a block (Block._spriteBody): candyRatio is how much of the block shows while it drops in
// over the top of the board (1 all of it, 0 none, negative: the part below the edge).
public class UIBlockSprite : UISprite
{
	[System.NonSerialized]
	public float candyRatio = 1f;
}
