/*
 * Result panel that turns into view about the Y axis, fades its widgets with the turn, and
 * computes and shows the game's score, level bonus, best score, experience and cherries.
 * ChangeState calls Show or Hide as the active view enters or leaves eResult. Hide's tween ends in
 * AnimationFinish, which deactivates the object. QuickShow and QuickHide use a zero-angle tween,
 * and QuickShow is where ResultLoad fills the labels and saves the best score, experience and
 * cherry totals to PlayerPrefs.
 */
using UnityEngine;

public class ViewResult : ViewBase
{
    /// <summary>
    /// Points at the last ViewResult to run Awake.
    /// </summary>
    public static ViewResult _instance = null;
    [System.NonSerialized]
    public bool _isVisible;
	
	public AudioClip _audioNormal;
	public AudioClip _audioBest;

    /// <summary>
    /// Tween that drives both the turn and, through Update, the fade.
    /// </summary>
    private TweenRotation _tr;

    public UILabel _lblResultScore;
    public UILabel _lblGameScore;
    public UILabel _lblBestScore;
    public UILabel _lblLevelBonus;
    public UILabel _lblNewCherry;
    public UILabel _lblExp;


    void Awake()
    {
        _instance = this;
        _isVisible = false;
        _tr = gameObject.GetComponent<TweenRotation>();

        gameObject.transform.localRotation = Quaternion.identity;
    }

    // The object is initialized.
    void Start()
    {
		MakeWidgetList(gameObject);
	
    }


    // Update is called once per frame.
    void Update()
    {
        // Fades only while the tween runs, with SetColor reaching 1 at the halfway point; for
        // example, factor 0.25 gives 0.5 when showing and 1.5 when hiding.
        if (_tr.mFactor != 1f && _tr.mFactor != 0f)
        {
            if (_isVisible)
                SetColor(_tr.mFactor * 2f);
            else
                SetColor((1f - _tr.mFactor) * 2f);
        }
    }

    public void Show()
    {
        _isVisible = true;
        gameObject.SetActiveRecursively(true);

        _tr.callWhenFinished = "";
        _tr.method = TweenRotation.Method.EaseOut;
        _tr.delay = _viewShowDelay;
        _tr.duration = _viewShowDuration;
        _tr.from.Set(0f, 90f, 0f);
        _tr.to.Set(0f, 0f, 0f);

        // On the first call (_firstState from ViewBase) there is no tween: the widgets go straight
        // to full colour and the best-score sound plays.
        if (!_firstState)
        {
            _tr.Reset();
            _tr.Play(true);
            SetColor(0f);
        }
        else
        {
			Global.AudioPlay(_audioBest);
            SetColor(1f);
        }
        _firstState = false;
    }

    public void Hide()
    {
        _isVisible = false;

        if (!_firstState)
        {
            _tr.callWhenFinished = "AnimationFinish";
            _tr.delay = 0f;
            _tr.method = TweenRotation.Method.EaseIn;
            _tr.from.Set(0f, 0f, 0f);
            // The exit turn direction depends on _isRankViewRotation, which AnimationFinish clears
            // afterwards.
            if (M_UIManager._instance._isRankViewRotation)
            {
                _tr.to.Set(0f, -270f, 0f);
            }
            else
            {
                _tr.to.Set(0f, 270f, 0f);
            }

            _tr.Reset();
            _tr.Play(true);
        }
        else
        {
            AnimationFinish();
        }
        _firstState = false;
    }
    //アニメーション終了時点で非表示
    public void AnimationFinish()
    {
        gameObject.SetActiveRecursively(false);
        // Clears the turn direction flag so the next Hide turns the default way.
        M_UIManager._instance._isRankViewRotation = false;
    }

    public void QuickShow()
    {
        _isVisible = true;
        gameObject.SetActiveRecursively(true);

        _tr.callWhenFinished = "";
        _tr.method = TweenRotation.Method.Linear;
        _tr.delay = _viewShowDelay;
        _tr.duration = _viewShowDuration;
        // From and to are both zero, so the view appears without turning.
        _tr.from.Set(0f, 0f, 0f);
        _tr.to.Set(0f, 0f, 0f);

        ResultLoad();
        Global.AudioPlay(_audioBest);
    }

    public void QuickHide()
    {
        _isVisible = false;

        if (!_firstState)
        {
            _tr.callWhenFinished = "AnimationFinish";
            _tr.delay = 0f;
            _tr.method = TweenRotation.Method.Linear;
            _tr.from.Set(0f, 0f, 0f);
            if (M_UIManager._instance._isRankViewRotation)
            {
                // Both branches target zero, so the view leaves without turning, but
                // AnimationFinish still runs when the tween ends.
                _tr.to.Set(0f, 0f, 0f);
            }
            else
            {
                _tr.to.Set(0f, 0f, 0f);
            }

            _tr.Reset();
            _tr.Play(true);
        }
        else
        {
            AnimationFinish();
        }
        _firstState = false;
    }

    public override void ChangeState(ViewType in_type)
    {
        if (_isVisible)
        {
            if (in_type != ViewType.eResult) Hide();
        }
        else
        {
            if (in_type == ViewType.eResult) Show();
        }
    }
	
	void ResultLoad()
	{
		// The level bonus factor grows by 0.06 per level above 1; for example, level 3 and a score
		// of 10,000 give 0.12 and a bonus of 1,200, for a result of 11,200.
		float i = (Global._level - 1) * 0.06f;
        int bonus = (int)((Global._score) * i);
        // The "#,#" format prints zero as an empty string, hence the explicit zero text here and
        // below.
        if (bonus != 0)
        {
            _lblLevelBonus.text = bonus.ToString("#,#") + " (" + i + "%)";
        }
        else
        {
            _lblLevelBonus.text = "0 (0%)";
        }
        _lblResultScore.text = ((Global._score) + (bonus)).ToString("#,#");

        _lblGameScore.text = (Global._score).ToString("#,#");

        // When both values are zero the best shows 0; otherwise a total above the stored best
        // becomes the shown best and is saved under bestScore.
        if (Global._bestScore != 0 || ((Global._score) + (bonus)) != 0)
        {
            if (Global._bestScore < ((Global._score) + (bonus)))
            {
                _lblBestScore.text = ((Global._score) + (bonus)).ToString("#,#");
                //今のハイスコアが小さくなるようであればハイスコアを上書き
                PlayerPrefs.SetInt("bestScore", ((Global._score) + (bonus)));
            }
            else
            {
                _lblBestScore.text = (Global._bestScore).ToString("#,#");
            }
        }
        else
        {
            _lblBestScore.text = "0";
        }

        // Experience is the game score divided by 1000 in integer division, so 12,345 gives 12;
        // the level bonus is not counted.
        int exp = (int)System.Math.Round((double)(Global._score / 1000));


        if (exp != 0)
        {
            _lblExp.text = exp.ToString("#,#");
        }
        else
        {
            _lblExp.text = "0";
        }

        if (Global._cherryCount != 0)
        {
            _lblNewCherry.text = (Global._cherryCount).ToString("#,#");
        }
        else
        {
            _lblNewCherry.text = "0";
        }
		
		//ユーザーの経験値を更新
        Global._userExp += exp;
        // Each call adds this game's experience to the total and saves it, and saves the cherry
        // count as the earlier total plus this game's cherries.
        PlayerPrefs.SetInt("userExp", Global._userExp);
		//ユーザーのチェリー数を更新
        PlayerPrefs.SetInt("cherryCount", Global._allCherryCount + Global._cherryCount);
	}
}
