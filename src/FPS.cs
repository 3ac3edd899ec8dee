using UnityEngine;

public class FPS : MonoBehaviour
{
    public bool StartActive = true;
    public float updateInterval = 0.5f;
    public static FPS Instance;
    public float FPSCap;
    // Private fields
    private tk2dTextMesh FPSText;

    private string fpsText = string.Empty;
    private float accum = 0.0f;
    // FPS accumulated over the interval
    private int frames = 0;
    // Frames drawn over the interval
    private float timeleft;

    // Left time for current interval


    private void Awake()
    {
        // The last FPS to wake becomes the static instance.
        Instance = this;
        gameObject.SetActive(StartActive);
    }

    private void Start()
    {
        timeleft = updateInterval;
        FPSText = GetComponent<tk2dTextMesh>();
    }

    private void Update()
    {
        timeleft -= Time.deltaTime;
        // Averages per-frame rates rather than frames over elapsed time; with timeScale 0 the
        // result is 0.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update FPS
        if (timeleft <= 0.0)
        {
            // Update and Instantiate FPS variables 
            float fps = accum / frames;
            fpsText = string.Format("{0:F2} FPS", fps);

            //Set color of FPS counter depending on its speed
            Color color;

            // Above 25 is green, above 10 is yellow, anything lower is red.
            if (fps > 25)
            {
                color = Color.green;
            }
            else if (fps > 10)
            {
                color = Color.yellow;
            }
            else
            {
                color = Color.red;
            }

            if (FPSText != null)
            {
                FPSText.text = fpsText;
                FPSText.color = color;
            }

            // Leftover overshoot is dropped, so each interval starts a full updateInterval from
            // now.
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
