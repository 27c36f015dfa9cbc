/*
 * Stacks windows with a shared static counter: WindowBaseStart pushes each window further back in
 * z, and WindowBaseDestroy decrements the counter.
 */
using UnityEngine;

public abstract class WindowBase : MonoBehaviour
{
	static int sDepthCount = 0;
	static int sDepthRenderQueue;

	public void WindowBaseStart ()
	{
		sDepthCount++;
		sDepthRenderQueue++;
		// Depth grows with the number of open windows, e.g. the third window sits at z = -15.
		transform.localPosition = new Vector3 (0f, 0f, -5f * sDepthCount);
	}

	public void WindowBaseDestroy ()
	{
		sDepthCount--;
		if (sDepthCount == 0) {
			sDepthRenderQueue = 0;
		}
	}
	
	public void Show()
	{
	}
}
