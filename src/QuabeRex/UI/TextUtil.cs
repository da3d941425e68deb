using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace QuabeRex.UI
{
    public class TextUtil
    {
        /// <summary>
        /// 根据节点大小自动调整字体大小
        /// </summary>
        /// <param name="text">要设置的文本组件</param>
        /// <param name="content">要显示的文本内容</param>
        /// <param name="checkH">是否计算高度</param>
        /// <param name="checkW">是否计算宽度</param>
        /// <param name="defaultFontSize">默认字体大小, -1不使用</param>
        public static void SetContentWithAdjustFont(Text text, string content, bool checkH, bool checkW, int defaultFontSize = -1)
        {
            if (text == null)
                return;
            // The default size is applied before measuring, so the preferred sizes below are taken
            // at it rather than at a size shrunk earlier.
            if (defaultFontSize > 0)
                text.fontSize = defaultFontSize;
            // Content is assigned first so preferredHeight and preferredWidth reflect the new
            // text.
            text.text = content;
            RectTransform rectTransform = text.transform as RectTransform;
            // Both start at 1, so an unchecked axis leaves the products unchanged; with both axes
            // checked, areas are compared.
            float realSize = 1;
            float originSize = 1;
            if (checkH)
            {
                realSize *= text.preferredHeight;
                originSize *= rectTransform.rect.size.y;
            }
            if (checkW)
            {
                realSize *= text.preferredWidth;
                originSize *= rectTransform.rect.size.x;
            }
            // Scales by available over needed, e.g. size 30, preferred width 300 and rect width
            // 200 give floor(30 / 300 * 200) = 20.
            if (realSize > originSize) // 缩小字体
                text.fontSize = Mathf.FloorToInt(text.fontSize / realSize * originSize);
        }

        /// <summary>
        /// 置灰文本
        /// </summary>
        /// <param name="textObj">文本</param>
        /// <param name="isGray">是否置灰</param>
        public static void SetTextGray(Text textObj, bool isGray)
        {
            // Only materials exposing _AdjustPercentage are touched: 1 when gray, 0 otherwise, on
            // the text's own copy of the material, so other texts sharing it keep their look.
            if (textObj != null && textObj.material.HasProperty("_AdjustPercentage"))
            {
                textObj.material = new Material(textObj.material);
                if (isGray)
                {
                    textObj.material.SetFloat("_AdjustPercentage", 1);
                }
                else
                {
                    textObj.material.SetFloat("_AdjustPercentage", 0);
                }
            }
        }
    }
}
