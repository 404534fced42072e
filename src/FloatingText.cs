/*
 * Shows text messages one at a time as labels that glide across the screen, then vanish. Show
 * queues a message and starts a display only when none is running; each label comes from the
 * OverlayText1 prefab under GO_OverlayFrom, moves until destroyed after displayTime, then after a
 * pause the next message follows. Only strings are queued, so queued messages reuse the start and
 * end points of the first one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FloatingText : MonoBehaviour
{
    [SerializeField] private Color color = Color.white;
    [SerializeField] private float displayTime = 5f;
    [SerializeField] private float delayBetweenMessages = 0.5f;
    public GameObject GO_OverlayFrom;
    
    private Queue<string> messageQueue = new Queue<string>();
    /// <summary>
    /// Stays true until the current label's object is gone, so only one chain of ShowNextMessage
    /// runs at a time.
    /// </summary>
    private bool isShowingMessage = false;
    
    public static FloatingText Instance; // 单例模式，方便全局调用

    void Awake()
    {
        Instance = this;
    }

    public void Show(string message, Vector3 start, Vector3 end = default(Vector3))
    {
        messageQueue.Enqueue(message);

        if (!isShowingMessage)
        {
            ShowNextMessage(start, end);
        }
    }

    void ShowNextMessage(Vector3 start, Vector3 end)
    {
        if (messageQueue.Count == 0) return;

        string message = messageQueue.Dequeue();

        isShowingMessage = true;

        GameObject textObj = Instantiate(Resources.Load("Prefabs/OverlayText1", typeof(GameObject))) as GameObject;
        Text textComp = textObj.transform.Find("Text").gameObject.GetComponent<Text>();
        textObj.transform.SetParent(FloatingText.Instance.GO_OverlayFrom.transform, false);

        textComp.text = message;
        textComp.color = color;
        textComp.rectTransform.position = start;

        // An end of (0,0,0), including the default, makes the label rise straight up to the top
        // screen edge.
        if (end == default(Vector3))
        {
            end = new Vector3(start.x, Screen.height, start.z);
        }

        StartCoroutine(MoveText(textComp, start, end));
        Destroy(textObj, displayTime);
    }

    private System.Collections.IEnumerator MoveText(Text text, Vector3 start, Vector3 end)
    {
        float startTime = Time.time;
        float journeyLength = Vector3.Distance(start, end);
        // Speed makes the label reach end exactly at displayTime; Lerp clamps fractions above 1,
        // so it rests there until destroyed.
        float speed = journeyLength / displayTime;

        while (text != null && text.gameObject.activeInHierarchy)
        {
            float distCovered = (Time.time - startTime) * speed;
            float fractionOfJourney = distCovered / journeyLength;
            text.rectTransform.position = Vector3.Lerp(start, end, fractionOfJourney);
            yield return null;
        }

        isShowingMessage = false;
        yield return new WaitForSeconds(delayBetweenMessages);
        ShowNextMessage(start, end);
    }

    // 调用示例
    public void Test()
    {
        Show("Bonjour!", new Vector3(Screen.width / 2, 0, 0), new Vector3(Screen.width / 2, Screen.height / 2, 0));
        Show("Comment allez-vous?", new Vector3(Screen.width / 2, 0, 0), new Vector3(Screen.width / 2, Screen.height / 2, 0));
        Show("Au revoir!", new Vector3(Screen.width / 2, 0, 0), new Vector3(Screen.width / 2, Screen.height / 2, 0));
    }
}
