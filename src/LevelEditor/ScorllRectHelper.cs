/*
 * Places a list of RectTransforms in a ScrollRect's content as a grid of groups. With horizontal
 * scrolling, each group is a column of num items and the columns run left to right; otherwise each
 * group is a row of num items and the rows stack downward. Each group is sized by its largest
 * item, the content is resized to fit, and each item is then reparented and placed using the
 * running totals.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
	public class ScorllRectHelper : MonoBehaviour
	{
		private ScrollRect _scrollRect;
		public ScrollRect ScrollRect {
			get {
				if(_scrollRect == null) {
					_scrollRect = this.GetComponent<ScrollRect>();
				}
				return _scrollRect;
			}
		}
		/// <summary>
		/// num is the number of items per group and must be at least 1, because it divides the
		/// count. Seven items with num 3 give 7/3 + 1 = 3 groups.
		/// </summary>
		public void SetContent(List<RectTransform> items, int num = 1, bool adjustPosition = true) {
			RectTransform content = ScrollRect.content;
			// The clearing call runs before the empty check, so it still happens when items is
			// null or empty.
			TransformUtil.RemoveAllChildren(content);
			if(items == null || items.Count == 0) {
				return;
			}
			var groupCount = items.Count / num + (items.Count % num == 0 ? 0 : 1);
			var maxWidth = 0f;
			var maxHeight = 0f;
			List<float> groupWidths = new List<float>();
			List<float> groupHeights = new List<float>();
			List<float> widthTotals = new List<float>();
			List<float> heightTotals = new List<float>();
			// groupWidths/groupHeights hold the largest item in each group; widthTotals/heightTotals are
			// running totals. For example, widths 100 and 80 give totals 100 and 180.
			for(int i = 0; i < groupCount; i++) {
				groupWidths.Add(i == 0 ? 0 : 0);
				groupHeights.Add(i == 0 ? 0 : 0);
				widthTotals.Add(i == 0 ? 0 : widthTotals[i - 1]);
				heightTotals.Add(i == 0 ? 0 : heightTotals[i - 1]);
				for(int j = 0; j < num; j++) {
					var index = i * num + j;
					if(index < items.Count) {
						groupWidths[i] = Mathf.Max(groupWidths[i], items[index].rect.width);
						groupHeights[i] = Mathf.Max(groupHeights[i], items[index].rect.height);
					}
				}
				maxWidth = Mathf.Max(maxWidth, groupWidths[i]);
				maxHeight = Mathf.Max(maxHeight, groupHeights[i]);
				widthTotals[i] += groupWidths[i];
				heightTotals[i] += groupHeights[i];
			}
			if(ScrollRect.horizontal) {
				// With adjustPosition, the content's x is set to half the total width; otherwise
				// the current local x is kept.
				var posX = adjustPosition ? widthTotals[groupCount - 1] / 2 : content.localPosition.x;
				content.anchorMin = new Vector2(0, 0.5f);
				content.anchorMax = new Vector2(0, 0.5f);
				content.anchoredPosition = Vector3.zero;
				// The height leaves num slots, each as tall as the tallest item in any group.
				content.sizeDelta = new Vector2(widthTotals[groupCount - 1], maxHeight * num);
				content.localPosition = new Vector3(posX, 0, 0);
			} else {
				var posY = adjustPosition ? -heightTotals[groupCount - 1] / 2 : content.localPosition.y;
				content.anchorMin = new Vector2(0.5f, 1);
				content.anchorMax = new Vector2(0.5f, 1);
				content.anchoredPosition = Vector3.zero;
				content.sizeDelta = new Vector2(maxWidth * num, heightTotals[groupCount - 1]);
				content.localPosition = new Vector3(0, posY, 0);
			}
			
			for(int i = 0; i < groupCount; i++) {
				for(int j = 0; j < num; j++) {
					var index = i * num + j;
					if(index < items.Count) {
						var item = items[index];
						item.SetParent(content, false);
						if(ScrollRect.horizontal) {
							item.anchorMin = new Vector2(0, 0.5f);
							item.anchorMax = new Vector2(0, 0.5f);
							item.anchoredPosition = Vector3.zero;
							// x is the centre of column i measured from the content centre: widths
							// 100 and 80 put the columns at (0+100-180)/2 = -40 and
							// (100+180-180)/2 = 50. y puts j = 0 at the top, so num 2 gives
							// +maxHeight/2 and -maxHeight/2.
							item.localPosition = new Vector3(((i == 0 ? 0 : widthTotals[i - 1]) + widthTotals[i] - widthTotals[groupCount - 1]) / 2, maxHeight * (num - 1 - j * 2) / 2f, 0);
						} else {
							item.anchorMin = new Vector2(0.5f, 0f);
							item.anchorMax = new Vector2(0.5f, 0f);
							item.anchoredPosition = Vector3.zero;
							// Row 0 is placed at the top. With equal row height h, row i sits at
							// (groupCount - 1 - 2i) * h / 2. With num 3, x is -maxWidth, 0 and
							// maxWidth.
							item.localPosition = new Vector3(maxWidth * ((j * 2 - num + 1) / 2f), (heightTotals[groupCount - 1] - (i == 0 ? 0 : heightTotals[i - 1]) - heightTotals[i]) / 2, 0);
						}
					}
				}
			}
		}
	}
}
