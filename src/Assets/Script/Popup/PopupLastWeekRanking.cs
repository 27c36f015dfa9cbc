/*
 * Shows last week's ranking. Start copies DataManager._instance._gameLastScore into a queue and
 * keeps the close button greyed and disabled. After one second it queues getwreward.php and waits
 * until CommandDelegate_Reward sets _receiveReward before enabling close. Update builds row
 * objects lazily as the grid scrolls and reactivates hidden rows once they come near world y zero.
 * BtnClose sets the static _end flag after starting the popup's destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Empty reply type: CommandDelegate_Reward deserializes into it but reads no fields.
/// </summary>
public class Protocol_RankReward
{
}

public class PopupLastWeekRanking : PopupBase {

	public UILabel		_title;

    public UIGrid _grid;
    public Transform _gridTransform;
    public GameObject _item;

    public AudioClip _audioLastRanking;

    int _showItemCount;

    public UIButtonPoko _btnClose;

    List<GameScore> _scoreList = new List<GameScore>();
    /// <summary>
    /// Update reactivates any object in this set, and removes it from the set, once its world y
    /// lies between -1.9 and 1.9.
    /// </summary>
    public HashSet<GameObject> _itemHideSet = new HashSet<GameObject>();

    int reward;
    bool _receiveReward;

    public UISysFontLabel _infoText;

	public static PopupLastWeekRanking instance = null;

    public static bool _end;
    
    int gradePlay;
    GameObject particle;

	IEnumerator Start () {

		instance = this;

		PopupBaseStart(false);
		
		_btnClose.color = new Color(0.6f,0.6f,0.6f);
		_btnClose.collider.enabled = false;

        _infoText.Text = Global.instanse.GetString(EString.eLastRankInfo);

        if(Global.systemLanguage == SystemLanguage.Japanese) {
            _title.font = Global.instanse._titleFont_j;
            _title.text = "先週ランキング";
            _title.SpacingX = -5;
        }else {
            _title.text = "LAST RANKING";
        }

        for (int i = 0; i < DataManager._instance._gameLastScore.Count; i++)
        {
            _scoreList.Add(DataManager._instance._gameLastScore[i]);
        }

        yield return new WaitForSeconds(1f);        

        gradePlay = 0;

        reward = 0;
        string message = string.Empty;

        // The request carries gradePlay and the rank reset time as comma-led fields.
        message += "," + gradePlay;
        message += "," + Global.GetRankResetTimeInt();

        _receiveReward = false;

        CommandManager.instanse.AddCommend("getwreward.php", message, CommandDelegate_Reward, true);

        // Close stays disabled until the reward reply. If the command returns a result other than
        // 1, _receiveReward is never set and this loop keeps waiting.
        while(true)
        {
            if(_receiveReward) break;
            yield return null;
        }

        _btnClose.color = Color.white;
        _btnClose.collider.enabled = true;

        yield return null;

	}

    IEnumerator CommandDelegate_Reward(int in_result, string in_data)
    {
        if (in_result == 1)
        {
            Protocol_RankReward data = JsonReader.Deserialize<Protocol_RankReward>(in_data);

            //報酬がある場合は知らせる
            _receiveReward = true;

            // Only a positive gradePlay raises the message count, shows the gift popup and spawns
            // the particle at a fixed world position.
            if (gradePlay > 0)
            {
                Global._messagCount++;
                TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageLastRankGiftGet), BoxType.eImageText_OK, "Happy2", false, false);

                //最後にパーティクルを呼ぼう
                GameObject loadPrefab = Resources.Load("Prefab/Particle CherryOne") as GameObject;
                particle = null;
                particle = Instantiate(loadPrefab) as GameObject;
                particle.transform.position = new Vector3(0,2.5f,1.5f);


            }
        }

        yield return null;
    }

    void ActionLoad()
    {
		Global.AudioPlay(_audioLastRanking);
	}

    void MakeItem(GameScore in_score, int in_index, bool in_MyRank = false)
    {
        GameObject target = null;

        target = NGUITools.AddChild(_grid.gameObject, _item);

        LastRankItem rank = target.GetComponent<LastRankItem>();

        // Rows are laid out 130 units apart going down, the same row height that Update divides
        // by.
        rank.transform.localPosition = Vector3.down * 130f * in_index;

		// Grades 1 to 3 get a medal texture, and grades 2 and 3 also get a label sprite. All other
		// grades lose the medal label object.
		if(in_score._grade == 1){
			rank._rankMedal.mainTexture = Resources.Load("Texture/gold") as Texture2D;
			rank._rankMedal.MakePixelPerfect();
		}
		else if(in_score._grade == 2){
            rank._rankMedal.mainTexture = Resources.Load("Texture/silver") as Texture2D;
            rank._rankMedal.MakePixelPerfect();
            rank.textureMedal.spriteName = "2nd";
		}
		else if(in_score._grade == 3){
            rank._rankMedal.mainTexture = Resources.Load("Texture/bronze") as Texture2D;
            rank._rankMedal.MakePixelPerfect();
            rank.textureMedal.spriteName = "3rd";
		}
		else{
            Destroy(rank.textureMedal.gameObject);
		}
        rank.bestAnimal = in_score._bestAnimal;
        rank._userName = in_score._user._displayName;
        rank.textGrade.text = "" + in_score._grade;
        // The "#,#" format prints an empty string for a score of 0.
        rank.textScore.text = in_score._score.ToString("#,#");
        rank._url = in_score._user._photoURL;
        rank._userMessage = in_score._comment;
        rank._upgrade = in_score._bestAnimalLevel;
    }

    void Update()
    {
        if( _scoreList.Count > 0 )
        {
            // The rows wanted equal the grid's scroll distance in row heights, rounded up, plus
            // five. For example, y 300 gives ceil(2.31) + 5 = 8, so three more rows are built when
            // five already exist.
            int comp = Mathf.CeilToInt( _gridTransform.localPosition.y / 130f ) + 5;

            if( comp > _showItemCount )
            {
                // Each new row takes the head of the queue and is placed at its running index.
                // _showItemCount advances to comp even if the queue runs out.
                for( int i = 0; i < comp - _showItemCount; ++i )
                {
                    if( _scoreList.Count > 0 )
                    {
                        //ゲームスコア パレット位置 区画
                        MakeItem(_scoreList[0], _showItemCount + i);
                        _scoreList.RemoveAt(0);
                    }
                }

                _showItemCount = comp;
            }
        }

        // Matches are collected first because a HashSet cannot be modified while it is being
        // enumerated.
        List<GameObject> removeList = new List<GameObject>();
        foreach( GameObject obj in _itemHideSet )
        {
            if (obj.transform.position.y <= 1.9f && obj.transform.position.y >= -1.9f)
            {
                removeList.Add(obj);
            }
        }

        foreach( GameObject obj in removeList )
        {
            _itemHideSet.Remove(obj);
            obj.SetActiveRecursively(true);
        }
    }

    void BtnClose()
    {
        PopupBaseDestroy(false);
        _end = true;
    }

    void OnDestory()
    {
		TopUIManager.instance.HideAll();
    }
}
