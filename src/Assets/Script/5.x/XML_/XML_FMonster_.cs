using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("monster")]
[System.Serializable]
public class XML_FMonster_
{
	[XmlAttribute("index")] public int _index;
	[XmlAttribute("name")] public string _name;
	[XmlAttribute("nameJ")] public string _nameJ;
	[XmlAttribute("energy")] public int _energy;
	[XmlAttribute("key")] public int _key;
	[XmlAttribute("power")] public int _power;
	[XmlAttribute("property")] public int _property;
	[XmlAttribute("propertyPower")] public float _propertyPower;
	[XmlAttribute("property2")] public int _property2;
	[XmlAttribute("propertyPower2")] public float _propertyPower2;
	[XmlAttribute("local")] public int _local;
	[XmlAttribute("attackByDamageRatio")] public float _attackByDamageRatio;
	[XmlAttribute("attackStone")] public int _attackStone;
	[XmlAttribute("attackIce")] public int _attackIce;
}
