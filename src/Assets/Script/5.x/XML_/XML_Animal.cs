using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("Animal")]
public class XML_Animal
{
	[XmlAttribute("ve")] public float _ve;
	[XmlElement("animal")] public XML_Animal_[] animal;
}
