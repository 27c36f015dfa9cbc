using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("Enemy")]
public class XML_Enemy
{
	[XmlAttribute("ve")] public float _ve;
	[XmlElement("enemy")] public XML_Enemy_[] enemy;
}
