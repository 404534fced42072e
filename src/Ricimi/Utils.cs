/*
 * Coroutines that move a CanvasGroup's alpha linearly from its current value toward a target, one
 * step per frame, then set the exact target at the end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ricimi
{
    // Some common utility fuctions.
    public static class Utils
    {
        // Fade the specified component.
        public static IEnumerator FadeIn(CanvasGroup group, float alpha, float duration)
        {
            var time = 0.0f;
            var originalAlpha = group.alpha;
            // If duration is zero or negative, the loop is skipped and alpha jumps straight to the
            // target.
            while (time < duration)
            {
                time += Time.deltaTime;
                // With duration 0.1 and 0.05 seconds elapsed, alpha is halfway between start and
                // target. Lerp clamps t at 1, so the last frame cannot overshoot.
                group.alpha = Mathf.Lerp(originalAlpha, alpha, time / duration);
                yield return new WaitForEndOfFrame();
            }
            group.alpha = alpha;
        }

        // Fade out the specified component.
        public static IEnumerator FadeOut(CanvasGroup group, float alpha, float duration)
        {
            var time = 0.0f;
            var originalAlpha = group.alpha;
            while (time < duration)
            {
                time += Time.deltaTime;
                group.alpha = Mathf.Lerp(originalAlpha, alpha, time / duration);
                yield return new WaitForEndOfFrame();
            }
            group.alpha = alpha;
        }
    }
}
