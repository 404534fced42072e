/*
 * Drives one playing card's UI object: which face it shows, its overlays, and how it moves, turns,
 * scales and changes parent as it passes between deck, hand, table and won pile. Awake caches the
 * child objects that the other methods use. ChangeParent sets the state string and reparents the
 * card. updateCardImage turns that state and the hidden, valid, best and selected flags into
 * active children and sprites. Most movement methods tween with LeanTween when
 * DataManager.isLastEvent is true and otherwise place the card at once. Exceptions thrown inside
 * the tween calls are swallowed. Clicks reach GameManager.Instance.onCardSelected, and the debug
 * button logs the card and schedules a screenshot.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace net.galvevel
{
    public class CardManager : MonoBehaviour
    {
        public string entityId = "";
        /// <summary>
        /// Kept for logs only here: cardDebug prints it and the click handler passes it to Log.w.
        /// </summary>
        public string cardCod = "";
        /// <summary>
        /// When true, updateCardImage shows the back child and hides the face and glow. Several
        /// methods overwrite it before calling updateCardImage.
        /// </summary>
        public bool hidden = false;
        /// <summary>
        /// Compared against "deck", "hand", "table" and "WinnedCard". Set only by ChangeParent, and
        /// read by cardShow, updateCardImage and SetSelectedPosition.
        /// </summary>
        public string state;
        public float scale_zoom = 1.8f;
        /// <summary>
        /// Only read by SetCardScaleInHand to pick the local player's hand scale. It stays 13
        /// unless set from outside.
        /// </summary>
        public int NbCardInHand = 13;

        readonly private float scale_base = 1.2f; // base size of card is 150*200
        /// <summary>
        /// Records the x scale last requested through SetScale or SetCardScaleInHand. It is set
        /// when a tween starts, not when it ends.
        /// </summary>
        public float current_scale = 1.2f;
        public float originalWidth = 150;
        public float originalHeight = 200;
        public float width = 150;
        public float height = 200;

        private Vector3 HandPosition = Vector3.zero;

        public int points = 0;
        public int player_no = 0;
        public int winner_player_no = 0;
        /// <summary>
        /// Index passed to Ref.Instance.GetCardImage to pick the face sprite.
        /// </summary>
        public int order = 0;
        public int trick = 0;
        public int firstPlayer = 0;
        public int cardScore = 0;
        public int CardScoreAlgo = 0;
        public int partenerPriorityLevel = 0;
        public int playedOrder = 0;
        public string strCardDebug = "";

        /// <summary>
        /// A false value turns on the dark overlay whenever the face is shown.
        /// </summary>
        public bool isValidCard = false;
        public bool isBestCard = false;
        public bool isSelectedCard = false;
        /// <summary>
        /// Countdown for CardWinnerAnimationCoroutine: each step spawns one effect and decrements
        /// it, and the chain stops at zero.
        /// </summary>
        public int NbCardAnimation = 0;

        [SerializeField]
        private GameObject GO_AnimatedWinnerCardPrefab;


        // Gameobject
        private GameObject dbug;
        /// <summary>
        /// Only looked up in Awake; nothing else here uses it.
        /// </summary>
        private GameObject PlayOrder;
        private GameObject CardImage;   // Image of card if player is client or forced debug
        private GameObject CardHidden;  // Hidden image of card if player is not client
        private GameObject CardGlow;    // Glow effect on card
        private Button CardButton;  // Card

        private GameObject CardDark;

        private GameObject DebugButton;

        /// <summary>
        /// Every path below must exist under the card, or the .gameObject access on a null Find
        /// result throws and leaves the card without references. The start value of hidden follows
        /// debug mode until cardShow or ChangeParent sets it.
        /// </summary>
        private void Awake()
        {
            hidden = !DataManager.isDebugMode;
            
            CardImage = gameObject.transform.Find("Image").gameObject;
            CardHidden = gameObject.transform.Find("Hidden").gameObject;
            CardGlow = gameObject.transform.Find("Glow").gameObject;
            
            dbug = gameObject.transform.Find("Image/Debug").gameObject;
            
            CardButton = gameObject.transform.Find("Image/Button").gameObject.GetComponent<Button>();
            
            CardDark = gameObject.transform.Find("Image/Dark").gameObject;
            
            PlayOrder = gameObject.transform.Find("Image/PlayOrder").gameObject;
            
            DebugButton = gameObject.transform.Find("Image/DebugButton").gameObject;
        }

        void Start()
        {
            // The back sprite is set once here, so GetCardVide must be ready by the first frame.
            CardHidden.GetComponent<Image>().sprite = Ref.Instance.GetCardVide();
        }
        // Update is called once per frame
        void Update()
        {
  
        }
        /// <summary>
        /// Calls cardShow, so the card's face-up state changes as soon as its owner changes.
        /// </summary>
        public void setCardPlayerNo(int n)
        {
            player_no = n;
            cardShow();
        }

        /// <summary>
        /// Player 4 and any card out of the hand are shown face up; another player's card in hand
        /// only in debug mode.
        /// </summary>
        public void cardShow()
        {
            // Worked cases: player 4 in hand is face up. Player 2 in hand is hidden outside debug
            // mode. Any player's card on the table is face up, because only "hand" leads to
            // hidden.
            if (player_no == 4)
            {
                hidden = false;
            }
            else if (DataManager.isDebugMode || state != "hand")
            {
                hidden = false;
            }
            else
            {
                hidden = true;
            }
            if (state == "hand")
            {
                if (DataManager.isDebugMode)
                {
                    hidden = false;
                }
            }
            updateCardImage();
        }
        public void ShowDark(bool b)
        {
                CardDark.SetActive(b);
        }
        public void ShowGlow(bool b)
        {
            CardGlow.SetActive(b);
        }
        /// <summary>
        /// Glow is switched off first in both branches, so it stays lit only when the selected or
        /// best case below turns it back on. Selected (glow sprite 4) takes priority over best
        /// (glow sprite 0).
        /// </summary>
        public void updateCardImage()
        {
            if (state == "hand")
            {
                if (DataManager.isDebugMode) {
                    hidden = false;
                }
            }
            
            if (hidden == true)
            {
                CardHidden.SetActive(true);
                CardImage.SetActive(false);
                CardGlow.SetActive(false);
            }
            else
            {
                CardHidden.SetActive(false);
                CardImage.SetActive(true);
                CardGlow.SetActive(false);

                // Runs on every face-up refresh, so changing order only takes effect on the next
                // call.
                CardImage.GetComponent<Image>().sprite = Ref.Instance.GetCardImage(order);
                
                ShowDark(!isValidCard);

                // Also moves the card up or down for selection, so every face-up refresh also
                // re-applies the raised or lowered position.
                SetSelectedPosition();

                if (isSelectedCard)
                {
                    CardGlow.GetComponent<Image>().sprite = Ref.Instance.GetCardGlow(4);

                    CardGlow.SetActive(true);
                }
                else if (isBestCard)
                {
                    CardGlow.GetComponent<Image>().sprite = Ref.Instance.GetCardGlow(0);
                    CardGlow.SetActive(true);
                }
            }

        }

        public void cardDebug()
        {
            Debug.Log("cardCod=" +
                        cardCod + "  points=" +
                        points.ToString() + "  player_no=" +
                        player_no.ToString() + "  order" +
                        order.ToString() + "  trick=" +
                        trick.ToString() + "  FP=" +
                        firstPlayer.ToString() + "  playedOrder=" +
                        playedOrder.ToString() + " Hidden=" +
                        hidden.ToString()
            );
        }

        public void resetSize()
        {
            // Restores the stored 150 by 200 size at once, without a tween.
            this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(originalWidth, originalHeight);
        }

        public void onCardClicked()
        {
            Log.w("onCardClicked " + cardCod, 5);
        }

        public void onCardImageClicked() {
            // Clicks on the face are ignored unless DataManager.isSelectionByClick is set.
            if (DataManager.isSelectionByClick) {
                GameManager.Instance.onCardSelected(this);
            }
        }
        

        /// <summary>
        /// The wait is always 0.5 s. The parameter is only the length of the scale tween, and
        /// current_scale is set as the tween starts.
        /// </summary>
        private IEnumerator ResetScaleCoroutine(float delay = 0.1f)
        {
            yield return new WaitForSeconds(0.5f);
            LeanTween.scale(gameObject, new Vector3(scale_base, scale_base, 1f), delay);
            current_scale = scale_base;
            Log.w("ResetScaleCoroutine on " + cardCod + " = " + current_scale.ToString(), 3);
        }
        public void ResetScale()
        {
            SetCardScaleInHand();
        }
        
        /// <summary>
        /// Clears rotation and also moves the card to its parent's pivot, so callers that must keep
        /// the card in place save and restore its world position around it.
        /// </summary>
        public void ResetRotation()
        {
            RectTransform rt = (RectTransform)transform.transform;
            rt.localRotation = Quaternion.identity;
            rt.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Here Delay is the tween length. Outside the last event it drops to 0 for a zero-length
        /// tween. The angle is the z rotation in degrees.
        /// </summary>
        public void SetRotation(float angle, float Delay = 1f)
        {
            if (!DataManager.isLastEvent)
            {
                Delay = 0f;
            }
            try
            {
                LeanTween.rotate(gameObject.GetComponent<RectTransform>(), angle, Delay).setEase(LeanTweenType.easeOutQuad);
            }
            catch
            {
                ;
            }

        }
        /// <summary>
        /// Unlike SetRotation, delay here is a wait before starting. The turn itself always lasts 1
        /// s, even outside the last event.
        /// </summary>
        public void SetRotation2(float angle, float delay = 1f)
        {
            if (!DataManager.isLastEvent)
            {
                delay = 0f;
            }
            StartCoroutine(RotateCoroutine(angle, delay));
        }

        private IEnumerator RotateCoroutine(float angle, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                // Slerps from the current world rotation to a pure z rotation over frames, then
                // snaps to the end value in case the last frame stopped short.
                Quaternion startRotation = rectTransform.rotation;
                Quaternion endRotation = Quaternion.Euler(0, 0, angle);

                float duration = 1f;
                float elapsedTime = 0f;

                while (elapsedTime < duration)
                {
                    rectTransform.rotation = Quaternion.Slerp(startRotation, endRotation, elapsedTime / duration);
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }

                rectTransform.rotation = endRotation;
            }
        }

        /// <summary>
        /// A Delay of -1 means DataManager.TransitionDelay. easeInBack first pulls slightly back
        /// before moving. Outside the last event the world position is set at once and Delay is
        /// ignored.
        /// </summary>
        public void SetPosition(float x, float y, float z, float Delay = -1)
        {
            Vector3 position = new Vector3(x, y, z);
            if (DataManager.isLastEvent)
            {
                if (Delay == -1)
                {
                    Delay = DataManager.TransitionDelay;
                }
                try
                {
                    LeanTween.move(gameObject, position, Delay).setEase(LeanTweenType.easeInBack);
                }
                catch
                {
                    ;
                }
            }
            else
            {
                gameObject.transform.position = position;
            }
        }

        /// <summary>
        /// delay is a wait before the move starts. The move itself always takes 1 s.
        /// </summary>
        public void SetPosition2(Vector3 v3, float delay = 1f)
        {
            if (!DataManager.isLastEvent)
            {
                delay = 0f;
            }

            StartCoroutine(MoveCoroutine(v3, delay));
        }

        private IEnumerator MoveCoroutine(Vector3 targetPosition, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }


            // The start is taken after the wait, so a move made during the wait becomes the new
            // starting point.
            Vector3 startPosition = gameObject.transform.position;

            float duration = 1f;
            float elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                // Curve t³ − t·sin(πt): at t = 0.5 it gives 0.125 − 0.5 = −0.375, and Vector3.Lerp
                // clamps that to 0. At t = 0.8 it is about 0.04, and at t = 0.99 about 0.94. The
                // card holds still for roughly the first 0.78 s, then moves to the target.
                float t = elapsedTime / duration;

                // Appliquer une fonction de lissage personnalisée
                t = Mathf.Pow(t, 3f) - t * Mathf.Sin(t * Mathf.PI);


                // Interpoler la position
                gameObject.transform.position = Vector3.Lerp(startPosition, targetPosition, t);

                elapsedTime += Time.deltaTime;
                yield return null;
            }
            // Snaps to the exact target because the loop ends before t reaches 1.
            gameObject.transform.position = targetPosition;
        }

        public void SetLocalPosition(
            float x,
            float y,
            float z,
            float Delay = -1,
            LeanTweenType ease = LeanTweenType.easeInBack)
        {

            // The animated branch tweens to the world point of the coordinates in the parent, the
            // place where the immediate branch puts them as a local position.
            Vector3 position = new Vector3(x, y, z);
            // Needs a parent; the coordinates are read as local to it.
            Vector3 localPosition = this.transform.parent.TransformPoint(position);
            if (DataManager.isLastEvent)
            {
                if (Delay == -1)
                {
                    Delay = DataManager.TransitionDelay;
                }
                try
                {
                    // The ease is the caller's choice; SetHandPosition passes its own.
                    LeanTween.move(gameObject, localPosition, Delay).setEase(ease);
                }
                catch
                {
                    ;
                }
            }
            else
            {
                gameObject.transform.localPosition = position;
            }
        }
        /// <summary>
        /// Works in world space and goes through SetPosition with its default delay, so it animates
        /// only during the last event.
        /// </summary>
        public void AddPositionY(float y)
        {
            Vector3 pos = gameObject.transform.position;
            pos.y += y;
            SetPosition(pos.x, pos.y, pos.z);
        }
        public void SetPositionY(float y)
        {
            Vector3 pos = gameObject.transform.position;
            pos.y = y;
            SetPosition(pos.x, pos.y, pos.z);
        }
        public float GetPositionY()
        {
            return gameObject.transform.position.y;
        }
        public void SetSize(float w, float h)
        {
            // Tweens the RectTransform size over TransitionDelay, or sets sizeDelta at once.
            if (DataManager.isLastEvent)
            {
                try
                {
                    float Delay = DataManager.TransitionDelay;
                    LeanTween.size(gameObject.GetComponent<RectTransform>(), new Vector2(w, h), Delay).setEase(LeanTweenType.easeOutQuad);
                }
                catch
                {
                    ;
                }
            }
            else
            {
                gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
            }
        }
        /// <summary>
        /// x and y scale separately, and z stays 1. delay is the tween length, and current_scale
        /// keeps only x.
        /// </summary>
        public void SetScale(float x, float y, float delay = 0.15f)
        {
            current_scale = x;
            if (DataManager.isLastEvent)
            {
                try
                {
                    LeanTween.scale(gameObject, new Vector3(x, y, 1f), delay).setEase(LeanTweenType.easeOutQuad);
                }
                catch
                {
                    ;
                }
            }
            else
            {
                gameObject.transform.localScale = new Vector3(x, y, 1f);

            }
        }
        public void ShowCardGlow(bool b)
        {
            CardGlow.SetActive(b);
        }
        /// <summary>
        /// For player 4: 13 cards gives 1.4, exactly 8 gives 1.5, and 7 or fewer gives 1.6. Other
        /// players' cards use 1. The scale tween lasts 0.15 s.
        /// </summary>
        public void SetCardScaleInHand()
        {
            if (player_no == 4)
            {
                if (NbCardInHand > 8)
                {
                    current_scale = 1.4f;
                }
                else if (NbCardInHand > 7)
                {
                    current_scale = 1.5f;
                }
                else
                {
                    current_scale = 1.6f;
                }
            }
            else
            {
                current_scale = 1;
            }
            SetScale(current_scale, current_scale, 0.15f);
        }

        /// <summary>
        /// state is set before any branch, so updateCardImage in each branch sees the new value.
        /// The branches are separate checks, and an unknown state only stores the string.
        /// </summary>
        public void ChangeParent(GameObject parent, string s, float animation_delay = 0f)
        {
            state = s;

            if (state == "deck")
            {
                // The card takes the deck slot's rect size, sits at its local origin, and keeps
                // the base scale.
                RectTransform rt = (RectTransform)(object)parent.transform;
                float v1 = rt.rect.width;
                float v2 = rt.rect.height;
                SetSize(v1, v2);
                Vector3 v3 = parent.transform.position;
                v3.x = 0f;
                v3.y = 0f;
                v3.z = 0f;
                gameObject.transform.SetParent(rt);
                gameObject.transform.localPosition = v3;

                SetRotation(rt.rotation.z);

                // entre -12 et 12 pour la rotation des cartes
                SetRotation(rt.rotation.z + UnityEngine.Random.Range(-12, 12));
                SetScale(scale_base, scale_base);
                hidden = true;
                updateCardImage();
            }
            if (state == "hand")
            {
                RectTransform rt = (RectTransform)(object)parent.transform;
                Vector3 v3 = parent.transform.position;
                // ResetRotation runs before the world position is saved, so the card first jumps
                // to its old parent's pivot. The move to the hand then starts from there.
                ResetRotation();
                Vector3 UIPosition = gameObject.transform.position;
                gameObject.transform.SetParent(rt);
                gameObject.transform.position = UIPosition;

                float Delay = DataManager.isLastEvent ? DataManager.TransitionDelay : DataManager.FastTransitionDelay;

                // Range(1, 10) gives 1 to 9, so each card adds 1/7 to 9/7 s (about 0.14 to 1.29 s)
                // and cards dealt together arrive staggered. SetPosition only uses this delay
                // during the last event; otherwise the card is placed at once.
                Delay += animation_delay + UnityEngine.Random.Range(1, 10) / 7f;
                SetPosition(v3.x, v3.y, v3.z, Delay);
                
                SetCardScaleInHand();

                if (player_no == 4) {
                    hidden  = false;
                }
                else {
                    hidden = true;
                }

                // Called after the player-based hidden value above, which overrides the start of
                // SetCardScaleInHand's refresh cycle.
                updateCardImage();
            }
            if (state == "table")
            {
                RectTransform rt = (RectTransform)(object)parent.transform;
                Vector3 v3 = parent.transform.position;

                Vector3 UIPosition = gameObject.transform.position;
                gameObject.transform.SetParent(rt);
                // Here ResetRotation runs after SetParent, and the saved world position is put
                // back, so the card keeps its place until SetPosition moves it.
                ResetRotation();
                gameObject.transform.position = UIPosition;

                gameObject.transform.localScale = new Vector3(scale_base, scale_base, 1f);
                // Re-applies the base scale after 0.5 s during the last event, so a zoom tween
                // still running from hover ends at base scale.
                StartCoroutine(ResetScaleParentCoroutine(0.5f));

                // Cards stay face down on the table while GameManager.isLeekhaGiftTime is true.
                hidden = GameManager.Instance.isLeekhaGiftTime;

                isBestCard = false;
                isSelectedCard = false;
                // Marks the card valid and clears the best and selected flags, so a face-up table
                // card shows no dark overlay or glow.
                isValidCard = true;
                updateCardImage();
                SetPosition(v3.x, v3.y, v3.z);

                // Uno cards get a random tilt from −30 to 29; other games use only the slot's
                // value.
                if (DataManager.typeGame == GameCode.gameUno)
                {
                    SetRotation(rt.rotation.z + UnityEngine.Random.Range(-30, 30));
                }
                else
                {
                    SetRotation(rt.rotation.z);
                }
            }
            if (state == "WinnedCard")
            {
                RectTransform rt = (RectTransform)(object)parent.transform;
                Vector3 v3 = parent.transform.position;

                Vector3 localposition = base.gameObject.transform.position;
                base.gameObject.transform.SetParent(rt);
                base.gameObject.transform.position = localposition;

                // Unlike SetPosition, this move is always tweened, using the faster delay outside
                // the last event.
                float Delay = DataManager.isLastEvent ? DataManager.TransitionDelay : DataManager.FastTransitionDelay;

                try
                {
                    LeanTween.move(gameObject, v3, Delay)
                        .setEase(LeanTweenType.easeInBack)
                        .setOnComplete(() =>
                        {
                            // Runs only when the move finishes. ResetRotation then puts the card
                            // on the pile's pivot, and the card turns face down at scale 1.
                            ResetRotation();
                            SetScale(1f, 1f, 0.1f);
                            hidden = true;
                            isBestCard = false;
                            isSelectedCard = false;
                            isValidCard = false;
                            updateCardImage();
                            return;
                        });
                }
                catch
                {
                    ;
                }
            }
        }
        /// <summary>
        /// Waits only during the last event; otherwise the card is reparented on the first step.
        /// </summary>
        IEnumerator ChangeParentCoroutine(RectTransform rt, float Delay)
        {
            if (DataManager.isLastEvent)
            {
                yield return new WaitForSeconds(Delay);
            }
            gameObject.transform.SetParent(rt);
        }
        IEnumerator ResetScaleParentCoroutine(float Delay)
        {
            if (DataManager.isLastEvent)
            {
                yield return new WaitForSeconds(Delay);
            }
            transform.localScale = new Vector3(scale_base, scale_base, 1f);
        }
        /// <summary>
        /// Nothing happens outside the last event. The spin uses scale_base, 1.2 s, as its
        /// duration, and the scale grows to 1.5 over 1.5 s, then returns to 1 over 0.5 s.
        /// </summary>
        public void CardWinnerAnimation()
        {
            if (DataManager.isLastEvent)
            {
                // Set before the coroutine starts, so the chain spawns three effects.
                NbCardAnimation = 3;
                StartCoroutine(CardWinnerAnimationCoroutine());
                LeanTween.scale(gameObject, new Vector3(1.5f, 1.5f, 1f), 1.5f).setEase(LeanTweenType.easeOutQuad)
                    .setOnComplete(() =>
                    {
                        LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.5f).setEase(LeanTweenType.easeOutQuad);
                    });
                LeanTween.rotate(gameObject.GetComponent<RectTransform>(), 360f, scale_base).setEase(LeanTweenType.easeOutQuad);
            }
        }

        IEnumerator CardWinnerAnimationCoroutine(float Delay = 0.1f)
        {
            if (DataManager.isLastEvent)
            {
                yield return new WaitForSeconds(Delay);
                GameObject Obj = Instantiate(GO_AnimatedWinnerCardPrefab);
                // worldPositionStays false keeps the prefab's own local layout relative to the
                // card.
                Obj.transform.SetParent(this.gameObject.transform, false);
                Destroy(Obj, 1f);
                // Trace: 3→2 continue, 2→1 continue, 1→0 stop. Each effect is destroyed 1 s after
                // it spawns.
                NbCardAnimation--;
                if (NbCardAnimation > 0)
                {
                    StartCoroutine(CardWinnerAnimationCoroutine(0.1f));
                }
            }
        }

        /// <summary>
        /// Uses the faster delay outside the last event, but SetLocalPosition places the card at
        /// once there anyway. HandPosition stores the target's world point right away, before any
        /// tween ends.
        /// </summary>
        public void SetHandPosition(Vector3 v3, LeanTweenType ease)
        {
            float Delay = DataManager.isLastEvent ? DataManager.TransitionDelay : DataManager.FastTransitionDelay;
            SetLocalPosition(v3.x, v3.y, v3.z, Delay, ease);
            HandPosition = base.transform.parent.TransformPoint(v3);
        }

        /// <summary>
        /// Acts only in hand and only after SetHandPosition has stored a non-zero HandPosition. A
        /// selected card is raised to anchored y 30, and any other card goes to 0.
        /// </summary>
        public void SetSelectedPosition()
        {
            if (DataManager.isLastEvent)
            {
                float Delay = 0.3f;
                // A hand card at world origin also fails this check and is never raised.
                if (state == "hand" && HandPosition != Vector3.zero)
                {
                    try
                    {
                        LeanTween.moveY(gameObject.GetComponent<RectTransform>(),
                            isSelectedCard ? 30 : 0, Delay).setEase(LeanTweenType.easeOutBounce);
                    }
                    catch
                    {
                        ;
                    }
                }
            }
            else if (state == "hand" && HandPosition != Vector3.zero)
            {
                // Without animation the card is set at once where the tween above ends.
                RectTransform rt = gameObject.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, isSelectedCard ? 30 : 0);
            }
        }
 
        /// <summary>
        /// The floating text repeats a random 1 to 7 times, rises 2 units from the card, and the
        /// screenshot follows 3 s later.
        /// </summary>
        public void onDebugButtonClicked()
        {
            Vector3 v3 = gameObject.transform.position;
            Log.w(strCardDebug, 6);
            Overlay.FlottingText(Log.GetTime(":") + "\n" + strCardDebug,
                UnityEngine.Random.Range(1, 8),                             // nb echo
                v3,                                                         // fromPosition
                new Vector3(v3.x, v3.y + 2f, v3.z),                         // toPosition
                32,                                                         // Fontsize
                10);                                                        // Linewitdth;
            StartCoroutine(ScreenCaptureShotCoroutine(3));
        }
        private IEnumerator ScreenCaptureShotCoroutine(float Delay = 3f)
        {
            yield return new WaitForSeconds(Delay);
            ScreenShot.Instance.ScreenCaptureShot();
        }
    }
}
