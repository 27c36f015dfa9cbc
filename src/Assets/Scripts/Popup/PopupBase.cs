using UnityEngine;
using System.Collections;

/// <summary>
/// 팝업이 열린상태로 배경을 가리지 않을 경우 overlay를 할 수 없으므로 각 팝업의 첫번째 자식 오브젝트로 투명한 bg를 넣고,
/// 그 하위의 창들은 window로 지칭하며 팝업의 최상위 레벨로 위치시킨다. 최조 이동시키는것을 partView, 상세정보, 팝업
/// 순으로 위치시키면 뒤로 숨는것처럼 보이게 싼다.
/// </summary>
public abstract class PopupBase : MonoBehaviour {

	public UITexture _clipping;
	public GameObject _window;

	// 이펙트용으로 친는 변수
	public static int sDepthCount = 0;

	TweenPosition tweenPos;

	[System.NonSerialized]
	public bool _audioEvent = false;
	[System.NonSerialized]
	public bool _audioSkip = false;

	TweenColor twColorClipping;

	// Use this for initialization
	public void Awake () {

	}

	/// <param name="skipAutoPos"> 고정 위치시키므로 사용하지 말것</param>
	public void PopupBaseStart(bool skipAutoPos = false) {

		tweenPos = _window.GetComponent<TweenPosition>();

		// Each opening pushes the popup further forward. For example, the third popup sits at z
		// -310.
		sDepthCount++;

		if(!skipAutoPos)
		{
			transform.localPosition = new Vector3(0f, 0f, -10f + (-100f * sDepthCount));
		}

		// The window grows from 0.7 to full size over 0.4 s with an overshooting ease.
		_window.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		
		Hashtable args = new Hashtable();
		args.Add("time", 0.4f);
		args.Add("scale", new Vector3(1f, 1f, 1f));
		args.Add("delay", 0.01f);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeOutBack);

		iTween.ScaleTo(_window, args);

		// 팝업이 열립 후 큰창이 작아지면서 내용이 바뀌는게 지진것처럼 보여 clipping을 넣었다. 이를 사용하려면
		// ActionLoad를 각 팝업에 따로 재정의 해주어야 한다.
		twColorClipping = _clipping.GetComponent<TweenColor>();
		twColorClipping.eventReceiver = gameObject;
		// Called by name on this object, so every subclass needs a method called ActionLoad.
		twColorClipping.callWhenFinished = "ActionLoad";
		twColorClipping.Reset();
		twColorClipping.Play(true);

		// Delayed by 0.05 s, so _audioSkip and _audioEvent must be set before then.
		Invoke("AudioPlay", 0.05f);

		// The collider sits at z 10 while open. When closing, it moves to -100 to catch clicks.
		_clipping.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, 10f);
	}

	/// <summary>
	/// 팝업 생성 효과음
	/// </summary>
	void AudioPlay()
	{
		if(_audioSkip)
			return;

		if(_audioEvent)
		{
			Global.AudioPlay(Global.instanse._audioGetCherry);
		}
		else
		{
			Global.AudioPlay(Global.instanse._audioPopup);
		}
	}

	bool callPopupBaseDestroy = false;

	/// <summary>
	/// 팝업 파기 상황 발생
	/// </summary>
	/// <param name="in_AllPopDestroy"> 모든 팝업을 파기해야 하는 상황</param>
	public void PopupBaseDestroy(bool in_AllPopDestroy = false)
	{
		// Repeated close calls are ignored after the first.
		if(callPopupBaseDestroy)
			return;

		callPopupBaseDestroy = true;

		if (in_AllPopDestroy) {
			// This path returns before the fade, so it never reaches ActionDestroy.
			TopUIManager.instance.HideAll();
			return;
		}

		// Fades from the current color to clear, and the shrink uses the same 0.2 s so both end
		// together.
		twColorClipping.from = twColorClipping.to;
		twColorClipping.to = Color.clear;
		twColorClipping.duration = 0.2f;
		twColorClipping.Reset();
		twColorClipping.Play(true);
		twColorClipping.callWhenFinished = "ActionDestroy";

		Hashtable args = new Hashtable();
		args.Add("time", twColorClipping.duration);
		args.Add("scale", new Vector3(0.7f, 0.7f, 0.7f));
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeInBack);
		iTween.ScaleTo(_window, args);

		_clipping.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, -100f);
	}

	/// <summary>
	/// 팝업 닫힘 버튼 누를시 다른 팝업의 버튼(해당창)을 클릭할 수 있는 현상 방지
	/// </summary>
	public void AllButtonFreeze()
	{
		_clipping.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, -100f);
	}

	/// <summary>
	/// 팝업 파기
	/// </summary>
	public void ActionDestroy()
	{
		TopUIManager.instance.DestoryWindow(gameObject);
	}
}
