using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("BlockCostPower")]
[System.Serializable]
public class XML_BlockCostPower_
{
	[XmlAttribute("cost")] public int _cost;
	[XmlAttribute("power")] public float _power;
}
