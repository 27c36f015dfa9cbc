/*
 * Serializable data records for animals, their upgrade levels, block attacks and slot indices. Of
 * AnimalInfo's fields, only _type and _mesh lack [NonSerialized]; the rest are runtime state that
 * starts at its default. Power and cost are kept in private fields masked with a fixed XOR
 * constant and are read and written only through properties that undo the mask.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimalLevel {
    public BlockType _type;
    public int _upgrade;
    public BlockType _block;
}


[Serializable]
public class AnimalInfo {
    [NonSerialized]
    public bool _tempMonster = false;

    [NonSerialized]
    public bool _open = false;
    [NonSerialized]
    public bool _new = false;
    [NonSerialized]
    public int _upgrade = 0;

    public BlockType _type;
    
    [NonSerialized]
    private int mPower;
    
    /// <summary>
    /// The getter and setter XOR with the same constant, so whatever is set reads back unchanged,
    /// e.g. set 40 and get 40.
    /// </summary>
    public int _power
    {
        get{return mPower ^ 0x34849;}
        set{mPower = value ^ 0x34849;}
    }
    
    [NonSerialized]
    public AnimalProperty _property;
    
    [NonSerialized]
    public int _propertyPower = 0;
    [NonSerialized]
    public AnimalProperty _property2;
    
    [NonSerialized]
    public int _propertyPower2 = 0;
    
    [NonSerialized]
    public int _order = 0;
    
    [NonSerialized]
    public int _orderHelpIndex = 0;
    
    [NonSerialized]
    public int _offsetX = 0;
    
    [NonSerialized]
    public int _cost = 0;
    
    /// <summary>
    /// Defaults to -1, the same starting value as AnimalSlotData._index.
    /// </summary>
    [NonSerialized]
    public int _slot = -1;
    [NonSerialized]
    public int _class = 1;
    
    [NonSerialized]
    public int temp = 0;
    
    [NonSerialized]
    public int _local = 0;

    public Mesh _mesh;

    [NonSerialized]
    public float _motionInterval = 0.06f;

    [NonSerialized]
    public bool _hasMotion = false;

    [NonSerialized]
    public int _motionCount = 0;

    [NonSerialized]
    public bool _pingpong = false;

    [NonSerialized]
    public int _iconMotionCount = 0;

    [NonSerialized]
    public bool _iconPingpong = false;

    [NonSerialized]
    public float _iconMotionInterval = 0.08f;
}

[Serializable]
public class BlockAttackInfo {
    [NonSerialized]
    private int mPower;

    /// <summary>
    /// Stored in hundredths: setting 1.257 keeps (int)125.7 = 125 before masking, and get divides
    /// by 100 to return 1.25, so digits past two decimals are truncated.
    /// </summary>
    public float _power
    {
        get{return (mPower ^ 0x82019) / 100f;}
        set{mPower = (int)(value * 100) ^ 0x82019;}
    }

    [NonSerialized]
    private int mCost;

    /// <summary>
    /// Uses the same XOR round trip as _power, with its own constant and no scaling.
    /// </summary>
    public int _cost
    {
        get{return mCost ^ 0x53245;}
        set{mCost = value ^ 0x53245;}
    }
}

[Serializable]
public class AnimalSlotData {
    [NonSerialized]
    public int _index = -1;
}
