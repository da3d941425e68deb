/*
 * Drives the level browser panel. It loads every level id from the editor database and narrows
 * them by a tag or substring filter into _currLevels. That list feeds an InfiniteScroll whose
 * FillItem callback fills recycled LELevelListItem rows. _currLevel and _currLevelIndex track the
 * chosen level and its position in _currLevels, and ShowLevel resolves them and refreshes the info
 * text, snapshot and tag chips. Buttons hand create, reset, push, pull and save work to
 * LevelEditorController and refresh the list in its callbacks. Start must run before Reset or
 * filtering, since both use the scroller it fetches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using QuabeRex.Utils;
using QuabeRex.Actions;
using LevelEditor;
using System.Linq;

namespace LevelEditor
{
    public class LELevelListPanel : MonoBehaviour
    {
        public GameObject blockingPanel;
        public Dropdown dropdownTag;
        public InputField inputTag;
        public ScrollRect levelScroller;
        /// <summary>
        /// Rows under levelItems are recycled, so only some indices of _currLevels have a visible
        /// child at any time.
        /// </summary>
        public RectTransform levelItems; // infinite content
        public Text textLevelInfo;
        public Image imageSnapshot;
        public ScrollRect tagScroller;
        /// <summary>
        /// Between layouts, child 0 is the new-tag input field. Tag chips start at child 1, with
        /// active chips first and hidden spares after them.
        /// </summary>
        public RectTransform tagItems;
        public GameObject pullAllAlertIcon;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so current is null once the panel is destroyed.
        /// </summary>
        static LELevelListPanel _current;
        InfiniteScroll _levelInfiniteScroller;
        List<string> _currLevelTags = new List<string>();
        /// <summary>
        /// Holds every id from the database. _currLevels is the filtered subset, and its indices
        /// are the ones that list rows, the scroller and _currLevelIndex use.
        /// </summary>
        List<int> _allLevels = new List<int>();
        List<int> _currLevels = new List<int>();

        /// <summary>
        /// -1 here with _currLevel 0 means no level is chosen; ResetCurrLevel and the empty case of
        /// ShowLevel restore this pair together.
        /// </summary>
        int _currLevelIndex = -1;
        int _currLevel = 0;

        /// <summary>
        /// Empty means no filter; otherwise it is matched as a substring of each level's tag
        /// strings.
        /// </summary>
        string _currFilterTag = string.Empty;
        /// <summary>
        /// Screen position of the last press on the snapshot, compared with the release position to
        /// detect a swipe.
        /// </summary>
        Vector2 _pointerDownPos;

        public static LELevelListPanel current
        {
            get
            {
                return _current;
            }
        }

        public bool hasUpdate
        {
            get
            {
                return pullAllAlertIcon.activeSelf;
            }
        }

        void Awake()
        {
            _current = this;
            InitDropdownTag();

            pullAllAlertIcon.SetActive(false);

            EventTriggerListener.Get(imageSnapshot.gameObject).onDown += OnSnapshotPointerDown;
            EventTriggerListener.Get(imageSnapshot.gameObject).onUp += OnSnapshotPointerUp;
        }

        void Start()
        {
            _levelInfiniteScroller = levelScroller.GetComponent<InfiniteScroll>();
            // Rows are filled on demand: the scroller passes the row index and the GameObject to
            // reuse.
            _levelInfiniteScroller.FillItem += UpdateLevelItem;

            // The panel starts off-screen until Show is called.
            Hide();
        }

        void OnDestroy()
        {
            _current = null;
        }

        /// <summary>
        /// Clears both level lists, the filter inputs, the scroller and the selection. It uses
        /// _levelInfiniteScroller, so it only works after Start. _currFilterTag keeps its value.
        /// </summary>
        public void Reset()
        {
            _allLevels.Clear();
            _currLevels.Clear();
            inputTag.text = string.Empty;
            dropdownTag.value = 0;
            _levelInfiniteScroller.InitData(0, 0);
            ResetCurrLevel();
        }

        /// <summary>
        /// Passing level 0 keeps the current selection or falls back as ShowLevel resolves it. The
        /// blocking panel stays up for half a second after the panel slides in.
        /// </summary>
        public void Show(int level = 0, int seed = -1)
        {
            UpdateLevels();

            // scroll to cursor level item
            ShowLevel(level, true);

            transform.SetAsLastSibling();
            // X 0 brings the panel into view; Hide shifts it right by its own width.
            TransformUtil.SetPositionX(transform, 0f);
            StartCoroutine(HideBlockingPanel());
        }

        public void Hide()
        {
            // The blocking panel is raised again so input is swallowed until the next Show clears
            // it.
            blockingPanel.SetActive(true);
            RectTransform rt = transform as RectTransform;
            TransformUtil.SetPositionX(rt, rt.rect.width);
        }

        public void OnSnapshotPointerDown(GameObject target)
        {
            _pointerDownPos = Input.mousePosition;
        }

        public void OnSnapshotPointerUp(GameObject target)
        {
            Vector2 pointerUpPos = Input.mousePosition;
            float moveDistance = Vector2.Distance(pointerUpPos, _pointerDownPos);
            // A release counts as a swipe when the pointer moved more than 0.1 inch where the DPI
            // is known, or more than 5 pixels in any case. Shorter moves do nothing.
            if((Screen.dpi != 0f && moveDistance / Screen.dpi > 0.1f) || moveDistance > 5f)
            {
                // swipe gesture
                Vector2 moveVec = pointerUpPos - _pointerDownPos;
                // The smaller axis is zeroed so the swipe snaps to one direction, and a tie keeps
                // x. A press at (100,100) released at (40,110) gives dx -60 against dy 10, which
                // is left, so the next level shows.
                if(Mathf.Abs(moveVec.x) < Mathf.Abs(moveVec.y))
                {
                    moveVec.x = 0f;
                }
                else
                {
                    moveVec.y = 0f;
                }

                moveVec.Normalize();
                // Screen y grows upwards, so a left or up swipe steps forward and a right or down
                // swipe steps back.
                if(moveVec == Vector2.left || moveVec == Vector2.up)
                {
                    NextLevel();
                }
                else
                {
                    PrevLevel();
                }
            }
        }

        /// <summary>
        /// The text field has two roles. A number found in the filtered list jumps to that level.
        /// Any other text becomes the filter tag if it differs from the current one, and that
        /// includes a number not in the list: entering 12 when 12 is filtered out filters by the
        /// substring "12".
        /// </summary>
        public void OnButtonLevelGoClick()
        {
            string input = inputTag.text;
            int level = 0;
            if(int.TryParse(input, out level))
            {
                int index = _currLevels.IndexOf(level);
                if(index != -1) // found specified level
                {
                    _currLevelIndex = index;
                    ShowLevel(level, true);
                    return;
                }
            }

            // go to level failed or not found
            if(input != null && _currFilterTag != input)
            {
                // An unchanged filter does nothing, so pressing Go twice with the same text does
                // not move the selection.
                _currFilterTag = input;
                FilterCurrLevels();
                // After refiltering, level 0 keeps the current level if it survived the filter,
                // and otherwise the first level in the list is shown.
                ShowLevel(0, true);
            }
        }

        public void OnButtonLevelAllClick()
        {
            // Clearing the text makes Go filter with an empty tag, which shows every level.
            inputTag.text = string.Empty;
            dropdownTag.value = 0;
            OnButtonLevelGoClick();
        }

        public void OnDropdownTagValueChanged(int value)
        {
            // Option 0 is ALL and clears the text, which removes the filter. Any other option uses
            // its caption as the filter tag.
            inputTag.text = dropdownTag.value > 0 ? dropdownTag.captionText.text : string.Empty;
            OnButtonLevelGoClick();
        }

        public void OnButtonCloseClick()
        {
            Hide();
        }

        public void OnButtonLevelNewClick()
        {
            // The list is rebuilt only when the controller reports success.
            LevelEditorController.current.NewLevel(false, (bool succ) =>
            {
                if(succ)
                {
                    UpdateLevels();
                    ShowLevel(0, true);
                }
            });
        }

        public void OnButtonPullAllClick()
        {
            LEAlertPanel.current.Show("Do you really want to pull all levels from the server?", LEAlertPanel.OPTION_TYPE.CONFIRM_CANCEL, (int optionType) =>
            {
                if(optionType == (int)LEAlertPanel.OPTION_RESULT.CONFIRM)
                {
                    // Runs only after the alert reports CONFIRM; the completion callback reloads
                    // ids from the database and reselects.
                    StartCoroutine(LevelEditorController.current.PullAllLevels(() =>
                    {
                        UpdateLevels();
                        ShowLevel(0, true);
                    }, false));
                }
            });
        }

        public void OnButtonPushAllClick()
        {
            LEAlertPanel.current.Show("Do you really want to push all levels to the server?", LEAlertPanel.OPTION_TYPE.CONFIRM_CANCEL, (int optionType) =>
            {
                if(optionType == (int)LEAlertPanel.OPTION_RESULT.CONFIRM)
                {
                    StartCoroutine(LevelEditorController.current.PushAllLevels(() =>
                    {
                        UpdateLevels();
                        ShowLevel(0, true);
                    }, false));
                }
            });
        }

        public void OnButtonHelpClick()
        {
        }

        public void OnInputNewTagEndEdit(InputField target)
        {
            string content = target.text;
            if(string.IsNullOrEmpty(content))
            {
                return;
            }

            // Splits the entry on commas and appends each tag the current level lacks, then writes
            // the joined list to the level's currUserTags metadata. With existing tags [b],
            // entering "a,b,a" gives [b, a]. The visible row and the chips are refreshed, and the
            // field is cleared last.
            var tags = content.Split(',');
            for(int i = 0, imax = tags.Length; i < imax; i++)
            {
                if(!_currLevelTags.Contains(tags[i]))
                {
                    _currLevelTags.Add(tags[i]);
                }
            }

            MTJSONObject metaData = LevelEditorController.db.ReadLevelMetaData(_currLevel);
            metaData.Set("currUserTags", string.Join(",", _currLevelTags.ToArray()));
            LevelEditorController.db.WriteLevelMetaData(_currLevel, metaData);

            UpdateLevelItem(_currLevelIndex, null);
            UpdateTagItems();

            target.text = string.Empty;
        }

        public void OnButtonResetClick()
        {
            if(_currLevel <= 0)
            {
                return;
            }

            LevelEditorController.current.ResetLevel(_currLevel, (bool succ) =>
            {
                if(succ)
                {
                    // A level that still has data in the database stays in the list and is only
                    // redrawn. A level whose data is gone is removed from both lists.
                    if(LevelEditorController.db.HasLevelData(_currLevel)) // level exists on the server
                    {
                        UpdateLevelItem(_currLevelIndex, null);
                        ShowLevel(0, false);
                    }
                    else
                    {
                        _allLevels.Remove(_currLevel);
                        _currLevels.RemoveAt(_currLevelIndex);
                        if(_currLevels.Count > 0)
                        {
                            _levelInfiniteScroller.InitData(_currLevels.Count);
                            // Keeps the same position after the removal, clamped to the new end:
                            // removing index 2 of 3 levels moves the selection to index 1.
                            if(_currLevelIndex >= _currLevels.Count)
                            {
                                _currLevelIndex = _currLevels.Count - 1;
                            }
                            ShowLevel(_currLevels[_currLevelIndex], true);
                        }
                        else
                        {
                            // An emptied list clears the scroller and the selection.
                            _levelInfiniteScroller.InitData(_currLevels.Count, 0);
                            ResetCurrLevel();
                        }
                    }
                }
            });
        }

        public void OnButtonPushClick()
        {
            if(_currLevel <= 0)
            {
                return;
            }

            StartCoroutine(LevelEditorController.current.PushLevel(_currLevel, (bool succ, string error) =>
            {
                if(succ)
                {
                    // On success, the row and the details are redrawn from the database without
                    // recentring the list.
                    UpdateLevelItem(_currLevelIndex, null);
                    ShowLevel(0, false);
                }
            }));
        }

        public void OnButtonEditClick()
        {
            if(_currLevel <= 0)
            {
                return;
            }

            // The panel hides only when the controller reports that it opened the level.
            if(LevelEditorController.current.OpenLevel(_currLevel))
            {
                Hide();
            }
        }

        public void OnButtonSaveAsClick()
        {
            if(_currLevel <= 0)
            {
                return;
            }

            LevelEditorController.current.SaveLevelAs(_currLevel, false, (bool succ) =>
            {
                if(succ)
                {
                    // Success reloads the full id list before reselecting, since the database
                    // contents may have changed.
                    UpdateLevels();
                    ShowLevel(0, true);
                }
            });
        }

        public void OnButtonSaveForClick()
        {
            if(_currLevel <= 0)
            {
                return;
            }

            // No result comes back from this call, so the list is not refreshed.
            LevelEditorController.current.SaveLevelFor(_currLevel);
        }

        public void OnLevelItemClick(int index)
        {
            // The index points into _currLevels. The clicked row is not recentred, so the list
            // does not scroll.
            _currLevelIndex = index;
            ShowLevel(_currLevels[_currLevelIndex], false);
        }

        public void OnButtonDelTagClick(RectTransform target)
        {
            // Child 1 of a chip holds its tag text, the same child UpdateTagItems fills. Only the
            // first matching tag is removed.
            string content = target.GetChild(1).GetComponent<Text>().text;

            _currLevelTags.Remove(content);

            MTJSONObject metaData = LevelEditorController.db.ReadLevelMetaData(_currLevel);
            metaData.Set("currUserTags", string.Join(",", _currLevelTags.ToArray()));
            LevelEditorController.db.WriteLevelMetaData(_currLevel, metaData);

            UpdateLevelItem(_currLevelIndex, null);
            UpdateTagItems();
        }

        void PrevLevel()
        {
            if(_currLevels.Count == 0)
            {
                return;
            }

            // Steps stop at the ends of the list; there is no wrap-around.
            if(_currLevelIndex > 0)
            {
                _currLevelIndex--;
                ShowLevel(_currLevels[_currLevelIndex], true);
            }
        }

        void NextLevel()
        {
            if(_currLevels.Count == 0)
            {
                return;
            }

            if(_currLevelIndex < _currLevels.Count - 1)
            {
                _currLevelIndex++;
                ShowLevel(_currLevels[_currLevelIndex], true);
            }
        }

        void UpdateLevels()
        {
            // Reloads ids from the database. An empty database resets the whole panel; otherwise
            // the current filter is applied again.
            int[] levels = LevelEditorController.db.GetAllLevelIds();
            _allLevels.Clear();
            _allLevels.AddRange(levels);
            if(_allLevels.Count == 0)
            {
                Reset();
                return;
            }

            FilterCurrLevels();
        }

        void UpdateLevelItem(int index, GameObject item)
        {
            LELevelListItem levelItem = null;
            // The scroller passes the row to reuse. Other callers pass null, and the visible rows
            // are then searched by Index; nothing is updated when that index is scrolled out of
            // view.
            if(item == null)
            {
                int i = 0;
                for(; i < levelItems.childCount; i++)
                {
                    levelItem = levelItems.GetChild(i).GetComponent<LELevelListItem>();
                    if(levelItem.Index == index)
                    {
                        break;
                    }
                }

                if(i >= levelItems.childCount) // level item not found
                {
                    return;
                }
            }
            else
            {
                levelItem = item.GetComponent<LELevelListItem>();
            }

            // level item found
            int level = _currLevels[index];
            MTJSONObject levelMetaData = LevelEditorController.db.ReadLevelMetaData(level);
            // Selection comes from _currLevelIndex, so rows refilled while scrolling keep the
            // highlight.
            bool selected = index == _currLevelIndex;
            levelItem.SetData(index, level, levelMetaData, selected);
        }

        void ShowLevel(int level = 0, bool centerLevelItem = true) // level == 0 specified the current level
        {
            if(_currLevels.Count == 0)
            {
                _currLevel = 0;
                _currLevelIndex = -1;
                return;
            }

            // Resolves the level in this order: the given id, then the kept _currLevel, then the
            // editor's open level, then the first entry of _currLevels. The index is looked up
            // again only when it no longer points to _currLevel. With list [5,8,9], _currLevel 8
            // and index 2, the index is corrected to 1.
            if(level > 0)
            {
                _currLevel = level;
            }

            if(_currLevel <= 0) // not found
            {
                _currLevel = LevelEditorController.levelModel.id;
            }

            if(_currLevelIndex < 0 || _currLevelIndex >= _currLevels.Count || _currLevels[_currLevelIndex] != _currLevel)
            {
                _currLevelIndex = _currLevels.IndexOf(_currLevel);
            }

            if(_currLevelIndex == -1) // cannot find, either "_currLevel = 0" or "_currLevel = LevelEditorController.levelModel.id" not in the level list
            {
                _currLevelIndex = 0;
                _currLevel = _currLevels[_currLevelIndex];
            }

            // update selected state of all the level items
            for(int i = 0; i < levelItems.childCount; i++)
            {
                LELevelListItem item = levelItems.GetChild(i).GetComponent<LELevelListItem>();
                item.Selected = item.Index == _currLevelIndex;
            }

            MTJSONObject metaData = LevelEditorController.db.ReadLevelMetaData(_currLevel);
            string currUserTags = metaData["currUserTags"].s;
            _currLevelTags.Clear();
            // This check is needed because splitting an empty string would add one blank tag.
            if(!string.IsNullOrEmpty(currUserTags))
            {
                _currLevelTags.AddRange(currUserTags.Split(','));
            }

            if(centerLevelItem)
            {
                _levelInfiniteScroller.CenterIndex(_currLevelIndex);
            }

            // update level info
            MTJSONObject levelData = LevelEditorController.db.ReadLevelData(_currLevel);
            int version = LevelEditorController.model.version;
            // The level's seed ids are joined with commas, so seeds 3 and 7 show as "Seed: 3,7".
            string[] seedIds = Array.ConvertAll<int, string>(LELevelModel.GetAllSeedIds(levelData), Convert.ToString);
            textLevelInfo.text = string.Format("Version: {0}  Level: {1}  Seed: {2}", version, _currLevel, string.Join(",", seedIds));

            // update level snapshot
            imageSnapshot.sprite = LevelEditorController.db.ReadLevelSnapshot(_currLevel);

            UpdateTagItems();
        }

        void InitDropdownTag()
        {
            // Index 0, ALL, is the no-filter entry; any other caption becomes the filter string
            // when chosen.
            List<string> tags = new List<string>() {"ALL", "book", "teddy", "lights", "paint", "seed", "2color", "3color", "4color", "5color", "6color", "7color",
                "wall", "pretzel", "chain", "magic mirror", "waffle", "cupcake", "flower", "cotton candy", "popcorn bucket", "pp-bird", "conveyor", "teleporter", "dye rug"};
            dropdownTag.ClearOptions();
            dropdownTag.AddOptions(tags);
            dropdownTag.value = 0;
            dropdownTag.RefreshShownValue();
            inputTag.text = string.Empty;
        }

        void FilterCurrLevels()
        {
            // With no ids loaded, it returns without touching _currLevels or the scroller.
            if(_allLevels.Count == 0)
            {
                return;
            }

            _currLevels.Clear();
            if(string.IsNullOrEmpty(_currFilterTag))
            {
                _currLevels.AddRange(_allLevels);
            }
            else
            {
                var db = LevelEditorController.db;
                for(int i = 0, imax = _allLevels.Count; i < imax; i++)
                {
                    int level = _allLevels[i];
                    MTJSONObject metaData = db.ReadLevelMetaData(level);
                    string predefTags = metaData["predefTags"].s;
                    string currUserTags = metaData["currUserTags"].s;

                    // Matching is by substring in either tag string. A filter of "color" keeps
                    // levels tagged 2color through 7color.
                    if(predefTags.IndexOf(_currFilterTag) != -1 ||
                        currUserTags.IndexOf(_currFilterTag) != -1)
                    {
                        _currLevels.Add(level);
                    }
                }
            }

            if(_currLevels.Count == 0)
            {
                // An empty result uses the two-argument InitData and clears the selection. A
                // non-empty result keeps the selection for ShowLevel to resolve.
                _levelInfiniteScroller.InitData(_currLevels.Count, 0);
                ResetCurrLevel();
            }
            else
            {
                _levelInfiniteScroller.InitData(_currLevels.Count);
            }
        }

        void UpdateTagItems()
        {
            // Reuses chip children from index 1, one for each current tag, clones the last one
            // used when more are needed, and hides the rest. A chip's width is itemHeight plus 5,
            // plus the text's preferred width, plus 5: with a 20 value and 60-wide text the chip
            // becomes 90.
            int childCount = tagItems.childCount;
            int tagCount = _currLevelTags.Count;
            RectTransform item = null;
            // itemHeight holds the width of chip 1's first child and is used as the fixed part of
            // every chip's width.
            float itemHeight = (tagItems.GetChild(1).GetChild(0) as RectTransform).rect.width;
            for(int i = 0; i < tagCount; i++)
            {
                int childIndex = i + 1;
                if(childIndex < childCount)
                {
                    item = tagItems.GetChild(childIndex) as RectTransform;
                }
                else
                {
                    item = Instantiate(item);
                    item.SetParent(tagItems, false);
                }

                item.gameObject.SetActive(true);
                item.name = "Tag_" + i;
                Text textTag = item.GetChild(1).GetComponent<Text>();
                textTag.text = _currLevelTags[i];

                Vector2 size = item.sizeDelta;
                size.x = itemHeight + 5f + textTag.preferredWidth + 5f;
                item.sizeDelta = size;
            }

            // Hidden spares sit after the active chips, and LayoutTagItems depends on that order.
            for(int i = tagCount + 1; i < childCount; i++)
            {
                item = tagItems.GetChild(i) as RectTransform;
                item.name = "TagItem";
                item.gameObject.SetActive(false);
            }

            LayoutTagItems();
        }

        void LayoutTagItems()
        {
            tagItems.GetChild(0).gameObject.SetActive(true);
            // The input field moves from first to last so it is placed after the chips; the last
            // line of this method moves it back to first.
            tagItems.GetChild(0).SetAsLastSibling();

            // Flows the active chips left to right with 10-unit margins and gaps, wrapping when
            // the next chip would pass the inner width. In a 300-wide container the inner width is
            // 280. Chips of 100, 120 and 90 go at x 10 and 120, and the third wraps to a row 10 +
            // row height + 10 down.
            float paddingLeft = 10f;
            float paddingVert = 10f;
            float width = tagItems.rect.width - paddingLeft * 2;
            float currentWidth = 0;
            float currentY = paddingLeft;
            int childCount = tagItems.childCount;
            float itemHeight = (tagItems.GetChild(0) as RectTransform).rect.height;
            for(int i = 0; i < childCount; i++)
            {
                RectTransform item = tagItems.GetChild(i) as RectTransform;
                if(!item.gameObject.activeSelf)
                {
                    // The first hidden child ends the chips. This jump makes the next step the
                    // last child, which is the input field, so the input is always placed.
                    i = childCount - 2; // skip "TagItem" and "InputNewTag"
                    continue;
                }

                float itemWidth = item.rect.width;
                Vector3 pos = item.localPosition;
                if(currentWidth + itemWidth > width)
                {
                    currentY += itemHeight + paddingVert;
                    currentWidth = 0f;
                }

                pos.x = currentWidth + paddingLeft;
                pos.y = -currentY;
                item.localPosition = pos;

                currentWidth += itemWidth + paddingVert;
            }

            // currentY marks the top of the last row, so one more row height plus padding gives
            // the content height.
            currentY += itemHeight + paddingVert; // for inputField item height
            Vector2 tagItemsSize = tagItems.sizeDelta;
            tagItemsSize.y = currentY;
            tagItems.sizeDelta = tagItemsSize;
            tagItems.GetChild(childCount - 1).SetAsFirstSibling();
        }

        void ResetCurrLevel()
        {
            // Clears the selection, the info text and the snapshot, and hides every active tag
            // child, the input field included. The last child is renamed InputNewTag and the
            // others TagItem.
            _currLevel = 0;
            _currLevelIndex = -1;
            _currLevelTags.Clear();

            textLevelInfo.text = string.Empty;
            imageSnapshot.sprite = null;

            for(int i = 0, imax = tagItems.childCount; i < imax; i++)
            {
                GameObject item = tagItems.GetChild(i).gameObject;
                if(item.activeSelf)
                {
                    item.name = i < imax - 1 ? "TagItem" : "InputNewTag";
                    item.SetActive(false);
                }
            }
        }

        IEnumerator HideBlockingPanel()
        {
            // Keeps the blocking panel up for half a second after Show.
            yield return new WaitForSeconds(0.5f);
            blockingPanel.SetActive(false);
        }
    }
}
