using net.galvevel;
using UnityEngine;

/// <summary>
/// Resizes a list container so its height equals the sum of its children's heights.
/// </summary>
public class MenuListContainer : MonoBehaviour
{
    private RectTransform containerRectTransform;

    void Awake()
    {
        containerRectTransform = GetComponent<RectTransform>(); // مرجع إلى RectTransform الخاصة بالحاوية
    }

    /// <summary>
    /// Only the height is changed; width keeps its current sizeDelta.
    /// </summary>
    void UpdateContainerSize()
    {
        // احسب ارتفاع العناصر
        float totalHeight = GetContentHeight();

        // اضبط ارتفاع الحاوية ليتناسب مع ارتفاع العناصر
        Vector2 size = containerRectTransform.sizeDelta;
        size.y = totalHeight;
        containerRectTransform.sizeDelta = size;
    }

    // حساب ارتفاع العناصر داخل الحاوية
    float GetContentHeight()
    {
        // Spacing, padding and inactive state are not taken into account. Every child's rect
        // height is added, so three children 100 high give 300.
        float totalHeight = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            // A child without a RectTransform yields null and throws here.
            RectTransform childRect = transform.GetChild(i).GetComponent<RectTransform>();
            totalHeight += childRect.rect.height; // اضافة ارتفاع العنصر الفرعي
        }
        return totalHeight;
    }

    // دالة لتغيير حجم الحاوية بعد إضافة أو حذف عناصر
    public void AdjustContainerSize()
    {
        UpdateContainerSize();
    }
}
