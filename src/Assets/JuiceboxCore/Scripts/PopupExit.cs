/*
 * Shows a quit-confirmation popup that survives scene loads, sets the static _show flag and
 * UICamera.inputLockEnable to false while alive. Start slides the window up from 900 units below
 * and plays the popup sound shortly after. BtnClose fades the clipping texture to clear and slides
 * the window back down, and the tween's finish callback destroys the object. OnDestroy then
 * restores the input lock and clears the flag, and BtnOk quits the application.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// 종료하기
/// </summary>
public class PopupExit : MonoBehaviour
{
    /// <summary>
    /// True from Start until OnDestroy, so other code can tell whether the popup is open.
    /// </summary>
    public static bool _show = false;

    public UITexture _clipping;
    public GameObject _window;
    private TweenPosition tweenPos;
    public UISysFontLabel _text;
    public UISprite _btnText;
    public UILabel _title;


    private TweenColor twColorClipping;

    public GameObject colliderDefault;
    public GameObject colliderMenu;
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        UICamera.inputLockEnable = false;
        _show = true;
        colliderMenu.layer = LayerMask.NameToLayer("Menu");
        colliderDefault.layer = LayerMask.NameToLayer("Default");
        this.transform.position = Vector3.back * 2;

        _text.Text = Global.instanse.GetString(EString.eMessageBox_Exit);
          
        tweenPos = _window.GetComponent<TweenPosition>();
        _window.transform.localPosition = new Vector3(0, -900, 0);
        Hashtable ht = new Hashtable();
        ht.Add("time", 0.4f);
        ht.Add("position", Vector3.zero);
        ht.Add("delay", 0.01f);
        ht.Add("islocal", true);
        ht.Add("easetype", iTween.EaseType.easeOutBack);
        iTween.MoveTo(_window, ht);

        twColorClipping = _clipping.GetComponent<TweenColor>();
        twColorClipping.eventReceiver = this.gameObject;
        twColorClipping.callWhenFinished = "ActionLoad";
        twColorClipping.duration = 0.4f;

        colliderMenu.layer = LayerMask.NameToLayer("Menu");
        colliderDefault.layer = LayerMask.NameToLayer("Default");
        this.transform.position = Vector3.back * 2;

        if (Global.systemLanguage == SystemLanguage.Japanese)
        {
            _btnText.spriteName = "ok_j";
            _btnText.MakePixelPerfect();
        }

        // AudioPlay skips the sound when Global.instanse is null.
        Invoke("AudioPlay", 0.05f);
    }
    void OnDestroy()
    {
        UICamera.inputLockEnable = true;
        _show = false;
    }
    void AudioPlay()
    {
        if (Global.instanse != null)
        {
            Global.AudioPlay(Global.instanse._audioPopup);
        }
    }
    void BtnClose()
    {
        // Fades from the previous target color to clear over the same 0.4 s used below, so the
        // fade and slide-down finish together before ActionDestroy runs.
        twColorClipping.from = twColorClipping.to;
        twColorClipping.to = Color.clear;
        twColorClipping.duration = 0.4f;
        twColorClipping.Reset();
        twColorClipping.Play(true);
        twColorClipping.callWhenFinished = "ActionDestroy";

        Hashtable ht = new Hashtable();
        // Taking the time from the tween keeps both animations equal in length if that duration
        // changes.
        ht.Add("time", twColorClipping.duration);
        ht.Add("position", Vector3.down * 900);
        ht.Add("islocal", true);
        ht.Add("easetype", iTween.EaseType.easeInBack);
        iTween.MoveTo(_window, ht);
    }
    public void ActionDestroy()
    {
        Destroy(this.gameObject);
    }
    void BtnOk()
    {
        Application.Quit();
    }
}
