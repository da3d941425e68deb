/*
 * Unpacks bits 16-23, 8-15 and 0-7 into red, green and blue with full alpha; higher bits are
 * ignored.
 */
using UnityEngine;
namespace QuabeRex.Utils
{
    public class ColorUtil
    {
        // 摘要:
        //     Gets HEX as color
        public static Color HexToColor(int hexVal)
        {
            byte r = (byte)((hexVal >> 16) & 0xFF);
            byte g = (byte)((hexVal >> 8) & 0xFF);
            byte b = (byte)(hexVal & 0xFF);
            return new Color32(r, g, b, 255);
        }
    }
}
