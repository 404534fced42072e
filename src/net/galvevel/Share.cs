/*
 * Shares localized text through the Android share sheet. Start loads the title, subject and body
 * from I18n and keeps the object active only on Android. ShareText then hands these strings to the
 * routine for the current platform. Start must run before ShareText, because the three strings are
 * filled only there.
 */
using UnityEngine;
using static UnityEngine.UI.Image;

namespace net.galvevel
{
    public class Share : MonoBehaviour
    {
        private string title;
        private string Suject;
        private string content;

        void Start()
        {

            title = I18n.Translate("SHARE1");
            Suject = I18n.Translate("SHARE2");
            content = I18n.Translate("SHARE3");

            if (Application.platform == RuntimePlatform.Android)
            {
                this.gameObject.SetActive(true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        public void ShareText()
        {
            // Only Android and iPhone players are dispatched; other mobile platforms do nothing
            // and non-mobile platforms log an error.
            if (Application.isMobilePlatform)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    ShareOnAndroid();
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    ShareOnIOS();
                }
            }
            else
            {
                Debug.LogError("La fonction de partage n'est pas prise en charge sur cette plateforme.");
            }
        }

        // Android's share sheet: a text intent (subject and content) in a chooser titled title
        private void ShareOnAndroid()
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            // Each Intent setter returns the intent itself, hence the typed Call whose result is
            // discarded.
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), Suject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), content);

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            // createChooser wraps the intent so the user picks the receiving app, and the chooser
            // is started from the UnityPlayer's current activity.
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, title);
            currentActivity.Call("startActivity", chooser);
        }

        private void ShareOnIOS()
        {
            Log.w("");
        }
    }
}
