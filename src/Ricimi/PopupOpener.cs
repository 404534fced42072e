using UnityEngine;
using UnityEngine.UI;

namespace Ricimi
{
    // This is a simple class that can be used to open popups. It holds a reference to 
    // the popup prefab that will be instantiated into the current scene and a reference
    // to the current canvas.
    public class PopupOpener : MonoBehaviour
    {
        public GameObject popupPrefab;

        protected Canvas m_canvas;

        // Use this for initialization
        protected void Start()
        {
            // Looks up an object named Canvas once; OpenPopup called before Start runs has no
            // canvas.
            m_canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        }

        public virtual void OpenPopup()
        {
            // Instantiate popup prefab
            var popupObj = Instantiate(popupPrefab) as GameObject;
            popupObj.SetActive(true);
            var rect = popupObj.transform;
            rect.localScale = Vector3.zero;
            // Passing false keeps the zero local scale set above instead of adjusting it to the
            // canvas.
            rect.SetParent(m_canvas.transform, false);

            // Call open method
            popupObj.GetComponent<Popup>().Open();
        }
    }
}
