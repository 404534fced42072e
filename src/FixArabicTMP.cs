using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;
using TMPro;
using ArabicSupport.ExtensionMethods;

public class FixArabicTMP : MonoBehaviour
{
    public string text;                                                         //normal text is here
    public bool tashkeel = true;                                                //should it display trashkeel or not!!!!
    public bool hinduNumbers;

    /// <summary>
    /// Runs once at start and needs a TextMesh Pro text on this object; later changes to text are
    /// not reshaped.
    /// </summary>
    void Start()
    {
        gameObject.GetComponent<TMP_Text>().text = ArabicFixer.Fix(text, tashkeel, hinduNumbers);  //new rtl text
    }

    void Update()
    {
    }
}
