/*
 * Gives a TextMeshProUGUI component the same one-shot translation as I18nTextTranslator, but
 * matches the language regardless of case. Any failure, such as an Arabic key missing from
 * I18n.Fields, is logged and leaves the text as it was.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ArabicSupport;

namespace net.galvevel
{

public class I18nTextTranslatorTMP : MonoBehaviour {

    public bool hinduNumbers;
    public bool tashkeel = true;

    void Start() {

        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        if (text == null) {
            return;
        }

        try
        {
            // Specific treatment for ARABIC
            if (ProfileManager.language.ToLower() == "ar")
            {
                String txt = text.text;
                // There is no fallback here: a missing key throws, and the catch below keeps the
                // original text.
                String value = ArabicFixer.Fix(I18n.Fields[txt], tashkeel, hinduNumbers);
                text.text = value;      
            }
            else
            {
                text.text = I18n.Translate(text.text);
            }
        }
        catch( Exception e)
        {
            Log.w("Err Traduction "+ text.text + ": "+e, 5);     
        }
    }

    // DEBUG
    private String ArabicInverse(String s)
    {
        // Reverses character order, e.g. "ab" becomes "ba".
        char[] charArray = s.ToCharArray();
        String reversedString = "";
        for (int i = s.Length - 1; i >= 0; i--)
        {
            reversedString += charArray[i].ToString();
        }
        return reversedString;
    }
    // DEBUG

    void Update() {
    }

} // end of class TranslatorTMP
} // end namespace
