using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("GemPrice")]
[System.Serializable]
public class XML_GemPrice
{
	[XmlAttribute("gemCount")] public int _gemCount;
	[XmlAttribute("bonus2")] public float _bonus2;
	[XmlAttribute("priceJ")] public float _priceJ;
	[XmlAttribute("priceE")] public float _priceE;
	[XmlAttribute("productID")] public int _productID;
	[XmlAttribute("itemCount")] public int _itemCount;
}
