using UnityEngine;
using System.Collections.Generic;

// The game's button: a press shrinks and darkens it, a click sends functionName to target
// (itself when none), color tints its widgets, and a non-zero _scale makes it pulse.
public class UIButtonPoko : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public float _scale = 0f;
	public float _scaleSpeed = 0f;
	public bool bLoopAnimation = true;
	[System.NonSerialized]
	public List<UIWidget> _listWidget = new List<UIWidget>();

	Color _color = Color.white;
	Vector3 _baseScale;
	bool _pressed = false;

	public Color color
	{
		get { return _color; }
		set
		{
			_color = value;
			SetWidgetColor(_pressed ? value * 0.8f : value);
		}
	}

	void Awake()
	{
		_listWidget = new List<UIWidget>(gameObject.GetComponentsInChildren<UIWidget>());
	}

	void Start()
	{
		_baseScale = transform.localScale;
	}

	void Update()
	{
		if(bLoopAnimation && _scale != 0f && !_pressed)
			transform.localScale = _baseScale * (1f + Mathf.Sin(Time.time * _scaleSpeed) * _scale);
	}

	void OnPress(bool isPressed)
	{
		_pressed = isPressed;
		transform.localScale = isPressed ? _baseScale * 0.9f : _baseScale;
		SetWidgetColor(isPressed ? _color * 0.8f : _color);
	}

	void OnClick()
	{
		if(enabled && !string.IsNullOrEmpty(functionName))
			(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}

	void SetWidgetColor(Color in_color)
	{
		foreach(UIWidget widget in _listWidget)
		{
			if(widget != null)
				widget.color = in_color;
		}
	}
}
