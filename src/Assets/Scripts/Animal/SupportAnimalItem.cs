/*
 * Plays the reveal of a chosen support animal. Start sizes the animal texture, starts its
 * animation and the magic colour tween, and spawns a copy that shrinks from 1.6x and fades out
 * over it. Update spins the highlight every frame. idx must be set before Start.
 */
using UnityEngine;
using System.Collections;

public class SupportAnimalItem : MonoBehaviour
{
    [System.NonSerialized]
    public int idx;
    public UITexture _animal;
    public UITexture _magic;
    public UITexture _highLight;

    IEnumerator Start()
    {

        _animal.pivot = UIWidget.Pivot.Bottom;
        _animal.mainTexture = Global.instanse.GetAnimalTexture(Global.instanse._animalLevelData[idx]._type, -1);
        _animal.MakePixelPerfect();
        _animal.pivot = UIWidget.Pivot.Center;
        _animal.animation.Play();

        TweenColor color = _magic.GetComponent<TweenColor>();
        color.Reset();
        color.Play(true);

        _highLight.transform.localScale = Vector3.one * 256;
        _highLight.color = new Color(1f, 1f, 1f, 0.7f);
                
        // The copy is cloned after the texture, size and pivot are set, so it matches the finished
        // animal.
        GameObject effect = Instantiate(_animal.gameObject) as GameObject;
        effect.transform.parent = _animal.transform.parent;
        effect.transform.localScale = _animal.transform.localScale;
        effect.transform.rotation = _animal.transform.rotation;
        effect.transform.localPosition = _animal.transform.localPosition + Vector3.back * 5;
        TweenScale sc = effect.AddComponent<TweenScale>();
        sc.from = effect.transform.localScale * 1.6f;
        sc.to = effect.transform.localScale;
        sc.duration = 0.6f;
        sc.Play(true);

        TweenColor co = effect.AddComponent<TweenColor>();
        co.from = new Color(1, 1, 1, 0.6f);
        co.to = new Color(1, 1, 1, 0f);
        co.duration = 0.8f;
        co.Play(true);

        TweenPosition ani = _animal.GetComponent<TweenPosition>();
        ani.enabled = true;
        TweenRotation ani2 = _animal.GetComponent<TweenRotation>();
        ani2.enabled = true;

        yield return null;
    }

    void Update()
    {
        // Rotates 100 degrees per second about z, scaled by frame time so the speed does not
        // depend on frame rate.
        _highLight.transform.Rotate(Vector3.forward * Time.deltaTime * 100);
    }
}
