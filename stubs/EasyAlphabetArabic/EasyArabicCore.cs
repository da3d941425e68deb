// Stands in for Easy Alphabet Arabic (EasyArabicCore): makes Arabic text fit for a UI Text that
// neither joins letters nor lays out right to left. Each letter becomes its contextual
// presentation form (isolated, final, initial or medial; lam-alef as its ligature), and each line is
// reversed, runs of Latin letters and digits keeping their own order. The lines are the text's own:
// there are no font metrics here to wrap by width.
using System.Text;
using UnityEngine.UI;

namespace EasyAlphabetArabic
{
    public static class EasyArabicCore
    {
        // The first presentation form of each letter from U+0621 to U+064A (0 for none) and how many
        // forms it has: 1 (hamza), 2 (joins to the right only) or 4 (joins both ways).
        static readonly int[] FirstForm = new int[0x64B - 0x621];
        static readonly int[] FormCount = new int[0x64B - 0x621];

        static EasyArabicCore()
        {
            int next = 0xFE80;
            for (int c = 0x621; c <= 0x64A; c++)
            {
                if (c >= 0x63B && c <= 0x640)
                {
                    continue;
                }
                int count = c == 0x621 ? 1 : RightJoiningOnly(c) ? 2 : 4;
                FirstForm[c - 0x621] = next;
                FormCount[c - 0x621] = count;
                next += count;
            }
        }

        static bool RightJoiningOnly(int c)
        {
            return c >= 0x622 && c <= 0x625 || c == 0x627 || c == 0x629 || c >= 0x62F && c <= 0x632 || c == 0x648 || c == 0x649;
        }

        static bool IsLetter(char c)
        {
            return c >= 0x621 && c <= 0x64A && FirstForm[c - 0x621] != 0 || c == 0x640;
        }

        // Whether the letter joins the letter after it.
        static bool JoinsForward(char c)
        {
            return c == 0x640 || IsLetter(c) && FormCount[c - 0x621] == 4;
        }

        public static string CorrectWithLineWrapping(string input, Text text, int lineSpacing = 0)
        {
            return CorrectString(input ?? (text == null ? "" : text.text), 0, false);
        }

        // The options (the callers give 0 and false) change nothing here.
        public static string CorrectString(string input, int option, bool flag)
        {
            string[] lines = input.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = Reverse(Shape(lines[i]));
            }
            return string.Join("\n", lines);
        }

        static string Shape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (!IsLetter(c) || c == 0x640)
                {
                    sb.Append(c);
                    continue;
                }
                bool joinsBefore = i > 0 && JoinsForward(s[i - 1]);
                char after = i + 1 < s.Length ? s[i + 1] : '\0';
                if (c == 0x644 && (after == 0x622 || after == 0x623 || after == 0x625 || after == 0x627))
                {
                    int ligature = after == 0x622 ? 0xFEF5 : after == 0x623 ? 0xFEF7 : after == 0x625 ? 0xFEF9 : 0xFEFB;
                    sb.Append((char)(ligature + (joinsBefore ? 1 : 0)));
                    i++;
                    continue;
                }
                bool joinsAfter = JoinsForward(c) && IsLetter(after);
                int first = FirstForm[c - 0x621];
                int form;
                if (FormCount[c - 0x621] == 1)
                {
                    form = 0;
                }
                else if (FormCount[c - 0x621] == 2)
                {
                    form = joinsBefore ? 1 : 0;
                }
                else
                {
                    form = joinsBefore ? (joinsAfter ? 3 : 1) : (joinsAfter ? 2 : 0);
                }
                sb.Append((char)(first + form));
            }
            return sb.ToString();
        }

        // Right-to-left order for a left-to-right Text: the line reversed, with runs of Latin letters
        // and digits put back in their own order.
        static string Reverse(string s)
        {
            char[] chars = s.ToCharArray();
            System.Array.Reverse(chars);
            int start = -1;
            for (int i = 0; i <= chars.Length; i++)
            {
                bool ltr = i < chars.Length && chars[i] < 0x600 && char.IsLetterOrDigit(chars[i]);
                if (ltr && start < 0)
                {
                    start = i;
                }
                else if (!ltr && start >= 0)
                {
                    System.Array.Reverse(chars, start, i - start);
                    start = -1;
                }
            }
            return new string(chars);
        }
    }
}
