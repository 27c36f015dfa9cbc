/*
 * Pauses the game while this popup is open and shows the pause options. Start sets up the retry
 * button first. In a credit game it calls BtnPlayCr, in a tutorial BtnPlayTu, otherwise BtnReady.
 * On a bonus stage the retry button is switched off instead. OnDestroy clears the static instance
 * and sets the time scale back to 1. The exitWindow flag lets OnContinue, BtnPlay and BtnReady act
 * only once.
 */
using UnityEngine;

public class PopupPause : PopupBase {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no pause popup exists.
    /// </summary>
    public static PopupPause  _instance = null;
    public  UIButtonPoko btnRetry;
    public UISprite[]   _btnBackground;
    public UILabel      _title;

    
    void Awake()
    {
        _instance = this;
        // For Japanese, the font, title and all three button sprites are swapped. MakePixelPerfect
        // then resizes each sprite to match its new image.
        if (Global.systemLanguage ==  SystemLanguage.Japanese )
        {
            _title.font = Global.instanse._titleFont_j;
            _title.text = "ポーズ";
            _btnBackground[0].spriteName = "c_j";
            _btnBackground[1].spriteName = "r_j";
            _btnBackground[2].spriteName = "m_j";
            _btnBackground[0].MakePixelPerfect();
            _btnBackground[1].MakePixelPerfect();
            _btnBackground[2].MakePixelPerfect();
        }
    }


	// Use this for initialization
	void Start () 
    {
        transform.localPosition = new Vector3(0.0f, 0.0f, 1000.0f);
        PopupBaseStart(true);
        
        GameManager.instanse.GamePause();
        if (Global.craditGame) {
            btnRetry.functionName       = "BtnPlayCr";
        }
        else if (LevelManager._tutorial)
        {
            btnRetry.functionName = "BtnPlayTu";
        }
        else
        {
            btnRetry.functionName = "BtnReady";
        }

        // This check runs after the branch above, so on a bonus stage it overrides that choice. It
        // clears the callback, disables clicks and greys the two sprites under the button's first
        // child.
        if(Global.instanse._bonusStage == true)
        {
            btnRetry.bLoopAnimation         = false;
            btnRetry.functionName           = "";
            btnRetry.collider.enabled       = false;
            btnRetry.transform.GetChild(0).transform.GetChild(0).GetComponent<UISprite>().color = new Color(0.8f, 0.8f, 0.8f);
            btnRetry.transform.GetChild(0).transform.GetChild(1).GetComponent<UISprite>().color = new Color(0.8f, 0.8f, 0.8f);
        }
	}

    void OnDestroy() 
    {
        _instance = null;
        if( !LevelManager._tutorial )
            TopUIManager.instance.HideAll();
        
        // The time scale is restored on any close, including when the scene is unloaded.
        Time.timeScale = 1.0f;
    }

	// Update is called once per frame
	void Update () 
    {
	}

    private bool    exitWindow = false;
    void OnContinue() 
    {
        if (exitWindow)
            return;
        exitWindow = true;
        
        
        GameManager.instanse.GamePlay();
        PopupBaseDestroy(false);
    }

    void BtnPlayCr() 
    {
        Global.LoadingScene("Game");
        TopUIManager.instance.HideAll();
    }

    void BtnPlayTu() 
    {
        Global.LoadingScene("Game");
        TopUIManager.instance.HideAll();
    }

    void BtnPlay() 
    {
        if (exitWindow)
            return;
        exitWindow = true;

        
        // With no clovers, the empty-clover popup opens. exitWindow is still left set.
        if(Global._cloverCount > 0)
        {
            GameObject goFlyItem = NGUITools.AddChild(transform.parent.gameObject, TopUIManager.instance._objFlyItem.gameObject);
            FlyItem fly = goFlyItem.GetComponent<FlyItem>();
            fly._type = FlyItem.FlyItemType.eClover;
            fly._startPos = btnRetry.transform;
            fly._targetPos = btnRetry.transform;
        }
        else
        {
            TopUIManager.instance.OpenCloverEmpty();
        }
    }

    void BtnReady() 
    {
        // This is reset before the guard, so repeated clicks still clear it.
        Global._gameEventBlueberry = false;
        
        if (exitWindow)
            return;
        exitWindow = true;
        
        TopUIManager.instance.OpenItemShopWindow();
        PopupItemShopN._instance.topMenuHide = true;
    }

    public void RunExit()
    {
        Global._gameEventBlueberry = false;
        if (Global.IsBossStage())
        {
            Global._isCurrBoss = false;
        }
        
        Time.timeScale = 1.0f;
        Global.LoadingScene("Menu");
        PopupBaseDestroy(true);
    }


    void OnExit() 
    {
        if (Global.instanse._bonusStage)
        {
            // On a bonus stage, the message box calls RunExit on this object when the user
            // confirms.
            PopupMessage messageBox1 = TopUIManager.instance.OpenPopupMessage("INFO",
                Global.instanse.GetString(EString.eMissionCompleteExit), BoxType.eAllText_OK, string.Empty, true, false);
            messageBox1.receiveObj = gameObject;
            messageBox1.functionYes = "RunExit";
        }
        else
        {
            RunExit();
        }
    }
}
