using UnityEngine;

using System;

#if UNITY_WP8 || UNITY_WP8_1
using System.Xml;
#endif
using System.Xml.Serialization;

[Serializable]
[XmlRootAttribute("M")]
public class StringArrayData_{
	[XmlAttribute("T")]
	public string t;
}

[Serializable]
[XmlRootAttribute("string")]
public class StringArrayData{
	
	[XmlAttribute("ve")]
	public float _ve  = 0.01f;
	[XmlElement("M")]
	public StringArrayData_[] text;
}
