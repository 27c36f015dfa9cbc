using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("GemToCherry")]
[System.Serializable]
public class XML_GemToCherry
{
	[XmlAttribute("gemCount")] public int _gemCount;
	[XmlAttribute("cherryCount")] public int _cherryCount;
	[XmlAttribute("bonus")] public float _bonus;
}
