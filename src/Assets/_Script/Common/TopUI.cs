/*
 * Keeps the top status bar in step with the counters on Global every frame. Gem, cherry and exp
 * changes are animated over one second from the previous target to the new value, and the level
 * label and star sprite change only when the level changes. Shop buttons are disabled and greyed
 * while a spin popup is open. Start removes the event badges when no event applies.
 */
using UnityEngine;

public class TopUI : MonoBehaviour
{
    public UILabel _lblCurrGem;
    public UILabel _lblCurrCherry;
    public UILabel _lblCurrLevel;
    public UILabel _lblCurrExp;
    public UISlider _currExp;
    public GameObject _eventCherry;
    public GameObject _eventJewer;

    public UIButtonPoko _btnCherryShop;
    public UIButtonPoko _btnJewelShop;

    public UISprite _star;
    public UISpriteAnimation _starAnimation;

    /// <summary>
    /// Starts at -1 so the first Update always sees a change. The first count animation therefore
    /// runs from -1 up to the real value.
    /// </summary>
    private int _gemCount__ = -1;
    /// <summary>
    /// Start value of the current gem animation, which is the previous target.
    /// </summary>
    private int       _gemCount_       = 0;
    private float     _gemCount_timer  = 0.0f;

    private int _allCherryCount__ = -1;
    private int       _allCherryCount_       = 0;
    private float     _allCherryCount_timer  = 0.0f;

    private int       _level_      = -1;

    private int _userExp__ = -1;
    private int       _userExp_       = 0;
    private float     _userExp_timer  = 0.0f;

    void Start()
    {
        // Only the first entry's event flag decides the badge. DestroyImmediate removes the object
        // for good, so it does not come back if an event starts later.
        if (!Global.instanse._GemToCherryDataNew[0]._event)
        {
            DestroyImmediate(_eventCherry);
        }

        if (!Global.instanse._GemPriceNew[0]._event
			&& Global._itemEvent != 1
            )
        {
            DestroyImmediate(_eventJewer);
        }
    }

    /// <summary>
    /// Recursively tints every UIWidget in the button's hierarchy, so the icon and label grey out
    /// together.
    /// </summary>
    void SetButtonColor(GameObject in_button, Color in_color)
    {
        UIWidget widget = in_button.GetComponent<UIWidget>();
        if (widget != null) widget.color = in_color;

        for(int i=0; i<in_button.transform.childCount; i++) {
            SetButtonColor(in_button.transform.GetChild(i).gameObject, in_color);
        }
    }

    // Update is called once per frame
    void Update()
    {
        #region Gem
        // Example: gems go from 100 to 150, so the timer resets and the animation starts at 100.
        // At 0.5 s the label shows 125. If the value changes again mid-animation, it restarts from
        // 150 rather than from the shown number.
        if (_gemCount__ != Global._gemCount)
        {
            _gemCount_timer = 0.0f;
            _gemCount_       = _gemCount__;
            _gemCount__    = Global._gemCount;
        }

        _gemCount_timer += Global._deltaTime;

        if (_gemCount_timer >= 1.0f)
        {
            _lblCurrGem.text = Global._gemCount.ToString();
        }
        else
        {
            _lblCurrGem.text = ((int)Mathf.Lerp((float)_gemCount_, (float)Global._gemCount, _gemCount_timer)).ToString();
        }
        #endregion

        #region Cherry

        if (_allCherryCount__ != Global._allCherryCount)
        {
            _allCherryCount_timer = 0.0f;
            _allCherryCount_       = _allCherryCount__;
            _allCherryCount__    = Global._allCherryCount;
        }

        _allCherryCount_timer += Global._deltaTime;

        if (_allCherryCount_timer >= 1.0f)
        {
            _lblCurrCherry.text = Global._allCherryCount.ToString();
        }
        else
        {
            _lblCurrCherry.text = ((int)Mathf.Lerp((float)_allCherryCount_, (float)Global._allCherryCount, _allCherryCount_timer)).ToString();
        }
        #endregion

        #region Level
        if (_level_ != Global._level)
        {
            _level_ = Global._level;

            // From level 100 up, a red star is used and the shown number restarts, so 100 shows 1
            // and 105 shows 6.
            if (Global._level >= 100)
            {
                _star.spriteName       = "redStarAni1";
                _starAnimation.namePrefix = "redStarAni";
                _lblCurrLevel.text          = (Global._level - 99).ToString();
            }
            else
            {
                _star.spriteName          = "starAni1";
                _starAnimation.namePrefix = "starAni";
                _lblCurrLevel.text          = Global._level.ToString();
            }

            _star.MakePixelPerfect();
        }
        #endregion

        #region Exp
        if (_userExp__ != Global._userExp)
        {
            _userExp_timer = 0.0f;
            _userExp_   = _userExp__;
            _userExp__ = Global._userExp;

            if (Global._userExp == 0)
            {
                // Setting the timer to 1 skips the animation, so the bar drops to empty at once
                // instead of counting down.
                _userExp_timer = 1.0f;
            }
        }

        _userExp_timer += Global._deltaTime;

        // The timer keeps growing, but Mathf.Lerp clamps t to 0..1, so after one second this
        // equals Global._userExp. The cast truncates toward zero.
        float fCurrExp = (int)Mathf.Lerp((float)_userExp_, (float)Global._userExp, _userExp_timer);

        if (Global._level >= Global._maxLevel)
        {
            _currExp.sliderValue = 0.0f;
            _lblCurrExp.text = "MAX";
        }
        else
        {
            // Example: 45 divided by a GetExData of 200 gives 0.225, so the slider is set to 0.225
            // and the label reads "22%".
            float fCurrValue = (fCurrExp/Global.instanse.GetExData());
            _currExp.sliderValue = fCurrValue;
            _lblCurrExp.text     = ((int)(fCurrValue*100)).ToString() + "%";
        }
        #endregion

        #region 버튼 활성/비활성
        // Either spin popup disables the cherry shop and greys it to 0.7. An open
        // PopupMagicSeconds re-enables it.
        if (PopupCherrySpin._instance != null || PopupLuckySpin._instance != null)
        {
            _btnCherryShop.collider.enabled = false;
            SetButtonColor(_btnCherryShop.gameObject, new Color(0.7f, 0.7f, 0.7f));

            if (PopupMagicSeconds.instance != null) {
                _btnCherryShop.collider.enabled = true;
                SetButtonColor(_btnCherryShop.gameObject, new Color(1f,1f,1f));

                _btnJewelShop.collider.enabled = true;
                SetButtonColor(_btnCherryShop.gameObject, new Color(1f, 1f, 1f));
            }
        } 
        else if (PopupMagicSeconds.instance == null)
        {
            _btnCherryShop.collider.enabled = true;
            SetButtonColor(_btnCherryShop.gameObject, new Color(1f, 1f, 1f));
        
            _btnJewelShop.collider.enabled = true;
            SetButtonColor(_btnJewelShop.gameObject, new Color(1f, 1f, 1f));
        }
        #endregion
    }
}
