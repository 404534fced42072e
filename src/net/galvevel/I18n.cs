/*
 * Holds the translation table used by the UI text. LoadLanguage fills Fields from the Resources
 * text asset I18n/Traduction for the language in ProfileManager, and Translate looks strings up in
 * it. For Arabic, Translate shapes the result with ArabicFixer, and for every language it wraps
 * card suit symbols in rich-text color tags. On a miss it returns the source text marked with "
 * **" and records it through ToTranslate. LoadLanguage has to run before Translate can find
 * anything.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ArabicSupport;
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;

namespace net.galvevel
{

class I18n
{
    /// <summary>
    /// Maps a source text, which is a key line in the resource file, to its translation in the
    /// loaded language. Its contents are replaced on each LoadLanguage.
    /// </summary>
    public static Dictionary<string, string> Fields { get; private set; }
    static I18n()
    {
    }

    public static void LoadLanguage()
    {
        
        if (Fields == null)
            Fields = new Dictionary<string, string>();

        // Cleared so that reloading for another language does not mix in keys from the previous
        // one.
        Fields.Clear();

        String lang = Get2LetterISOCodeFromSystemLanguage().ToUpper();

        // The code compared below is ProfileManager.language as stored, replacing the
        // system-derived value above. It must match the file's codes exactly in case, e.g. "FR".
        lang =  ProfileManager.language;    // DEBUG     
        Log.w("*** Load Language for " + lang, 5);

        UnityEngine.Object resfile = Resources.Load("I18n/Traduction");
        if (resfile == null)
        {
            Debug.LogError("*** File not found for I18n: Assets/Resources/I18n/Traduction.txt");
            return;
        }
        // Both Windows and Unix line endings are split, so the asset works whichever way it was
        // saved.
        string[] lines = (resfile as TextAsset).text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

        // Key line that the following code lines belong to; it stays set until the next
        // non-comment line without an '='.
        string curKeys = "";

        for (int line = 0; line < lines.Length; line++)
        {
            string l = lines[line];
            if (!string.IsNullOrWhiteSpace(l))
            {
                // Lines starting with '#' are comments, and blank lines were skipped above. A
                // block is a key line such as Hello followed by lines such as FR=Bonjour.
                if (!l.StartsWith("#"))
                {
                    String[] split = l.Split('=');

                    if (split.Length == 1)
                    {
                        // No '=' on this line assume this is a new translatable text
                        curKeys = l.Trim();
                    }
                    else if (split.Length >= 2)
                    {
                        // assume this is traduction
                        String key = split[0].Trim();     // "FR" for example
                        // The value is the raw line after its first three characters, which
                        // expects a two-letter code directly followed by '='. Later '=' signs stay
                        // in the text, e.g. "FR=a=b" gives "a=b".
                        String value = l.Substring(3);    // The translated  wolrd
                        if (key == lang)
                        {
                            try {
                                // Dictionary.Add throws on a repeated key, so the first
                                // translation for a key wins and later ones are only logged with
                                // their line index.
                                Fields.Add(curKeys, value);
                            }
                            catch
                            {
                                Debug.LogError("**** Traduction Error adding: line=" + line + "   key="+curKeys+"    valeur=" + value);
                            }
                        }
                    }
                }
            }
        }

        Log.w("LoadLanguage NbKey="+Fields.Count, 2);
    }

    public static string GetLanguage()
    {
        // Lower-case form of the system language code, e.g. "fr" on a French system.
        return Get2LetterISOCodeFromSystemLanguage().ToLower();
    }

    public static string Get2LetterISOCodeFromSystemLanguage()
    {

        SystemLanguage sl = Application.systemLanguage;

        // Languages not listed in the switch, and Unknown, fall back to "EN".
        string isolan = "EN";

        switch (sl)
        {
            case SystemLanguage.Afrikaans: isolan = "AF"; break;
            case SystemLanguage.Arabic: isolan = "AR"; break;
            case SystemLanguage.Basque: isolan = "EU"; break;
            case SystemLanguage.Belarusian: isolan = "BE"; break;
            case SystemLanguage.Bulgarian: isolan = "BG"; break;
            case SystemLanguage.Catalan: isolan = "CA"; break;
            case SystemLanguage.Chinese: isolan = "ZH"; break;
            case SystemLanguage.ChineseSimplified: isolan = "ZH"; break;
            case SystemLanguage.ChineseTraditional: isolan = "ZH"; break;
            case SystemLanguage.Czech: isolan = "CS"; break;
            case SystemLanguage.Danish: isolan = "DA"; break;
            case SystemLanguage.Dutch: isolan = "NL"; break;
            case SystemLanguage.English: isolan = "EN"; break;
            case SystemLanguage.Estonian: isolan = "ET"; break;
            case SystemLanguage.Faroese: isolan = "FO"; break;
            case SystemLanguage.Finnish: isolan = "FI"; break;
            case SystemLanguage.French: isolan = "FR"; break;
            case SystemLanguage.German: isolan = "DE"; break;
            case SystemLanguage.Greek: isolan = "EL"; break;
            case SystemLanguage.Hebrew: isolan = "IW"; break;
            case SystemLanguage.Hungarian: isolan = "HU"; break;
            case SystemLanguage.Icelandic: isolan = "IS"; break;
            case SystemLanguage.Indonesian: isolan = "IN"; break;
            case SystemLanguage.Italian: isolan = "IT"; break;
            case SystemLanguage.Japanese: isolan = "JA"; break;
            case SystemLanguage.Korean: isolan = "KO"; break;
            case SystemLanguage.Latvian: isolan = "LV"; break;
            case SystemLanguage.Lithuanian: isolan = "LT"; break;
            case SystemLanguage.Norwegian: isolan = "NO"; break;
            case SystemLanguage.Polish: isolan = "PL"; break;
            case SystemLanguage.Portuguese: isolan = "PT"; break;
            case SystemLanguage.Romanian: isolan = "RO"; break;
            case SystemLanguage.Russian: isolan = "RU"; break;
            case SystemLanguage.SerboCroatian: isolan = "SH"; break;
            case SystemLanguage.Slovak: isolan = "SK"; break;
            case SystemLanguage.Slovenian: isolan = "SL"; break;
            case SystemLanguage.Spanish: isolan = "ES"; break;
            case SystemLanguage.Swedish: isolan = "SV"; break;
            case SystemLanguage.Thai: isolan = "TH"; break;
            case SystemLanguage.Turkish: isolan = "TR"; break;
            case SystemLanguage.Ukrainian: isolan = "UK"; break;
            case SystemLanguage.Unknown: isolan = "EN"; break;
            case SystemLanguage.Vietnamese: isolan = "VI"; break;
        }
        return isolan;
    }

    // Debug
    public static string ArabicInverse(String s)
    {
        // Returns the characters in reverse order, e.g. "abc" becomes "cba".
        char[] charArray = s.ToCharArray();
        String reversedString = "";
        for (int i = s.Length - 1; i >= 0; i--)
        {
            reversedString += charArray[i].ToString();
        }
        return reversedString;
    }

    public static string Translate(string text)
    {
        string translatedValue = "";
        // Blank or whitespace-only input returns an empty string without touching Fields.
        if (text.Trim() == "")
            return "";

        try
        {

            // The check ignores case, so "AR" and "ar" both select Arabic shaping. The flags keep
            // tashkeel and leave digits as they are.
            if (ProfileManager.language.ToLower() == "ar")
            {
                translatedValue = ArabicFixer.Fix(Fields[text], true, false);
            }
            else
            {
                translatedValue = Fields[text];
            }

            // Heart and diamond symbols are wrapped in red and spade symbols in black, all at size
            // 45, as rich-text tags for the UI text.
            translatedValue = translatedValue.Replace("♥", "<size=45><color=red>♥</color></size>");
            translatedValue = translatedValue.Replace("♦", "<size=45><color=red>♦</color></size>");
            translatedValue = translatedValue.Replace("♠", "<size=45><color=black>♠</color></size>");
            return translatedValue;
        }
        catch (Exception)
        {
            // A key missing from Fields arrives here as an exception. With no language set, the
            // source text comes back unmarked and nothing is recorded.
            if (ProfileManager.language == "")
            {   // Pas de probleme de traduction si la langue n'a pas été définie 
                return text;
            }
            Log.w("*** Translate Error on:" + text, 6);

            // Misses are recorded as "<scene>:<text>", e.g. "Lobby:Play", so each untranslated
            // string can be traced to its screen.
            ToTranslate.Add(SceneManager.GetActiveScene().name + ":" + text);

            // The " **" suffix makes untranslated text visible on screen.
            return text + " **";
        }
    }

}
} // end namespace
