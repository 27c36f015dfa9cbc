using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("FMonster")]
public class XML_FMonster
{
	[XmlAttribute("ve")] public float _ve;
	[XmlAttribute("key1")] public int _key1;
	[XmlAttribute("key2")] public int _key2;
	[XmlAttribute("key3")] public int _key3;
	[XmlAttribute("key4")] public int _key4;
	[XmlAttribute("key5")] public int _key5;
	[XmlAttribute("thun1")] public int _thun1;
	[XmlAttribute("thun2")] public int _thun2;
	[XmlAttribute("thun3")] public int _thun3;
	[XmlAttribute("thun4")] public int _thun4;
	[XmlAttribute("thun5")] public int _thun5;
	[XmlAttribute("thun6")] public int _thun6;
	[XmlAttribute("thun7")] public int _thun7;
	[XmlAttribute("thun8")] public int _thun8;
	[XmlAttribute("thun9")] public int _thun9;
	[XmlAttribute("thun10")] public int _thun10;
	[XmlAttribute("thunPower")] public int _thunPower;
	[XmlElement("BlockCostPower")] public XML_BlockCostPower_[] _block;
	[XmlElement("monster")] public XML_FMonster_[] monster;
}
