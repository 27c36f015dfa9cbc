/*
 * Animates an NGUI UITexture by swapping its mainTexture through frames that Init loads from
 * Resources as name_0 up to name_{n-1}. Start and OnEnable launch the CoUpdate coroutine only when
 * frames and a target exist and _isLoop shows no loop running. CoUpdate sets _isLoop, and it is
 * cleared on disable or when the frames or target are gone, so only one loop runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalMotion : MonoBehaviour
{
    private Texture[] _textureList;
    private UITexture _texture;
    private bool _pingpong;
    private int _startIndex;
    private float _interval = 0.5f;
    private float _delay = 2f;
    private int _nextFlag = 1;
    private bool _isLoop;

    // Start is called before the first frame update
    void Start()
    {
        if(_isLoop == false)
        {
            if(_textureList != null && _textureList.Length > 0 && _texture != null)
            {
                StartCoroutine(CoUpdate());
            }
        }
    }

    private void OnEnable()
    {
        if (_isLoop == false)
        {
            if (_textureList != null && _textureList.Length > 0 && _texture != null)
            {
                StartCoroutine(CoUpdate());
            }
        }
    }

    private void OnDisable()
    {
        // Cleared so that the next OnEnable can start the animation again.
        _isLoop = false;
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private IEnumerator CoUpdate()
    {
        _isLoop = true;
        while(true)
        {
            if (_textureList == null || _textureList.Length == 0 || _texture == null)
            {
                _isLoop = false;
                break;
            }

            _texture.material = null;
            _texture.mainTexture = _textureList[_startIndex];
            // Frame 0 is held for _delay as a pause between passes, and every other frame lasts
            // _interval.
            if(_startIndex == 0)
            {
                yield return new WaitForSeconds(_delay);
            }
            else
            {
                yield return new WaitForSeconds(_interval);
            }

            if(_pingpong)
            {
                // With three frames the order is 0, 1, 2, 1, 0, 1 and so on, reversing at each
                // end.
                if (_startIndex == (_textureList.Length - 1))
                {
                    _nextFlag = -1;
                }
                else if (_startIndex == 0)
                {
                    _nextFlag = 1;
                }

                _startIndex += _nextFlag;
                // These clamps cover a single-frame list: index 0 is also the last, so the flag
                // becomes -1, the index drops to -1 and is reset to 0.
                if (_startIndex >= _textureList.Length)
                    _startIndex = (_textureList.Length - 1);
                if (_startIndex < 0)
                    _startIndex = 0;
            }
            else
            {
                ++_startIndex;
                if (_startIndex >= _textureList.Length)
                {
                    _startIndex = 0;
                }
            }
        }
    }

    public void Init(UITexture in_texture, string in_textureName, int in_frameCount, bool in_pingpong = false, float in_interval = 0.06f, float in_delay = 2f, int in_startIndex = 0)
    {
        _texture = in_texture;
        _textureList = new Texture[in_frameCount];
        for(int i = 0; i < in_frameCount; ++i)
        {
            _textureList[i] = Resources.Load(in_textureName + "_" + i) as Texture;
        }
        
        _pingpong = in_pingpong;
        _interval = in_interval;
        _delay = in_delay;
        _startIndex = in_startIndex;

        if (_texture != null && _textureList.Length > 0)
        {
            _texture.material = null;
            // Frame 0 is shown at once even if in_startIndex differs; the coroutine shows
            // _startIndex on its first pass.
            _texture.mainTexture = _textureList[0];
        }

        _texture.MakePixelPerfect();
    }
}
