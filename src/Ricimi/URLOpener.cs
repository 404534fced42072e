using UnityEngine;

namespace Ricimi
{
    // Small script that can be used for opening urls.
    public class URLOpener : MonoBehaviour
    {
        public string URL;

        public void OpenURL()
        {
            // URL goes to Application.OpenURL unchanged, with no check.
            Application.OpenURL(URL);
        }
    }
}
