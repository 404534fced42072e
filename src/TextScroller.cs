using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls a Text horizontally at scrollSpeed units per second and wraps it around once its full
/// preferred width has gone past.
/// </summary>
public class TextScroller : MonoBehaviour
{
    public Text displayText; // المكون Text الذي سيعرض النص
    public float scrollSpeed = 50f; // سرعة التمرير
    public string message; // النص الذي سيُعرض

    private float currentScrollPosition;

    void Start()
    {
        displayText.text = message; // تعيين النص إلى المكون
    }

    void Update()
    {
        // زيادة الموضع الأفقي للنص بناءً على السرعة
        currentScrollPosition += scrollSpeed * Time.deltaTime;
        if (currentScrollPosition > displayText.preferredWidth)
        {
            // Restarting one rect width to the left brings the text back in from the left side.
            currentScrollPosition = -displayText.rectTransform.rect.width; // إعادة التمرير من جديد بعد انتهاء النص
        }

        displayText.rectTransform.localPosition = new Vector3(currentScrollPosition, displayText.rectTransform.localPosition.y, displayText.rectTransform.localPosition.z);
    }
}
