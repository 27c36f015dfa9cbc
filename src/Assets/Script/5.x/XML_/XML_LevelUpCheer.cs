/*
 * Holds the LevelUpCheer settings that XML_Level reads from its LevelUpCheer child, one field per
 * attribute; with no initializers here, omitted ints stay 0 and omitted strings stay null, not
 * empty.
 */
using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("LevelUpCheer")]
[System.Serializable]
public class XML_LevelUpCheer
{
	[XmlAttribute("levelupCheerOp")] public int _levelupCheerOp;
	[XmlAttribute("lvMin")] public int _lvMin;
	[XmlAttribute("lvMax")] public int _lvMax;
	[XmlAttribute("lvTarget")] public int _lvTarget;
	[XmlAttribute("rewType")] public int _rewType;
	[XmlAttribute("rewValue")] public int _rewValue;
	[XmlAttribute("textE")] public string _textE;
	[XmlAttribute("textJ")] public string _textJ;
	[XmlAttribute("textTa")] public string _textTa;
	[XmlAttribute("textTh")] public string _textTh;
	[XmlAttribute("textIn")] public string _textIn;
}
