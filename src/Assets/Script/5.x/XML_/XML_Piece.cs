using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("Piece")]
[System.Serializable]
public class XML_Piece
{
	[XmlAttribute("type")] public int _type;
	[XmlAttribute("count")] public int _count;
	[XmlAttribute("rewardCount")] public int _rewardCount;
	[XmlAttribute("posX")] public float _posX;
	[XmlAttribute("posY")] public float _posY;
	[XmlAttribute("posZ")] public float _posZ;
}
