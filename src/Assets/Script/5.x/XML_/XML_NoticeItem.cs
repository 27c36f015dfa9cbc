using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("item")]
[System.Serializable]
public class XML_NoticeItem
{
	[XmlAttribute("type")] public int type;
	[XmlAttribute("count")] public int count;
	[XmlAttribute("time")] public int time;
}
