using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("Notice")]
public class XML_Notice
{
	[XmlAttribute("id")] public string id;
	[XmlAttribute("co_en")] public int co_en;
	[XmlAttribute("co_ja")] public int co_ja;
	[XmlAttribute("co_ta")] public int co_ta;
	[XmlAttribute("co_th")] public int co_th;
	[XmlAttribute("co_in")] public int co_in;
	[XmlAttribute("startTime")] public int startTime;
	[XmlAttribute("endTime")] public int endTime;
	[XmlAttribute("image")] public string image;
	[XmlAttribute("titleImage")] public string titleImage;
	[XmlAttribute("titleImageJ")] public string titleImageJ;
	[XmlAttribute("titleImageTa")] public string titleImageTa;
	[XmlAttribute("titleImageTh")] public string titleImageTh;
	[XmlAttribute("titleImageIn")] public string titleImageIn;
	[XmlAttribute("title")] public string title;
	[XmlAttribute("titleJ")] public string titleJ;
	[XmlAttribute("titleTa")] public string titleTa;
	[XmlAttribute("titleTh")] public string titleTh;
	[XmlAttribute("titleIn")] public string titleIn;
	[XmlAttribute("text")] public string text;
	[XmlAttribute("textJ")] public string textJ;
	[XmlAttribute("textTa")] public string textTa;
	[XmlAttribute("textTh")] public string textTh;
	[XmlAttribute("textIn")] public string textIn;
	[XmlAttribute("wType")] public int wType;
	[XmlAttribute("categoryIdAos")] public string categoryIdAos;
	[XmlAttribute("categoryIdIos")] public string categoryIdIos;
	[XmlAttribute("url")] public string url;
	[XmlAttribute("urlJ")] public string urlJ;
	[XmlAttribute("urlTa")] public string urlTa;
	[XmlAttribute("urlTh")] public string urlTh;
	[XmlAttribute("urlIn")] public string urlIn;
	[XmlAttribute("url_x")] public float url_x;
	[XmlAttribute("url_y")] public float url_y;
	[XmlAttribute("url_width")] public float url_width;
	[XmlAttribute("url_height")] public float url_height;
	[XmlElement("item")] public List<XML_NoticeItem> item;
}
