using UnityEngine;
using UnityEngine.EventSystems;

namespace Ricimi
{
    // Simple tooltip class that's made to work with the EventSystem. It allows to
    // show/hide a tooltip when the pointer is over the 
    // gameobject that has this component attached to it.
    public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public GameObject tooltip;
        public float fadeTime = 0.1f;

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            // Enter and exit events that report any button other than Left are ignored.
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (tooltip != null)
            {
                // The tooltip needs a CanvasGroup. Running fades are not stopped, so a quick enter
                // and exit animate the same alpha together.
                StartCoroutine(Utils.FadeIn(tooltip.GetComponent<CanvasGroup>(), 1.0f, fadeTime));
            }
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (tooltip != null)
            {
                StartCoroutine(Utils.FadeOut(tooltip.GetComponent<CanvasGroup>(), 0.0f, fadeTime));
            }
        }
    }
}
