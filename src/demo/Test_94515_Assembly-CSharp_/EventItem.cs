using UnityEngine;

public class EventItem : MonoBehaviour
{
	/// <summary>
	/// Only holds the count label; there is no behaviour of its own.
	/// </summary>
	public UILabel		_lblCount;

	// Use this for initialization
	void Start ()
	{
	}
}
