using UnityEngine;

public class DebugObject : MonoBehaviour
{

    private float accum = 0;
    private int frames = 0;
    private float timeleft;
    public float updateInterval = 0.5f;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {

    }
    // Use this for initialization
    void Start()
    {
        if (!GetComponent<GUIText>())
        {
            Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
            this.enabled = false;
            return;
        }
        timeleft = this.updateInterval;
        Input.imeCompositionMode = IMECompositionMode.On;

    }

    // Update is called once per frame
    void Update()
    {

        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            string format = System.String.Format("{0:F2} FPS", fps);
            GetComponent<GUIText>().text = format;

            if (fps < 10)
            {
                GetComponent<GUIText>().material.color = Color.red;
            }
            else
            {
                if (fps < 30)
                {
                    GetComponent<GUIText>().material.color = Color.yellow;
                }
                else
                {
                    GetComponent<GUIText>().material.color = Color.green;
                }
            }
            this.timeleft = this.updateInterval;
            this.accum = 0.0F;
            this.frames = 0;
        }

    }
}
