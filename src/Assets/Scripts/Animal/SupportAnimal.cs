/*
 * Sets up one support-animal badge. Start picks the class frame texture from the animal's _class
 * and the symbol icon from its _type and _upgrade. It then places the badge in one of three fixed
 * slots chosen by order and tweens it in from a diagonal offset. idx and order are not serialized,
 * so the code creating the badge must set them before Start runs.
 */
using UnityEngine;
using System.Collections;

public class SupportAnimal : MonoBehaviour
{
    [System.NonSerialized]
    public int idx;
    [System.NonSerialized]
    public int order;
    public UITexture _classTexture;
    public UITexture _simbolTexture;

    IEnumerator Start()
    {
        // For a _class outside 1 to 4 no branch runs and the frame keeps its current texture, but
        // MakePixelPerfect still resizes it.
        if (Global.instanse._animalLevelData[idx]._class == 1)
        {
            _classTexture.mainTexture = Resources.Load("Texture/Block/blockL1") as Texture;
        }
        else if (Global.instanse._animalLevelData[idx]._class == 2)
        {
            _classTexture.mainTexture = Resources.Load("Texture/Block/blockL2") as Texture;
        }
        else if (Global.instanse._animalLevelData[idx]._class == 3)
        {
            _classTexture.mainTexture = Resources.Load("Texture/Block/blockL3") as Texture;
        }
        else if (Global.instanse._animalLevelData[idx]._class == 4)
        {
            _classTexture.mainTexture = Resources.Load("Texture/Block/blockL4") as Texture;
        }

        _classTexture.MakePixelPerfect();

        _simbolTexture.mainTexture = Global.instanse.GetAnimalIconTexture(Global.instanse._animalLevelData[idx]._type, Global.instanse._animalLevelData[idx]._upgrade,false);
        _simbolTexture.MakePixelPerfect();

        //tween
        if (order == 0)
        {
            transform.localPosition = new Vector3(-162.5f, 103f, -6f);
            Vector3 temp = transform.position;
            // temp is read after localPosition is set, so it is the slot's world position.
            // MoveFrom starts the badge 2 units right of and above the slot.
            iTween.MoveFrom(gameObject, new Vector3(temp.x + 2, temp.y + 2, temp.z), 1f);
            iTween.MoveTo(gameObject, temp, 0.5f);
        }
        else if (order == 1)
        {
            transform.localPosition = new Vector3(8.4f, 176.5f, -6f);
            Vector3 temp = transform.position;
            iTween.MoveFrom(gameObject, new Vector3(temp.x - 2, temp.y + 2, temp.z), 1f);
            iTween.MoveTo(gameObject, temp, 0.5f);
        }
        else
        {
            // Any order other than 0 or 1 lands in this third slot, entering from 2 units left of
            // and below it.
            transform.localPosition = new Vector3(177f, 108.5f, -6f);
            Vector3 temp = transform.position;
            iTween.MoveFrom(gameObject, new Vector3(temp.x - 2, temp.y - 2, temp.z), 1f);
            iTween.MoveTo(gameObject, temp, 0.5f);
        }

        yield return null;
    }

    void Update()
    {
    }
}
