/*
 * Orders AnimalInfo by _order descending: larger _order sorts first, and ties compare as 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimalInfoComparer : IComparer<AnimalInfo>
{
	public int Compare(AnimalInfo a, AnimalInfo b){
		if(a._order < b._order){
			return 1;
		}
		else if(a._order > b._order){
			return -1;
		}
		return 0;
	}
}
