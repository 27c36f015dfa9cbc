/*
 * Draws black bars of equal height at the top and bottom of the screen when its height-to-width
 * ratio is not 1.5, and persists across scene loads.
 */
using UnityEngine;

public class BlackBorder : MonoBehaviour
{
    public Texture _border = null;

    private float ratio = 0;
    private float size = 0;

    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {
        ratio = ((float)(Screen.height)) / ((float)(Screen.width));

        if (ratio == 1.5f)
        {
            size = 0;
        }
        else
        {
            // For a screen 1920 high by 1080 wide, the ratio 1.778 gives 1920 × 0.278 / 4 ≈ 133
            // pixels per bar.
            size = (((float)(Screen.height)) * (ratio - 1.5f) / 4);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnGUI()
    {
        if (size != 0)
        {
            GUI.depth = -100;
            GUI.color = Color.black;

            GUI.DrawTexture(new Rect(0, Screen.height - size, Screen.width, size), _border);

            GUI.DrawTexture(new Rect(0, 0, Screen.width, size), _border);

        }
    }
}
