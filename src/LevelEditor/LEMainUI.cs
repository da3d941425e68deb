/*
 * Drives the level editor's main screen: a bottom panel with level and editor tabs, a slide-in
 * details list, and two rows of draw items. Most buttons forward to LevelEditorController.current
 * or OperationManager.Current, and this class keeps only view state, chiefly the selected draw
 * item. Awake wires the draw-item buttons and the details background, so the children under
 * commonDrawItems and allDrawItems must exist before it runs. Picking from the full draw-item list
 * copies that item into the common row if it is missing and then selects it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

namespace LevelEditor
{
	public class LEMainUI : MonoBehaviour
	{
		/// <summary>
		/// Raised just before the details panel opens. NonSerialized keeps it out of Unity
		/// serialization.
		/// </summary>
		[NonSerialized]
		public Action showDetailEvent;

		public RectTransform panelBottom;
		public Button buttonBottomClose;

		public GameObject panelLevel;
		public GameObject panelEditor;

		public Button tabLevel;
		public Button tabConfig;
		public Button tabEditor;

		public Text textLevelInfo;
		public RectTransform commonDrawItems;

		public GameObject detailsBg;
		public RectTransform detailsContent;
		public ScrollRect detailsScroller;
		public RectTransform detailsItems;

		public GameObject allDrawItemsView;
		public RectTransform allDrawItems;

		public GameObject levelsAlertIcon;

		/// <summary>
		/// The selected transform in commonDrawItems; it stays null until an item is clicked.
		/// </summary>
		private Transform _selectedDrawItem;

		public LECellView selectedDrawCell
		{
			get
			{ 
				// Needs a selection: with _selectedDrawItem null, this dereference throws.
				return _selectedDrawItem.GetComponent<LECellView>();
			}
		}

		// Use this for initialization
		void Awake()
		{
			// Starts with the bottom panel lowered and every tab off.
			OnBottomButtonCloseClick();

			levelsAlertIcon.SetActive(false);

			// HideDetails
			HideDetails();

			// Draw Item Click
			for(int i=0,imax=commonDrawItems.childCount; i<imax; ++i)
			{
				// item is declared inside the loop, so each lambda captures its own transform and
				// not a shared variable.
				Transform item = commonDrawItems.GetChild(i);
				Button btn = item.GetComponent<Button>();
				btn.onClick.AddListener(() => { OnCommonDrawItemClick(item); });
			}

			for(int i=0,imax=allDrawItems.childCount; i<imax; ++i)
			{
				Transform item = allDrawItems.GetChild(i);
				Button btn = item.GetComponent<Button>();
				btn.onClick.AddListener(() => { OnAllDrawItemClick(item); });
			}

			EventTriggerListener.Get(detailsBg).onClick += OnDetailsBgClick;
		}

		public void SetLevelInfo(int level, int seed)
		{
			textLevelInfo.text = "LEVEL " + level + "  SEED " + seed;
		}

		/// <summary>
		/// Clears the old rows, then stacks the given rects top to bottom from the top-left with a
		/// 5-unit margin. detailsItems is sized to the widest item and the summed heights. For
		/// example, items of 100x20 and 80x30 give a content size of 110x60.
		/// </summary>
		public void SetDetailsContent(RectTransform[] children)
		{
			TransformUtil.RemoveAllChildren(detailsItems);
			if(children == null || children.Length == 0)
			{
				detailsItems.sizeDelta = Vector2.zero;
				HideDetails();
				return;
			}

			int totalMargin = 5;
			Vector2 totalSize = Vector2.zero;
			RectTransform item;
			Vector3 pos;
			Vector2 pivot;
			float w;
			float h;
			for(int i=0,imax=children.Length; i<imax; ++i)
			{
				item = children[i];
				item.anchorMin = Vector2.up;
				item.anchorMax = Vector2.up;
				pos = item.localPosition;
				pivot = item.pivot;
				w = item.rect.width;
				h = item.rect.height;
				// Offsets by the pivot so each item's left edge sits at the margin and its top
				// edge sits just below the previous item; no gap is added between items.
				pos.x = w * pivot.x + totalMargin;
				pos.y = -totalSize.y - h * (1f - pivot.y) - totalMargin;
				item.localPosition = pos;
				// worldPositionStays false keeps the local position just set.
				item.SetParent(detailsItems, false);
				if(w > totalSize.x) totalSize.x = w;
				totalSize.y += h;
			}

			totalSize.x += totalMargin * 2;
			totalSize.y += totalMargin * 2;
			detailsItems.sizeDelta = totalSize;

			// Scrolls back to the top for the new content.
			detailsScroller.verticalNormalizedPosition = 1f;

			ShowDetails();
		}

		/* Button Events */

		public void OnButtonTestClick()
		{
			LevelEditorController.current.TestCurrLevel();
		}

		public void OnTabButtonClick(Button target)
		{
			// Config opens a separate panel and leaves the tab state alone. The other two tabs
			// raise the bottom panel to y 0 and show their own panel.
			if(target == tabConfig)
			{
				LevelEditorController.current.ShowConfigPanel();
			}
			else
			{
				ResetTabViews();

				Vector3 pos = panelBottom.anchoredPosition;
				Color textOnColor = new Color32(228, 228, 228, 255);
				if(target == tabLevel)
				{
					pos.y = 0;
					tabLevel.GetComponentInChildren<Text>().color = textOnColor;
					panelLevel.SetActive(true);
				}
				else if(target == tabEditor)
				{
					pos.y = 0;
					tabEditor.GetComponentInChildren<Text>().color = textOnColor;
					panelEditor.SetActive(true);
				}
				panelBottom.anchoredPosition = pos;
				// The close button shows only when the panel sits above -80, the lowered position
				// that OnBottomButtonCloseClick sets.
				buttonBottomClose.gameObject.SetActive(pos.y > -80);
			}
		}

		public void OnBottomButtonCloseClick()
		{
			buttonBottomClose.gameObject.SetActive(false);
			ResetTabViews();

			// hide panel
			Vector2 pos = panelBottom.anchoredPosition;
			pos.y = -80;
			panelBottom.anchoredPosition = pos;
		}

		public void OnButtonCloseClick()
		{
			LEAlertPanel.current.Show(
				"Are you sure you want to leave?", 3,
				delegate(int optionType)
				{
					// Only option 1 leads to the map; any other choice does nothing.
					if(optionType == 1)
					{
						LevelEditorController.current.GotoMap();
					}
				}, 1, TextAnchor.UpperCenter);
		}

		public void OnButtonNewClick()
		{
			LevelEditorController.current.NewLevel(true, null);
		}

		public void OnButtonLevelClick()
		{
			LevelEditorController.current.ShowLevelListPanel();
		}

		public void OnButtonNextLevelClick()
		{
			LevelEditorController.current.OpenNextLevel();
		}

		public void OnButtonResetClick()
		{
			LevelEditorController.current.ResetCurrLevel();
		}

		public void OnButtonSaveClick()
		{
			LevelEditorController.current.SaveCurrLevel(null);
		}

		public void OnButtonPushClick()
		{
			LevelEditorController.current.PushCurrLevel();
		}

		public void OnButtonSeedClick()
		{
			LevelEditorController.current.ShowLevelSeedPanel();
		}

		public void OnButtonCopyToSeedClick()
		{
			LevelEditorController.current.SaveCurrSeedAs();
		}

		public void OnButtonSaveAsClick()
		{
			LevelEditorController.current.SaveCurrLevelAs();
		}

		public void OnButtonSaveForClick()
		{
			LevelEditorController.current.SaveCurrLevelFor();
		}

		public void OnOperationButtonClick(Button target)
		{
			OperationManager.Current.OnOperationButtonClick(target);
		}

		public void OnButtonAllDrawItemsClick()
		{
			bool active = allDrawItemsView.activeSelf;
			allDrawItemsView.SetActive(!active);
		}

		public void OnAllDrawItemsButtonCloseClick()
		{
			allDrawItemsView.SetActive(false);
		}

		public void OnDetailsButtonHandleClick()
		{
			if(detailsBg.activeSelf)
				HideDetails();
			else
				ShowDetails();
		}

		public void ShowDetails()
		{
			// The guards make showing and hiding repeatable; without them, each extra call would
			// shift detailsContent by its width again.
			if(detailsBg.activeSelf) return;
			if(showDetailEvent != null) showDetailEvent();
			detailsBg.SetActive(true);
			Vector3 pos = detailsContent.localPosition;
			// Slides the content left by its own width; HideDetails reverses exactly this shift.
			pos.x -= detailsContent.rect.width;
			detailsContent.localPosition = pos;
		}

		public void HideDetails()
		{
			if(!detailsBg.activeSelf) return;
			detailsBg.SetActive(false);
			Vector3 pos = detailsContent.localPosition;
			pos.x += detailsContent.rect.width;
			detailsContent.localPosition = pos;
		}

		/* Private Methods */

		void OnDetailsBgClick(GameObject target)
		{
			HideDetails();
		}

		void OnCommonDrawItemClick(Transform target)
		{
			SelectDrawItem(target);
			OperationManager.Current.DrawItem(selectedDrawCell);
		}

		/// <summary>
		/// Looks for an equal cell in the common row. If there is none, the last common cell takes
		/// this cell's contents and moves to the front, so the row acts like a recent-items list.
		/// </summary>
		void OnAllDrawItemClick(Transform target)
		{
			// check if exist in drawItems
			LECellView cell = target.GetComponent<LECellView>();
			Transform sameCell = null;
			for(int i=0,imax=commonDrawItems.childCount; i<imax; ++i)
			{
				Transform item = commonDrawItems.GetChild(i);
				LECellView itemCell = item.GetComponent<LECellView>();
				if(itemCell.Equals(cell))
				{
					sameCell = item;
					break;
				}
			}

			if(sameCell == null)
			{
				// replace last cell in drawItem
				sameCell = commonDrawItems.GetChild(commonDrawItems.childCount - 1);
				LECellView lastCell = sameCell.GetComponent<LECellView>();
				lastCell.CopyFrom(cell, true, true);
				sameCell.SetAsFirstSibling();
			}

			if(_selectedDrawItem == sameCell)
				_selectedDrawItem = null;

			OnCommonDrawItemClick(sameCell);
			allDrawItemsView.SetActive(false);
		}

		void SelectDrawItem(Transform item)
		{
			if(_selectedDrawItem == item)
				return;

			_selectedDrawItem = item;
		}

		/// <summary>
		/// Greys all tab labels and hides both panels; OnTabButtonClick then highlights the active
		/// one.
		/// </summary>
		void ResetTabViews()
		{
			Color textOffColor = new Color32(163, 163, 163, 255);
			tabLevel.GetComponentInChildren<Text>().color = textOffColor;
			tabConfig.GetComponentInChildren<Text>().color = textOffColor;
			tabEditor.GetComponentInChildren<Text>().color = textOffColor;
			panelLevel.SetActive(false);
			panelEditor.SetActive(false);
		}
	}
}
