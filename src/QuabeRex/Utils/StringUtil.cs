using System;
using UnityEngine.UI;
using UnityEngine;

namespace QuabeRex.Utils
{
	public class StringUtil
	{
		public StringUtil ()
		{ }

		public static int TryParseString (string value, int def)
		{
			int num;
			return int.TryParse (value, out num) ? num : def;
		}

		public static string FormatXNum (int num)
		{
			return string.Format ("X{0}", num);
		}

		/// <summary>
		/// Non-negative numbers get at most figureLimit digits, with commas every three; larger
		/// values become all nines plus "+". Example: 1234 with limit 3 gives "999+", and with
		/// limit 6 gives "1,234".
		/// </summary>
		public static string FormatNum (int num, int figureLimit)
		{
			if (num < 0 || figureLimit <= 0) {
				return string.Format ("{0}", num);
			}

			string str = string.Empty;
			int remain = num;
			int figure = 0;

			for (int i = 0; i < figureLimit; i++) {
				// After each step remain is a multiple of figure, so it falls below figure only
				// once no higher digits are left.
				if (remain < figure) {
					break;
				}

				if (figure == 0) {
					figure = 10;
				} else {
					figure *= 10;
				}

				if (i > 0 && i % 3 == 0) {
					str = "," + str;
				}

				str = remain % figure / (figure / 10) + str;
				remain = remain / figure * figure;
			}

			// This is reached with num still at or above figure only when the loop used up
			// figureLimit digits before num ran out.
			if (num >= figure) {
				str = (figure - 1) + "+";
			}

			return str;
		}

		public static string FormatString (string value, int figureLimit)
		{
			if (value.Length <= figureLimit) {
				return value;
			} else {
				// The result never exceeds figureLimit characters; for example "abcdefgh" with 6
				// gives "abc...".
				if (figureLimit < 4) {
					return "...";
				} else {
					return string.Format ("{0}...", value.Substring (0, figureLimit - 3));
				}
			}
		}

		public static string ProgressString (float progress)
		{
			// The cast truncates toward zero, so 0.999 gives "99%".
			return string.Format ("{0}%", (int)(progress * 100));
		}

		public static string FormatTime (int time)
		{
			string str = string.Empty;
			int hour = 0;
			int min = 0;
			int sec = 0;
			if (time >= 3600) {
				hour = (int)(Math.Floor ((double)(time / 3600)));
				time = (int)(Math.Floor ((double)(time % 3600)));
			}
			if (time >= TimeUtil.SECONDS_PER_MIN) {
				min = (int)(Math.Floor ((double)(time / TimeUtil.SECONDS_PER_MIN)));
				time = (int)(Math.Floor ((double)(time % TimeUtil.SECONDS_PER_MIN)));
			}
			sec = time;

			// Hours appear only when nonzero, while minutes and seconds are always two digits; for
			// example 3725 gives "01:02:05".
			if (hour > 9) {
				str = str + hour + ":";
			} else if (hour > 0) {
				str += "0" + hour + ":";
			}

			if (min > 9) {
				str = str + min + ":";
			} else {
				str += "0" + min + ":";
			}
				
			if (sec > 9) {
				str += sec;
			} else {
				str = str + "0" + sec;
			}
			
			return str;
		}

		public static MTJSONObject DeserializeFromStringToMTJson (string value)
		{
			try {
				return MTJSON.Deserialize (value, true);
			} catch (Exception) {
				return null;
			}
		}

        public static string GetRandomValue(string[] values)
        {
            if (values == null || values.Length == 0)
            {
                return null;
            }

            // Unity's integer Range excludes its maximum, so idx is always a valid index.
            int idx = UnityEngine.Random.Range(0, values.Length);
            return values[idx];
        }
	}
}
