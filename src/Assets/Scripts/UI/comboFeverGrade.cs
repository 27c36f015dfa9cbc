/*
 * Exposes a UITexture and a scrollSpeed of 0.5 to the Inspector.
 */
using UnityEngine;

public class comboFeverGrade : MonoBehaviour
{
	public UITexture _uiTexture;
	float offset;
	float fx;
	public float scrollSpeed = 0.5f;

	void Start ()
	{
	}

	void Update ()
	{
	}
}
