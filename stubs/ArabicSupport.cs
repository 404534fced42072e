// Small working replacement of ArabicSupport (ArabicFixer), not served by any registry; written
// from its callers (I18n, I18nTextTranslator(Tmp), ChatManager, MenuBar, FixArabicText(TMP)).
// Shapes Arabic letters into their Presentation Forms-B glyphs (with the lam-alef ligatures) and
// orders each line for a left-to-right renderer; text without Arabic letters is left as it is.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Letters U+0621..U+064A in Presentation Forms-B order: number of forms (1 = isolated
        // only, 2 = isolated/final, 4 = isolated/final/initial/medial); 0 = not in that block.
        private const string FormCounts = "1222242424" + "44442222" + "44444444" + "000000" + "4444444224";
        private static readonly Dictionary<char, char> FirstForm = new Dictionary<char, char>();
        private static readonly Dictionary<char, int> Forms = new Dictionary<char, int>();

        static ArabicFixer()
        {
            char next = '\uFE80';
            for (int i = 0; i < FormCounts.Length; i++)
            {
                int n = FormCounts[i] - '0';
                if (n == 0) continue;
                char letter = (char)(0x0621 + i);
                FirstForm[letter] = next;
                Forms[letter] = n;
                next = (char)(next + n);
            }
        }

        public static string Fix(string text, bool showTashkeel, bool useHinduNumbers)
        {
            if (string.IsNullOrEmpty(text)) return text;
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                bool cr = lines[i].EndsWith("\r");
                lines[i] = FixLine(cr ? lines[i].Substring(0, lines[i].Length - 1) : lines[i], showTashkeel, useHinduNumbers) + (cr ? "\r" : "");
            }
            return string.Join("\n", lines);
        }

        private static bool IsTashkeel(char c) => c >= '\u064B' && c <= '\u0652';
        private static bool IsArabic(char c) => (c >= '\u0600' && c <= '\u06FF') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
        private static bool IsAlef(char c) => c == '\u0622' || c == '\u0623' || c == '\u0625' || c == '\u0627';
        // Joins to the letter after it (dual-joining letters and tatweel).
        private static bool JoinsNext(char c) => c == '\u0640' || (Forms.TryGetValue(c, out int n) && n == 4);
        // Joins to the letter before it (every shaped letter but hamza, and tatweel).
        private static bool JoinsPrev(char c) => c == '\u0640' || (Forms.TryGetValue(c, out int n) && n >= 2);
        private static bool IsLtr(char c) => (char.IsLetterOrDigit(c) && !IsArabic(c)) || (c >= '\u0660' && c <= '\u0669');

        private static string FixLine(string line, bool showTashkeel, bool useHinduNumbers)
        {
            StringBuilder src = new StringBuilder(line.Length);
            bool hasArabic = false;
            foreach (char c in line)
            {
                if (!showTashkeel && IsTashkeel(c)) continue;
                if (useHinduNumbers && c >= '0' && c <= '9') src.Append((char)('\u0660' + (c - '0')));
                else src.Append(c);
                hasArabic |= Forms.ContainsKey(c);
            }
            string s = src.ToString();
            if (!hasArabic) return s;

            // Shaping, in logical order; tashkeel is transparent to joining.
            List<char> shaped = new List<char>(s.Length);
            char prev = '\0';  // last letter (not tashkeel) before this one
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (IsTashkeel(c))
                {
                    shaped.Add(c);
                    continue;
                }
                int j = i + 1;
                while (j < s.Length && IsTashkeel(s[j])) j++;
                char next = j < s.Length ? s[j] : '\0';
                bool joinPrev = JoinsNext(prev) && JoinsPrev(c);
                if (c == '\u0644' && IsAlef(next))
                {
                    int lig = next == '\u0622' ? 0xFEF5 : next == '\u0623' ? 0xFEF7 : next == '\u0625' ? 0xFEF9 : 0xFEFB;
                    shaped.Add((char)(lig + (joinPrev ? 1 : 0)));
                    for (int k = i + 1; k < j; k++) shaped.Add(s[k]);  // tashkeel between lam and alef
                    prev = next;
                    i = j;
                    continue;
                }
                if (Forms.TryGetValue(c, out int forms))
                {
                    bool joinNext = forms == 4 && JoinsPrev(next);
                    int form = joinPrev && joinNext ? 3 : joinNext ? 2 : joinPrev ? 1 : 0;
                    shaped.Add((char)(FirstForm[c] + (forms == 1 ? 0 : form)));
                }
                else
                {
                    shaped.Add(c);
                }
                prev = c;
            }

            // Right-to-left line: reverse it, marks stay after their letter, then put back the
            // left-to-right runs (Latin words, numbers, with the spaces/punctuation between them)
            // and mirror the brackets outside them.
            List<char> outp = new List<char>(shaped.Count);
            for (int i = shaped.Count - 1; i >= 0; i--)
            {
                int start = i;
                while (start > 0 && IsTashkeel(shaped[start])) start--;
                if (start < i && !IsTashkeel(shaped[start]))
                {
                    for (int k = start; k <= i; k++) outp.Add(shaped[k]);  // letter then its marks
                    i = start;
                }
                else
                {
                    outp.Add(shaped[i]);
                }
            }
            for (int i = 0; i < outp.Count; i++)
            {
                if (!IsLtr(outp[i]))
                {
                    outp[i] = Mirror(outp[i]);
                    continue;
                }
                int end = i, k = i;
                while (k < outp.Count && (!IsArabic(outp[k]) || IsLtr(outp[k])))
                {
                    if (IsLtr(outp[k])) end = k;
                    k++;
                }
                outp.Reverse(i, end - i + 1);
                i = end;
            }
            return new string(outp.ToArray());
        }

        private static char Mirror(char c)
        {
            switch (c)
            {
                case '(': return ')';
                case ')': return '(';
                case '[': return ']';
                case ']': return '[';
                case '{': return '}';
                case '}': return '{';
                case '<': return '>';
                case '>': return '<';
                default: return c;
            }
        }
    }

    namespace ExtensionMethods
    {
        // Imported by FixArabicText/FixArabicTMP; none of its members is used.
        public static class ArabicExtensions
        {
        }
    }
}
