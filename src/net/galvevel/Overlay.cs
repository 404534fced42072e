/*
 * Shows short-lived UI effects on the scene object named Canvas: queued floating text messages,
 * text that drifts between two points, images or arbitrary prefabs that fly to a target and can
 * burst into particles, and random particle scatters. Show and Error do not display anything
 * themselves; they append a record to a static queue. The Update of the live Overlay instance
 * takes the oldest record at most once every quarter second and hands it to OverlayText. The other
 * helpers act at once. OverlayText, FlottingText and FlottingGO cut their duration to one second
 * while DataManager.isDoingEvent is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace net.galvevel {
    // The Overlay component displays floating text or image overlays

    public class Overlay : MonoBehaviour {
        /// <summary>
        /// Holds the arguments for one later OverlayText call; Show and Error fill every field so
        /// Update can replay the record unchanged.
        /// </summary>
        public struct OverlayStruct {
            public string Message; // texte a afficher
            public int TypeOverlay; //1-2 prefab
            public int TextColor; //0-18 couleur du texte
            public int TypeAnimation; // 1-2  défini le type d'animation
            public int fontSize;
            public int Delay; // secondes de temps d'affichage (durée)
            public float JumpHeight;
            /// <summary>
            /// When true, X and Y are added to the position the prefab has after parenting; when
            /// false they become the position itself.
            /// </summary>
            public bool isRelatifPosition;
            public float X;
            public float Y;
        }

        /// <summary>
        /// Awake sets this, and OverlayText and OLog read it, so an Overlay component must have
        /// woken before they run.
        /// </summary>
        public static Overlay Instance = null;
        /// <summary>
        /// OverlayText replaces this with the Canvas object on each call, so after any queued
        /// overlay has been shown, OLog starts its text from the Canvas position.
        /// </summary>
        public GameObject GO_OverlayFrom;
        public GameObject GO_OverlayTo;

        /// <summary>
        /// Seconds since the last dequeue; starting at 1 lets the first queued message appear on
        /// the first frame instead of after a quarter second.
        /// </summary>
        private float delai = 1;

        /// <summary>
        /// Static, so Show and Error can enqueue without going through the instance; index 0 is the
        /// oldest record.
        /// </summary>
        private static List<OverlayStruct> OverlayList = new List<OverlayStruct>();

        void Awake() {

            Instance = this;
        }

        void Start() { }

        void Update() {

            delai += Time.deltaTime;

            // Spaces out bursts: three Show calls in one frame appear roughly 0.25 s apart rather
            // than stacked in the same frame.
            if (OverlayList.Count > 0 && delai > 0.25f) {
                OverlayStruct obj = OverlayList[0];
                OverlayText(obj.Message, obj.TextColor, obj.TypeOverlay, obj.TypeAnimation, obj.fontSize, obj.Delay, obj.JumpHeight, obj.isRelatifPosition, obj.X, obj.Y);
                OverlayList.RemoveAt(0);
                // Resetting to 0 rather than subtracting 0.25 measures the next interval from this
                // frame.
                delai = 0;
            }
        }

        /// <summary>
        /// Only TypeOverlay 1 creates anything. The prefab is loaded from Resources and given the
        /// text, size and DataManager2 colour, then positioned, animated according to TypeAnimation
        /// and destroyed after Delay seconds.
        /// </summary>
        public static void OverlayText(string Message, int TextColor = 0, int TypeOverlay = 1, int TypeAnimation = 1, int fontSize = 30, int Delay = 3, float JumpHeight = 800.0f, bool isRelatifPosition = true, float X = 0, float Y = 0) {
            GameObject OverlayObject;

            Instance.GO_OverlayFrom = GameObject.Find("Canvas");

            if (TypeOverlay == 1) {


                GameObject PRE_Overlay = (GameObject)Resources.Load("Prefabs/OverlayText1", typeof(GameObject));
                OverlayObject = GameObject.Instantiate(PRE_Overlay);
                // Passing false keeps the prefab's local layout under the canvas, and the relative
                // offset below is added to that resulting position.
                OverlayObject.transform.SetParent(Instance.GO_OverlayFrom.transform, false);
                OverlayObject.transform.Find("Text").gameObject.GetComponent<Text>().text = Message;
                OverlayObject.transform.Find("Text").gameObject.GetComponent<Text>().fontSize = fontSize;
                OverlayObject.transform.Find("Text").gameObject.GetComponent<Text>().color = DataManager2.GetColor(TextColor);


                Vector3 v3 = new Vector3(X, Y, 0);
                OverlayObject.transform.position = (isRelatifPosition) ? OverlayObject.transform.position + v3 : v3;

                // Applied before the tweens and Destroy so that both use the shortened time.
                if (DataManager.isDoingEvent)
                    Delay = 1;

                // Delay / 2 is integer division: with the default Delay of 3, the rise and the
                // return each last 1 s while the object is destroyed at 3 s; with Delay 1, each
                // leg gets 0 s.
                if (TypeAnimation == 1) {
                    LeanTween.moveY(OverlayObject.GetComponent<RectTransform>(), JumpHeight, Delay / 2)
                    .setEase(LeanTweenType.easeInBounce)
                    .setOnComplete(() => {
                        // The return move starts only when the rise completes and targets
                        // -JumpHeight.
                        LeanTween.moveY(OverlayObject.GetComponent<RectTransform>(), -JumpHeight, Delay / 2).setEase(LeanTweenType.easeOutBounce);
                    });
                }

                // A single eased rise over the whole lifetime, so the text is destroyed just as
                // the move ends.
                if (TypeAnimation == 2) {
                    LeanTween.moveY(OverlayObject.GetComponent<RectTransform>(), JumpHeight, Delay).setEase(LeanTweenType.easeInSine);
                }

                Destroy(OverlayObject, Delay);
            }
        }

        /// <summary>
        /// Does nothing unless DataManager.isLastEvent is set. It spawns the circle prefab at
        /// DepartV3, then grows it to 1.5 scale while moving it to ArriveV3 over Delay seconds. It
        /// destroys the object at the same moment the move ends.
        /// </summary>
        public static void FlottingText(string Message, int TextColor, Vector3 DepartV3 , Vector3 ArriveV3, int fontSize = 30, int Delay = 3){
            GameObject canvas = GameObject.Find("Canvas");
            if (!DataManager.isLastEvent)
                return;
            GameObject PRE_Overlay = (GameObject)Resources.Load("Prefabs/OverlayCircle", typeof(GameObject));

              GameObject GO_OverlayCircle = (GameObject)Instantiate(PRE_Overlay);
              GO_OverlayCircle.transform.SetParent(canvas.transform, false);
              GO_OverlayCircle.transform.position = DepartV3;
              GO_OverlayCircle.transform.Find("Text").gameObject.GetComponent<Text>().text = Message;
              GO_OverlayCircle.transform.Find("Text").gameObject.GetComponent<Text>().fontSize = fontSize;
              GO_OverlayCircle.transform.Find("Text").gameObject.GetComponent<Text>().color = DataManager2.GetColor(TextColor);

              if (DataManager.isDoingEvent)
                  Delay = 1;

              LeanTween.scale(GO_OverlayCircle, new Vector3(1.5f,1.5f,1.0f), Delay).setEase(LeanTweenType.easeOutQuad);
              LeanTween.move(GO_OverlayCircle, ArriveV3, Delay).setEase(LeanTweenType.easeInSine);

              Destroy(GO_OverlayCircle, Delay);

        }


        /// <summary>
        /// Unlike the text helpers, this one does not shorten its duration while
        /// DataManager.isDoingEvent is set.
        /// </summary>
        public static void FlottingImage(Sprite img, Vector3 DepartV3 , Vector3 ArriveV3, Vector3 size, int Delay, GameObject PrefabParticles){

            GameObject GO_Particles = null;
            GameObject canvas = GameObject.Find("Canvas");
            GameObject PRE_Overlay = (GameObject)Resources.Load("Prefabs/OverlayImage1", typeof(GameObject));
            GameObject GO_OverlayCircle = (GameObject)Instantiate(PRE_Overlay);
            GO_OverlayCircle.transform.SetParent(canvas.transform, false);

            GO_OverlayCircle.transform.position = DepartV3;
            GO_OverlayCircle.GetComponent<Image>().sprite = img;

            // The integer Random.Range excludes its upper bound, so a Delay of 3 becomes 2, 3 or 4
            // seconds.
            Delay = UnityEngine.Random.Range(Delay - 1, Delay + 2);

            LeanTween.scale(GO_OverlayCircle, new Vector3(1.5f,1.5f,1.0f), Delay).setEase(LeanTweenType.easeOutQuad);
            LeanTween.move(GO_OverlayCircle, ArriveV3, Delay)
                .setEase(LeanTweenType.easeInSine)
                .setOnComplete(() => {

                // Uses Unity's object truth test, so the sound 16 and the particles occur only
                // when a live particle prefab was passed.
                if (PrefabParticles) {
                    SoundManager.Instance.play(16);
                    GO_Particles = (GameObject)Instantiate(PrefabParticles);
                    GO_Particles.transform.SetParent(canvas.transform, false);
                    GO_Particles.transform.position = ArriveV3;
                    // Integer half of the randomized Delay; for example 3 gives a 1-second
                    // particle lifetime.
                    Destroy(GO_Particles, Delay/2);
                  }
                });

              Destroy(GO_OverlayCircle, Delay);

        }


        /// <summary>
        /// Same flight as FlottingImage but with any prefab, a 2x scale target, a sound chosen by
        /// the caller and a fixed 3-second particle lifetime.
        /// </summary>
        public static void FlottingGO(GameObject GO_prefab, Vector3 DepartV3 , Vector3 ArriveV3, Vector3 size , float Delay, GameObject PrefabParticles, int ParticleSound){

            GameObject GO_Particles = null;
            GameObject canvas = GameObject.Find("Canvas");

            GameObject GO_OverlayCircle = (GameObject)Instantiate(GO_prefab);
            GO_OverlayCircle.transform.SetParent(canvas.transform, false);
            GO_OverlayCircle.transform.position = DepartV3;

            // Delay is a float here, so the float Random.Range applies and includes its upper
            // bound: Delay 3 gives any value from 2 to 5.
            if (DataManager.isDoingEvent)
                Delay = 1;
            else
                Delay = UnityEngine.Random.Range(Delay-1, Delay+2);


            LeanTween.scale(GO_OverlayCircle, new Vector3(2f,2f,1.0f), Delay).setEase(LeanTweenType.easeOutQuad);
            LeanTween.move(GO_OverlayCircle, ArriveV3, Delay).setEase(LeanTweenType.easeInSine)
                .setOnComplete(()=>{
                    if (PrefabParticles) {
                        SoundManager.Instance.play(ParticleSound);
                        GO_Particles = (GameObject)Instantiate(PrefabParticles);
                        GO_Particles.transform.SetParent(canvas.transform, false);
                        GO_Particles.transform.position = ArriveV3;
                        Destroy(GO_Particles, 3);
                    }
                });

            // The extra 0.2 s keeps the object alive slightly past the end of the move tween.
            Destroy(GO_OverlayCircle, Delay+0.2f);
        }

// anime des particles sur place
     public static void AnimateParticles(GameObject GO_OverlayFrom, GameObject PrefabParticles, Vector3 v3, int Delay, int Repetition){
         List<GameObject> GO_Particles = new List<GameObject>();

         // Each repetition spawns one particle under GO_OverlayFrom. It moves the particle over
         // one second to a point offset from v3 by -10 to 9 on both x and y, since the integer
         // Range excludes 10.
         for (int i = 0; i < Repetition; i++) {
           Vector3 rand = new Vector3(v3.x + UnityEngine.Random.Range(-10, 10),
                                     v3.y + UnityEngine.Random.Range(-10, 10),
                                     v3.z);

           GameObject GO_Particle = (GameObject)Instantiate(PrefabParticles);
           GO_Particle.transform.SetParent(GO_OverlayFrom.transform, false);

           LeanTween.move(GO_Particle, rand, 1f).setEase(LeanTweenType.easeInSine);
           // The integer Range(-1, 1) yields -1 or 0, so each particle lives either Delay-1 or
           // Delay seconds.
           Destroy(GO_Particle, Delay+UnityEngine.Random.Range(-1, 1));
         }
     }


        ////// API ///


        public static void Show(string Message, int TextColor = 3, int TypeOverlay = 1, int TypeAnimation = 2, int fontSize = 42, int Delay = 3, float JumpHeight = 200.0f, bool isRelatifPosition = true, float X = 0, float Y = 0) {
            // TextColor:
            // 0 white
            // 1 blue
            // 2 orange
            // 3 red
            // 4 green
            // 5 purple

            // TypeOverlay
            // 1 text flottantef

            if (!DataManager.isLastEvent)
                return;

            // A local struct must have every field assigned before it can be added to the list.
            OverlayStruct overlayStruct;
            overlayStruct.Message = Message;
            overlayStruct.TextColor = TextColor;
            overlayStruct.TypeOverlay = TypeOverlay;
            overlayStruct.TypeAnimation = TypeAnimation;
            overlayStruct.fontSize = fontSize;
            overlayStruct.Delay = Delay;
            overlayStruct.JumpHeight = JumpHeight;
            overlayStruct.isRelatifPosition = isRelatifPosition;
            overlayStruct.X = X;
            overlayStruct.Y = Y;

            // Display waits for Update, so nothing appears until an Overlay instance is running.
            OverlayList.Add(overlayStruct);

        }

        /// <summary>
        /// Writes the message to the log. If DataManager.isLastEvent is set, it also flies the text
        /// from GO_OverlayFrom to GO_OverlayTo with a random colour index from 1 to 7 and a
        /// lifetime of 5 to 9 seconds.
        /// </summary>
        public static void OLog(string Message, int color = 1) {
            Log.w(Message, color);
            FlottingText(Message, UnityEngine.Random.Range(1, 8), Instance.GO_OverlayFrom.transform.position, Instance.GO_OverlayTo.transform.position, 40, UnityEngine.Random.Range(5, 10));
        }

        /// <summary>
        /// Unlike Show, this queues the message whatever DataManager.isLastEvent says, and uses
        /// colour 5, a higher jump and a 5-second lifetime.
        /// </summary>
        public static void Error(string Message) {
            OverlayStruct overlayStruct;
            overlayStruct.Message = Message;
            overlayStruct.TextColor = 5; // purple
            overlayStruct.TypeOverlay = 1;
            overlayStruct.TypeAnimation = 2;
            overlayStruct.fontSize = 30;
            overlayStruct.Delay = 5;
            overlayStruct.JumpHeight = 1000;
            overlayStruct.isRelatifPosition = true;
            overlayStruct.X = 0;
            overlayStruct.Y = 0;

            Log.w("Error: " + Message, 5);
            OverlayList.Add(overlayStruct);
        }
    }
}
