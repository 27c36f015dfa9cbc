using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("enemy")]
[System.Serializable]
public class XML_Enemy_
{
	[XmlAttribute("score")] public int _score;
	[XmlAttribute("startEnergy")] public int _startEnergy;
	[XmlAttribute("cherry")] public int _cherry;
	[XmlAttribute("attackByDamageRatio")] public float _attackByDamageRatio;
	[XmlAttribute("attackStone")] public int _attackStone;
	[XmlAttribute("attackIce")] public int _attackIce;
}
