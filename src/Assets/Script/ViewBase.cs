using UnityEngine;
using System.Collections.Generic;

// Base of the menu views that turn in and out (ViewResult): fades all the widgets under it together.
public abstract class ViewBase : MonoBehaviour
{
	public float _viewShowDelay = 0.3f;
	public float _viewShowDuration = 0.3f;
	[System.NonSerialized]
	public bool _firstState = true;

	List<UIWidget> _listWidget = new List<UIWidget>();

	public abstract void ChangeState(ViewType in_type);

	public void MakeWidgetList(GameObject in_obj)
	{
		UIWidget widget = in_obj.GetComponent<UIWidget>();
		if(widget != null)
			_listWidget.Add(widget);

		for(int i = 0; i < in_obj.transform.childCount; ++i)
			MakeWidgetList(in_obj.transform.GetChild(i).gameObject);
	}

	public void SetColor(float in_alpha)
	{
		foreach(UIWidget widget in _listWidget)
		{
			Color color = widget.color;
			color.a = Mathf.Clamp01(in_alpha);
			widget.color = color;
		}
	}
}
