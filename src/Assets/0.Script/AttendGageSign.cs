using UnityEngine;

/// <summary>
/// Exposes two textures for other scripts and has no behaviour of its own.
/// </summary>
public class AttendGageSign : MonoBehaviour
{
    public UITexture _git;
    public UITexture _check;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
