/*
 * Holds Inspector references for the attendance scene: tree and item objects, day and price
 * labels, a start sign and six TweenPosition layers. Its Start and Update do nothing.
 */
using UnityEngine;

public class AttendAnimation : MonoBehaviour
{
    public GameObject[] _shortTree;

    public GameObject[] _item;
    public UILabel[] _day;
    public UILabel[] _price;

    public GameObject _startSign;

    public TweenPosition _forest;
    public TweenPosition _cloud;
    public TweenPosition _grass;
    public TweenPosition _mountain;
    public TweenPosition _deco;
    public TweenPosition _tree;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
