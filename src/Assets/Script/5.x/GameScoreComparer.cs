/*
 * Orders GameScore by _score descending: the higher score sorts first, and ties compare as 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameScoreComparer : IComparer<GameScore>
{
	public int Compare(GameScore a, GameScore b){
		if(a._score < b._score){
			return 1;
		}
		else if(a._score > b._score){
			return -1;
		}
		return 0;
	}
}
