using UnityEngine;
using System.Collections;

/// <summary>
/// ランキングのスコア情報
/// ExtraData : "ベスト動物,ベスト動物レベル,ボス撃破数,クローバー受信(1/0),コメント"
/// </summary>
public class GameScore
{
	public UserProfile _user;
	public int _grade;
	public int _viewOrder;
	public double _score;
	public string _comment;
	public string _extraData;
	public BlockType _bestAnimal;
	public int _bestAnimalLevel;
	public int _enemyKillCount;
	public bool _reveiveClover = true;

	public void SetExdataInfo(string in_data)
	{
		_extraData = in_data;
		if(in_data == null || in_data.Length == 0)
			return;
		string[] data = in_data.Split(new char[] { ',' }, 5);
		_bestAnimal = (BlockType)int.Parse(data[0]);
		_bestAnimalLevel = int.Parse(data[1]);
		_enemyKillCount = int.Parse(data[2]);
		_reveiveClover = data[3] == "1";
		_comment = data[4];
	}

	public string GetExdataInfo()
	{
		return (int)_bestAnimal + "," + _bestAnimalLevel + "," + _enemyKillCount + "," + (_reveiveClover ? "1" : "0") + "," + _comment;
	}
}
