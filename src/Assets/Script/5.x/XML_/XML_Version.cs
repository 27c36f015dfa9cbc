using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("Version")]
public class XML_Version
{
	[XmlAttribute("verGame")] public float verGame;
	[XmlAttribute("verlevel")] public float verlevel;
	[XmlAttribute("verAnimalA")] public float verAnimalA;
	[XmlAttribute("verBook")] public float verBook;
	[XmlAttribute("verEnemy")] public float verEnemy;
	[XmlAttribute("verMonster")] public float verMonster;
	[XmlAttribute("verSe")] public float verSe;
	[XmlAttribute("verSj")] public float verSj;
	[XmlAttribute("verSta")] public float verSta;
	[XmlAttribute("verSth")] public float verSth;
	[XmlAttribute("verSin")] public float verSin;
	[XmlAttribute("viewLoad")] public string viewLoad;
	[XmlElement("notice")] public List<XML_Notice> notice;
}
