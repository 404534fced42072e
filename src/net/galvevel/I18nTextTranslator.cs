/*
 * Translates the Text component on the same object once, in Start, using its current text as the
 * key. For Arabic it reads I18n.Fields directly and shapes the result with this component's
 * tashkeel and hinduNumbers flags. For other languages it defers to I18n.Translate. Text set after
 * Start is not translated.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace net.galvevel 
{
    public class I18nTextTranslator : MonoBehaviour {

        /// <summary>
        /// Passed to ArabicFixer.Fix only when the language is exactly "AR"; each component sets it
        /// on its own.
        /// </summary>
        public bool hinduNumbers;
        public bool tashkeel = true;

        void Start()
        {
            Text text = GetComponent<Text>();
            if (text != null)
            {
                // Specific tratement for ARABE
                if (ProfileManager.language == "AR")
                {
                    String translatedValue;
                    String txt = text.text;
                    // Get Translation
                    try
                    {
                        // A missing key falls back to the source text, which is still shaped
                        // below. Unlike I18n.Translate, this path adds no " **" marker and records
                        // nothing.
                        translatedValue = I18n.Fields[txt]; 
                    }
                    catch
                    {
                        Log.w("AR Tranlaste error on: " + txt, 5);
                        translatedValue = txt;
                    }

                    // Reversal translated string
                    String value = ArabicSupport.ArabicFixer.Fix(translatedValue, tashkeel, hinduNumbers);
                    text.text = value;
                }
                else
                {
                    text.text = I18n.Translate(text.text);
                }
            }
        }

        // DEBUG
        private String ArabicInverse(String s)
        {
            char[] charArray = s.ToCharArray();
            String reversedString = "";
            for (int i = s.Length - 1; i >= 0; i--)
            {
                reversedString += charArray[i].ToString();
            }
            return reversedString;
        }
        // DEBUG



        void Update()
        {

        }
    }
} // end namespace
