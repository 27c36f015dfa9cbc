// Stand-in for NGUI 2.x UICamera (with the game's local input lock): sends OnPress(bool), OnDrag(Vector2) and OnClick
// to the collider under the mouse/touch, seen through this object's camera, while input is not locked.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	// Every LockInput (a request in flight, a scene change) holds input until its UnlockInput; inputLockEnable off
	// (the exit popup) lets input through regardless.
	static int mLocks;
	public static bool inputLockEnable { get; set; } = true;
	public static void LockInput() { mLocks++; }
	public static void UnlockInput() { if (mLocks > 0) mLocks--; }
	public static void ResetLockInput() { mLocks = 0; }
	public static bool Locked { get { return inputLockEnable && mLocks > 0; } }

	GameObject mPressed;
	bool mDown;
	Vector3 mLast;

	void Update()
	{
		bool down = Input.GetButton("Fire1");
		Vector3 pos = Input.mousePosition;
		if (down && !mDown)
		{
			mPressed = Locked ? null : Hit(pos);
			Send("OnPress", true);
		}
		else if (down && (pos - mLast).sqrMagnitude > 0f && !Locked)
			Send("OnDrag", (Vector2)(pos - mLast));
		else if (!down && mDown)
		{
			Send("OnPress", false);
			if (!Locked && Hit(pos) == mPressed)
				Send("OnClick", null);
			mPressed = null;
		}
		mDown = down;
		mLast = pos;
	}

	GameObject Hit(Vector3 screen)
	{
		RaycastHit hit;
		return Physics.Raycast(GetComponent<Camera>().ScreenPointToRay(screen), out hit, float.PositiveInfinity) ? hit.collider.gameObject : null;
	}

	void Send(string message, object arg)
	{
		if (mPressed != null)
			mPressed.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}
}
