using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("EF")]
[System.Serializable]
public class XML_EF
{
	[XmlAttribute("scale")] public float _scale;
	[XmlAttribute("bestScoreScale")] public float _bestScoreScale;
	[XmlAttribute("efScore")] public int _efScore;
	[XmlAttribute("rewardType")] public int _rewardType;
	[XmlAttribute("rewardCount")] public int _rewardCount;
	[XmlAttribute("photo")] public string _photo;
	[XmlAttribute("photoJ")] public string _photoJ;
	[XmlAttribute("name")] public string _name;
	[XmlAttribute("nameJ")] public string _nameJ;
	[XmlAttribute("nameTa")] public string _nameTa;
	[XmlAttribute("nameTh")] public string _nameTh;
	[XmlAttribute("nameIn")] public string _nameIn;
	[XmlAttribute("comment")] public string _comment;
	[XmlAttribute("commentJ")] public string _commentJ;
	[XmlAttribute("commentTa")] public string _commentTa;
	[XmlAttribute("commentTh")] public string _commentTh;
	[XmlAttribute("commentIn")] public string _commentIn;
}
