using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("Page")]
[System.Serializable]
public class XML_Page
{
	[XmlAttribute("level")] public int _level;
	[XmlAttribute("price")] public int _price;
	[XmlAttribute("name")] public string _name;
	[XmlAttribute("nameL")] public string _nameL;
	[XmlAttribute("nameTa")] public string _nameTa;
	[XmlAttribute("nameTh")] public string _nameTh;
	[XmlAttribute("nameIn")] public string _nameIn;
	[XmlAttribute("story")] public string _story;
	[XmlAttribute("storyL")] public string _storyL;
	[XmlAttribute("storyTa")] public string _storyTa;
	[XmlAttribute("storyTh")] public string _storyTh;
	[XmlAttribute("storyIn")] public string _storyIn;
	[XmlAttribute("rewardt0")] public int _rewardt0;
	[XmlAttribute("rewardc0")] public int _rewardc0;
	[XmlAttribute("rewardt1")] public int _rewardt1;
	[XmlAttribute("rewardc1")] public int _rewardc1;
	[XmlAttribute("rewardt2")] public int _rewardt2;
	[XmlAttribute("rewardc2")] public int _rewardc2;
	[XmlAttribute("shodowX")] public float _shodowX;
	[XmlAttribute("shodowY")] public float _shodowY;
	[XmlAttribute("shodowZ")] public float _shodowZ;
	[XmlElement("Piece")] public XML_Piece[] _piece;
}
