/*
 * Serializable records for shop and event data: gem-to-cherry conversions, gem prices,
 * collection-event rewards and event friend entries. The ...New classes keep gem and cherry counts
 * in private fields that are offset and XOR-masked, and expose plain values through properties.
 */
using System;
using UnityEngine;

[Serializable]
public class GemToCherry {
    public int _gemCount;
    public int _cherryCount;
    public string _bonus;
}

[Serializable]
public class GemToCherryNew {
    public bool _event = false;
    public float _bonus = 0;
    public float _bonusOld = 0;
    
    private int mGemCount = 246;
    
    /// <summary>
    /// The setter stores 246 + (value ^ constant). The getter subtracts 246 before the XOR, because
    /// - binds tighter than ^, which undoes the setter, so setting 100 reads back 100.
    /// </summary>
    public int _gemCount
    {
        get{return mGemCount - 246 ^ 0x418542;}
        set{mGemCount = 246 + (value ^ 0x418542);}
    }
    
    private int mCherryCount = 546;
    
    public int _cherryCount
    {
        get{return mCherryCount - 546 ^ 0x219642;}
        set{mCherryCount = 546 + (value ^ 0x219642);}
    }
}

[Serializable]
public class GemPriceNew {
    private int mGemCount = 106;
    
    /// <summary>
    /// Uses the same offset-then-mask round trip as GemToCherryNew, with 106 as the offset.
    /// </summary>
    public int _gemCount
    {
        get{return mGemCount - 106 ^ 0x210642;}
        set{mGemCount = 106 + (value ^ 0x210642);}
    }
    
    public float _bonus;
    public float _bonus_event;
    public float _priceJ;
    public float _priceE;
    public int _productID;
    public bool _event = false;
    public int _itemCount;
}

[Serializable]
public class CollectionEventProperty{
	public int ceventendpoint;
	public int ceventrewardtype;
	public int ceventrewarevalues;
}

[Serializable]
public class EventFriends{
	public int idx;
	public float  _scale;
	public float  _bestScoreScale;
	public int _rewardType;
	public int _rewardCount;
	public string _name;
	public int _efScore;
	public string _photoFileName;
	public Texture _photoTexture;
	public string _comment;
}
