using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("Book")]
public class XML_Book
{
	[XmlAttribute("ve")] public float _ve;
	[XmlElement("Page")] public XML_Page[] _pages;
}
