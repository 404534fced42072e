using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cycles the Image sprite through frames, one frame every updateInterval seconds.
/// </summary>
public class SpriteAnimate : MonoBehaviour
{
    public UnityEngine.Sprite[] frames;
    public float updateInterval = 0.1f;
    public bool isVisible = true;
    private int index = 0;
    private float timeleft;

    // Use this for initialization
    void Start()
    {
        timeleft = updateInterval;
    }

    // Update is called once per frame
    void Update()
    {
        // Update does not run on inactive objects anyway, so this check only guards calls from
        // other code.
        if (!gameObject.activeSelf)
            return;

        timeleft -= Time.deltaTime;
        if (timeleft <= 0.0)
        {
            // display current frame
            gameObject.GetComponent<Image>().sprite = frames[index];

            // advance frame counter (and reset if need be)
            index++;
            // Wraps to the first frame. An empty frames array throws on the sprite read before
            // this point.
            if (index == frames.Length) index = 0;

            timeleft = updateInterval;
        }
    }
}
