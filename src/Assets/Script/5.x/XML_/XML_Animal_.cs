using UnityEngine;
using System.Xml.Serialization;

//XMLファイルのRoot定義
[XmlRootAttribute("animal")]
[System.Serializable]
public class XML_Animal_
{
	[XmlAttribute("class")] public int _class;
	[XmlAttribute("power")] public int _power;
	[XmlAttribute("property")] public int _property;
	[XmlAttribute("propertyPower")] public float _propertyPower;
	[XmlAttribute("property2")] public int _property2;
	[XmlAttribute("propertyPower2")] public float _propertyPower2;
	[XmlAttribute("order")] public int _order;
	[XmlAttribute("offsetX")] public int _offsetX;
	[XmlAttribute("open")] public int _open;
	[XmlAttribute("new")] public int _new;
	[XmlAttribute("cost")] public int _cost;
	[XmlAttribute("local")] public int _local;
	[XmlAttribute("hasMotion")] public int _hasMotion;
	[XmlAttribute("motionCount")] public int _motionCount;
	[XmlAttribute("pingpong")] public int _pingpong;
	[XmlAttribute("motionInterval")] public float _motionInterval;
	[XmlAttribute("iconMotionCount")] public int _iconMotionCount;
	[XmlAttribute("iconPingpong")] public int _iconPingpong;
	[XmlAttribute("iconMotionInterval")] public float _iconMotionInterval;
}
