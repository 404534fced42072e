/*
 * Drives a shrinking bar. While isRunning is set, Update adds frame time to level until it reaches
 * Delay, then stops and raises isTriggered for other code to poll. ShowTimerLevel sizes the child
 * TimerLevel to the remaining fraction of the parent's width and recolours it. It starts a
 * one-time pulse once less than 30 percent remains.
 */
using UnityEngine;
using UnityEngine.UI;

namespace net.galvevel {
    public class Timer : MonoBehaviour {
        public bool isRunning = false;
        /// <summary>
        /// Only the end of the countdown sets this; ResetTimer and SetTimerOn leave it as it is.
        /// </summary>
        public bool isTriggered = false;
        public float Delay = 20;
        public LeanTweenType easeType = LeanTweenType.easeOutQuad;

        private float level = 0;

        private GameObject GO_TimerLevel;
        private bool isAnimateRunning = false;


        void Start() {
            InitVar();
        }

        /// <summary>
        /// Looks up TimerLevel lazily, so ResetTimer and ShowTimerLevel also work when called
        /// before Start.
        /// </summary>
        public void InitVar() {
            if (GO_TimerLevel == null)
                GO_TimerLevel = gameObject.transform.Find("TimerLevel").gameObject;

        }

        // Update is called once per frame
        void Update() {
            if (isRunning)
                if (level < Delay) {
                    level += Time.deltaTime;
                    ShowTimerLevel();
                }
                else {
                    isRunning = false;
                    isTriggered = true;
                }

        }
        /// <summary>
        /// Resets first so the bar starts full; ResetTimer draws with the old Delay, but a level of
        /// 0 gives a full bar for any Delay.
        /// </summary>
        public void SetTimerOn(float d) {
            ResetTimer();
            Delay = d;
            isRunning = true;
        }


        public void ResetTimer() {
            isRunning = false;
            level = 0;
            ShowTimerLevel();
            isAnimateRunning = false;
            InitVar();
        }


        public void ShowTimerLevel() {
            InitVar();
            RectTransform parentRect = gameObject.GetComponent<RectTransform>();
            RectTransform childRect = GO_TimerLevel.GetComponent<RectTransform>();

            float widthLevel = parentRect.sizeDelta.x;
            float heightLevel = parentRect.sizeDelta.y;
            // Fraction of time remaining: Delay 20 and level 12 give 0.4, so the bar is 40 percent
            // wide and yellow.
            float percent = (Delay - level) / Delay;

            childRect.sizeDelta = new Vector2(widthLevel * percent, heightLevel);

            if (percent >= 0.50)
                GO_TimerLevel.GetComponent<Image>().color = Color.green;
            else if (percent >= 0.30)
                GO_TimerLevel.GetComponent<Image>().color = Color.yellow;
            else {
                GO_TimerLevel.GetComponent<Image>().color = Color.red;
                // The flag stops later red frames from stacking new pulse tweens; ResetTimer
                // clears it.
                if (isAnimateRunning == false) {
                    isAnimateRunning = true;
                    AnimateTimer(3);
                }
            }
        }


        /// <summary>
        /// Scales to 1.2 by 1.1 and back over three ping-pong loops, each leg lasting delay
        /// seconds.
        /// </summary>
        private void AnimateTimer(float delay) {
            LeanTween.scale(gameObject, new Vector3(1.2f, 1.1f, 1f), delay)
            .setEase(easeType)
            .setLoopPingPong(3);
        }

    }
}
