/*
 * Fills one day slot of the attendance popup from Global._attendDayData at index _idx, which code
 * must set before Start because it is not serialized. Start writes the ordinal day label and the
 * reward count, picks the reward icon, then applies the stamp. Checked days are greyed and stamped
 * at once, except today's entry when Global._attendCheckState is set. That entry is stamped by a
 * timed animation, which then enables the popup's close button through PopupAttendance._instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttendItem : MonoBehaviour
{
    public UILabel _day;
    public UILabel _price;
    public UISprite _item;
    public GameObject _stamp;

    [System.NonSerialized]
    public int _idx;

    void Start()
    {
        // The ordinal suffix comes from the one-based day: _idx 0 gives "1ST", 1 gives "2ND", 2
        // gives "3RD", and 3 or more take "TH", so 6 gives "7TH".
        if (_idx == 0)
        {
            _day.text = (_idx + 1) + "ST";
        }
        else if (_idx == 1)
        {
            _day.text = (_idx + 1) + "ND";
        }
        else if (_idx == 2)
        {
            _day.text = (_idx + 1) + "RD";
        }
        else
        {
            _day.text = (_idx + 1) + "TH";
        }

        _price.text = Global._attendDayData[_idx].rwdcnt.ToString();

        ItemSetting();

        AttendanceStamp();
    }

    IEnumerator _StampAnimation()
    {
        // After a one-second pause the slot is greyed, the stamp is shown white, and its scale and
        // rotation tweens are enabled to play the stamp effect.
        yield return new WaitForSeconds(1f);

        SetButtonColor(this.gameObject, new Color(0.5f, 0.5f, 0.5f));
        SetButtonColor(_stamp, new Color(1f, 1f, 1f));
        _stamp.SetActive(true);
        _stamp.GetComponent<TweenScale>().enabled = true;
        _stamp.GetComponent<TweenRotation>().enabled = true;

        yield return new WaitForSeconds(0.5f);

        // Half a second after the stamp appears, the popup gets its close state set and its close
        // button enabled, so on this path closing waits for the animation.
        PopupAttendance._instance._closeWindowState = true;
        PopupAttendance._instance._btnClose.enabled = true;

        yield return null;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Tints the given object and, recursively, every descendant that has a UIWidget. Objects
    /// without one are not tinted, but their children are still visited.
    /// </summary>
    void SetButtonColor(GameObject in_button, Color in_color)
    {
        UIWidget _btnSprite = in_button.GetComponent<UIWidget>();
        if (_btnSprite != null)
        {
            _btnSprite.color = in_color;
        }

        for (int i = 0; i < in_button.transform.childCount; i++)
        {
            SetButtonColor(in_button.transform.GetChild(i).gameObject, in_color);
        }
    }

    void AttendanceStamp()
    {
        // There are three cases. A checked day other than today is stamped at once. Today's
        // checked day is stamped at once unless Global._attendCheckState asks for the animation.
        // An unchecked day is left untouched.
        if (Global._attendDayData[_idx].check == 1 && Global._todayAttendIdx != _idx)
        {
            // 도장 바로 찍어주기.
            SetButtonColor(this.gameObject, new Color(0.5f, 0.5f, 0.5f));
            // Greying the whole slot first and whitening the stamp second keeps the stamp white if
            // it sits under this slot.
            SetButtonColor(_stamp, new Color(1f, 1f, 1f));
            _stamp.gameObject.SetActive(true);
        }
        else if(Global._attendDayData[_idx].check == 1 && Global._todayAttendIdx == _idx)
        {
            if(Global._attendCheckState == false)
            {
                // 도장 바로 찍어주기.
                SetButtonColor(this.gameObject, new Color(0.5f, 0.5f, 0.5f));
                SetButtonColor(_stamp, new Color(1f, 1f, 1f));
                _stamp.gameObject.SetActive(true);
            }
            else
            {
                // 도장 애니메이션 후 찍어주기.
                StartCoroutine(_StampAnimation());
            }
        }
    }

    IEnumerator TodayAttendanceStamp()
    {
        SetButtonColor(this.gameObject, new Color(0.5f, 0.5f, 0.5f));
        SetButtonColor(_stamp, new Color(1f, 1f, 1f));
        SetButtonColor(_item.gameObject, new Color(1f, 1f, 1f));

        yield return new WaitForSeconds(0.5f);

        _stamp.gameObject.SetActive(true);
        _stamp.transform.localScale = _stamp.GetComponent<TweenScale>().from;

        yield return new WaitForSeconds(0.1f);

        _stamp.GetComponent<TweenScale>().enabled = true;

        yield return new WaitForSeconds(0.3f);

        yield return null;
    }

    void ItemSetting()
    {
        // Maps the reward code rwd to an icon sprite. For codes 100, 300, 600 and 601, extra
        // scaling of 1.2, 1.8 and 1.4 is applied after MakePixelPerfect sizes the sprite. Codes
        // not listed leave the sprite as it was set in the scene.
        if (Global._attendDayData[_idx].rwd == 100)
        {
            _item.GetComponent<UISprite>().spriteName = "gemIcon";
            _item.GetComponent<UISprite>().MakePixelPerfect();
            _item.GetComponent<UISprite>().transform.localScale *= 1.2f;
        }
        else if (Global._attendDayData[_idx].rwd == 200)
        {
            _item.GetComponent<UISprite>().spriteName = "cherryAni1";
            _item.GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (Global._attendDayData[_idx].rwd == 300)
        {
            _item.GetComponent<UISprite>().spriteName = "fp";
            _item.GetComponent<UISprite>().MakePixelPerfect();
            _item.GetComponent<UISprite>().transform.localScale *= 1.8f;
        }
        else if (Global._attendDayData[_idx].rwd == 400)
        {
            _item.GetComponent<UISprite>().spriteName = "clover";
            _item.GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (Global._attendDayData[_idx].rwd == 501)
        {
            _item.GetComponent<UISprite>().spriteName = "feverFP";
            _item.GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (Global._attendDayData[_idx].rwd == 502)
        {
            _item.GetComponent<UISprite>().spriteName = "rainbowBlockIcon";
            _item.GetComponent<UISprite>().MakePixelPerfect();
        }
        else if(Global._attendDayData[_idx].rwd == 503)
        {
            _item.GetComponent<UISprite>().spriteName = "clock";
            _item.GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (Global._attendDayData[_idx].rwd == 504)
        {
            _item.GetComponent<UISprite>().spriteName = "removeColor";
            _item.GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (Global._attendDayData[_idx].rwd == 505)
        {
            _item.GetComponent<UISprite>().spriteName = "superBomb";
            _item.GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (Global._attendDayData[_idx].rwd == 506)
        {
            _item.GetComponent<UISprite>().spriteName = "paint";
            _item.GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (Global._attendDayData[_idx].rwd == 507)
        {
            _item.GetComponent<UISprite>().spriteName = "throwStar";
            _item.GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (Global._attendDayData[_idx].rwd == 508)
        {
            _item.GetComponent<UISprite>().spriteName = "itemBlueberry";
            _item.GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (Global._attendDayData[_idx].rwd == 600)
        {
            _item.GetComponent<UISprite>().spriteName = "messageSummonN";
            _item.GetComponent<UISprite>().MakePixelPerfect();
            _item.GetComponent<UISprite>().transform.localScale *= 1.4f;
        }
        else if (Global._attendDayData[_idx].rwd == 601)
        {
            _item.GetComponent<UISprite>().spriteName = "messageSummonP";
            _item.GetComponent<UISprite>().MakePixelPerfect();
            _item.GetComponent<UISprite>().transform.localScale *= 1.4f;
        }
    }
}
