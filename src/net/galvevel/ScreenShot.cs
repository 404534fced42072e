/*
 * Saves screenshots as numbered PNG files under ScreenShots, choosing the first number not yet
 * used for the current language and screen size; OnGUI only logs presses of S.
 */
using System;
using System.IO;
using UnityEngine;


namespace net.galvevel
{
    public class ScreenShot : MonoBehaviour
    {


        public static ScreenShot Instance;
        private int screenshotCount = 1;


        void Awake() {
            Instance = this;
        }

        // Use this for initialization
        void Start(){}

        // Update is called once per frame
        void Update(){}

        void OnGUI(){
            Event e = Event.current;
            if (e.Equals(Event.KeyboardEvent(KeyCode.S.ToString())))
            {
                Debug.Log("S key is pressed.");
            }
        }

         private string GetFileName(){

            // For example, language en at 1920x1080 with count 2 gives
            // ScreenShots/en_1920X1080_2.png.
            return "ScreenShots/" + ProfileManager.language + "_"  + Screen.width.ToString() + "X" + Screen.height.ToString()
            + string.Format("_{0}", screenshotCount) + ".png" ;
        }


         public void ScreenCaptureShot()
         {
             // Restarts at 1 on each call and counts upward, so if _1 and _2 exist the capture is
             // written as _3.
             screenshotCount = 1;
             string FileName = GetFileName();
             while (File.Exists(FileName)){
                 screenshotCount +=1;
                 FileName =  GetFileName();
             }
             Log.w("ScreenShot " + FileName, 6);

             ScreenCapture.CaptureScreenshot(FileName);
         }


    }
}
