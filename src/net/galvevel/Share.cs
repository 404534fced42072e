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

        private void ShareOnAndroid()
        {
        }

        private void ShareOnIOS()
        {
            Log.w("");
        }
    }
}
