using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;
using TMPro;
using ArabicSupport.ExtensionMethods;

public class FixArabicText : MonoBehaviour
{
    public string text;                                                         //normal text is here
    public bool tashkeel = true;                                                //should it display trashkeel or not!!!!
    public bool hinduNumbers;

    /// <summary>
    /// Shaped once at start, so later edits to text are not reapplied; needs a Text on this object.
    /// </summary>
    void Start()
    {
        gameObject.GetComponent<Text>().text = ArabicFixer.Fix(text, tashkeel, hinduNumbers);  //new rtl text
    }

    void Update()
    {
    }
}
