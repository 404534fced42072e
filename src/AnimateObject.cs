/*
 * Runs looping LeanTween effects on a UI element: a ping-pong scale, an optional slow spin or
 * one-shot shake, and a highlight that walks letter by letter through a TextMeshPro or legacy Text
 * label. Start launches the tweens, copies the label's text into the shared text field and starts
 * a self-restarting coroutine that uses IndexText as its cursor. A Button on the same object can
 * trigger a jump or a spin when clicked.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AnimateObject : MonoBehaviour
{
    public float scaleX = 1.3f;
    public float scaleY = 1.1f;
    public float Delay = 2f;
    public LeanTweenType easeType = LeanTweenType.easeOutQuad;
    /// <summary>
    /// Values above 1 make the scale ping-pong that many times; 1 or less runs a single scale
    /// tween.
    /// </summary>
    public int NB_Loop = 5000;
    public Color TextColor = Color.white;
    Button myselfButton;
    public bool JumpOnClick;
    public bool RotateOnClick;

    public bool RotationAnimation;
    public bool ShakeAnimation;

    public bool TextAnimation;

    public TextMeshProUGUI TextMeshPro;
    public Text TextToAnimate;

    void Awake()
    {
        try
        {
            myselfButton = GetComponent<Button>();
            // Without a Button, GetComponent returns null and AddListener throws; the catch lets
            // the object keep animating with no click handling.
            myselfButton.onClick.AddListener(() => { onButtonClicked(0); });
        }
        catch
        {
        }
    }

    void Start()
    {
        if (NB_Loop > 1)
        {
            // With the defaults, each leg takes 2 seconds between the current scale and (1.3, 1.1,
            // 1), eased with easeType.
            LeanTween.scale(gameObject, new Vector3(scaleX, scaleY, 1), Delay).setEase(easeType).setLoopPingPong(NB_Loop);
        }
        else
        {
            LeanTween.scale(gameObject, new Vector3(scaleX, scaleY, 1), Delay);
        }

        if (RotationAnimation)
        {
            LeanTween.rotate(gameObject.GetComponent<RectTransform>(), 360, 300).setEase(easeType).setLoopPingPong(NB_Loop);
        }

        if (ShakeAnimation)
        {
            // The shake runs once and does not loop: +20 degrees over 1 second, then -20 degrees
            // over 1 second once that finishes.
            LeanTween.rotate(gameObject.GetComponent<RectTransform>(), 20, 1).setEase(easeType).setOnComplete(() =>
            {
                LeanTween.rotate(gameObject.GetComponent<RectTransform>(), -20, 1).setEase(easeType);
            });
        }

        if (TextMeshPro != null)
        {
            text = TextMeshPro.GetComponent<TextMeshProUGUI>().text;
            StartCoroutine(AnimateTMP());
        }

        if (TextToAnimate != null)
        {
            // The padding adds a space at each end, so "Go" becomes " Go " with length 4, and the
            // cursor also lands on the blanks.
            text = " " + TextToAnimate.GetComponent<Text>().text + " ";
            StartCoroutine(AnimateText());
        }
    }

    /// <summary>
    /// Index of the highlighted character, shared by both coroutines and wrapped to 0 on reaching
    /// text.Length.
    /// </summary>
    private int IndexText;
    private string text;

    IEnumerator AnimateTMP()
    {
        string T = text;
        if (IndexText == 0)
        {
            T = "<color=red>" + T.Substring(0, 1) + "</color>" + T.Substring(1, T.Length - 1);
        }
        else
        {
            // The three substrings always add up to text.Length, e.g. "abc" with IndexText 1
            // becomes "a<color=red>b</color>c".
            T = T.Substring(0, IndexText) + "<color=red>" + T.Substring(IndexText, 1) + "</color>" + T.Substring(IndexText + 1, T.Length - 1 - IndexText);
        }

        IndexText++;
        if (IndexText == text.Length)
        {
            IndexText = 0;
        }

        TextMeshPro.GetComponent<TextMeshProUGUI>().text = T;
        yield return new WaitForSeconds(0.6f);

        // Instead of looping, each pass starts a fresh copy of itself after the wait, so it steps
        // every 0.6 seconds until the object is disabled or destroyed.
        StartCoroutine(AnimateTMP());
    }

    IEnumerator AnimateText()
    {
        string T = text;
        float WaitNext = 0.1f;
        if (IndexText == 0)
        {
            // The tag carries TextColor as #RRGGBBAA and a space before the character, so the
            // marked letter appears shifted by one space.
            T = "<color=#" + ColorUtility.ToHtmlStringRGBA(TextColor) + "> " + T.Substring(0, 1) + "</color>" + T.Substring(1, T.Length - 1);
        }
        else
        {
            T = T.Substring(0, IndexText) + "<color=#" + ColorUtility.ToHtmlStringRGBA(TextColor) + "> " + T.Substring(IndexText, 1) + "</color>" + T.Substring(IndexText + 1, T.Length - 1 - IndexText);
        }

        IndexText++;
        if (IndexText == text.Length)
        {
            IndexText = 0;
            // Random.Range with int arguments excludes the maximum, so after each full sweep the
            // pause is 2 or 3 seconds instead of 0.1.
            WaitNext = Random.Range(2,4);
        }

        TextToAnimate.GetComponent<Text>().text = T;
        yield return new WaitForSeconds(WaitNext);

        StartCoroutine(AnimateText());
    }

    void onButtonClicked(int idx)
    {
        if (JumpOnClick)
        {
            Vector3 coordinates = transform.TransformPoint(gameObject.transform.position);
            // Up 40 from where it stands, then back there.
            float y = gameObject.GetComponent<RectTransform>().anchoredPosition.y;
            // y is captured before the tween so the return leg lands on the starting height: up
            // over 0.8 s, back over 0.3 s.
            LeanTween.moveY(gameObject.GetComponent<RectTransform>(), y + 40, 0.8f).setEase(LeanTweenType.easeInBounce).setOnComplete(() =>
            {
                LeanTween.moveY(gameObject.GetComponent<RectTransform>(), y, 0.3f).setEase(LeanTweenType.easeOutBounce);
            });
        }

        if (RotateOnClick)
        {
            // One full turn over 1 second, starting after a 1-second delay.
            LeanTween.rotate(gameObject.GetComponent<RectTransform>(), 360, 1).setDelay(1);
        }
    }
}
