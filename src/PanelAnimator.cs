/*
 * Shows or hides a panel by tweening its CanvasGroup alpha with LeanTween, picking one of three
 * entrance styles at random when showing. The object needs a CanvasGroup, and hiding deactivates
 * it only after the 0.3-second fade ends.
 */
using UnityEngine;

public class PanelAnimator
{
    public const float animationTime = 0.75f;

    public static void ShowPanel(GameObject go, bool b = true)
    {
        // The int overload excludes the maximum, so this yields 1, 2 or 3, one for each case.
        int idx = UnityEngine.Random.Range(1, 4);
        if (!b)
        {
            LeanTween.alphaCanvas(go.GetComponent<CanvasGroup>(), 0f, 0.3f).setOnComplete(() => { go.SetActive(false); });
        }
        else
        {
            go.SetActive(true);
            switch (idx)
            {
                case 1:
                    LeanTween.alphaCanvas(go.GetComponent<CanvasGroup>(), 1, animationTime);
                    break;
                case 2:

                    LeanTween.alphaCanvas(go.GetComponent<CanvasGroup>(), 1, animationTime);
                    // Over the 0.75 s fade, the panel dips to 0.95 in 0.375 s, then springs back
                    // to 1 in 0.1875 s.
                    LeanTween.scale(go, new UnityEngine.Vector3(0.95f, 0.95f, 0.95f), animationTime / 2).setEase(LeanTweenType.easeInOutQuad).setOnComplete
                        (
                        () =>
                        {
                            LeanTween.scale(go, UnityEngine.Vector3.one, animationTime / 4).setEase(LeanTweenType.easeOutBack);
                        });
                    break;
                case 3:
                    LeanTween.alphaCanvas(go.GetComponent<CanvasGroup>(), 1, animationTime);
                    go.transform.localScale = UnityEngine.Vector3.zero;
                    LeanTween.scale(go, UnityEngine.Vector3.one, animationTime).setEase(LeanTweenType.easeOutBack);
                    break;
            }
        }
    }
}
