/*
 * Lets the editor pick, delete and switch between seeds of the open level, and edit a difficulty
 * table that assigns seeds to ranges of level numbers. Show rebuilds a horizontal strip of seed
 * items from the level model, parses the model's diffContent string into _listDiff and
 * _dictDiffSeeds, and draws one row per range before sliding the content in. Row edits change
 * those two structures and then redraw through UpdateDiffItems, which reads only them. The OK
 * button writes the table back to diffContent and reopens the level when another seed is selected.
 * Update counts down timers that hide delete icons shown by a second click.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Actions;

namespace LevelEditor
{
    public class LELevelSeedPanel : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake and cleared by OnDestroy, so current is null while no panel instance
        /// exists.
        /// </summary>
        private static LELevelSeedPanel _current = null;

        public GameObject contentPanel;

        /// <summary>
        /// Both strips reuse their existing children as a pool: extra data clones the last used
        /// child, and surplus children are hidden and renamed with a "?".
        /// </summary>
        public ScrollRect seedScroller;
        public RectTransform seedItems;

        public ScrollRect diffScroller;
        public RectTransform diffItems;

        /// <summary>
        /// Seed ids in display order; index i matches the i-th active seed item and the i-th option
        /// of every seed dropdown, which is how the add and remove seed buttons turn a dropdown
        /// value into an id.
        /// </summary>
        private System.Collections.Generic.List<int> _listSeedIds = new System.Collections.Generic.List<int>();
        /// <summary>
        /// Highlighted seed item, or null when none matched; OK reads the seed id from its first
        /// child's text.
        /// </summary>
        private RectTransform _currSeedItem = null;

        /// <summary>
        /// Ascending exclusive upper bounds of the ranges; there is one more row than bounds, the
        /// last row being open-ended. For example [11, 21] gives rows 1~10, 11~20 and 21 onward.
        /// </summary>
        private System.Collections.Generic.List<int> _listDiff = new System.Collections.Generic.List<int>();
        /// <summary>
        /// Seeds per range, keyed by the range's exclusive bound, with key 0 for the open-ended
        /// last row; lists are kept sorted and a range may have no entry.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> _dictDiffSeeds = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();

        /// <summary>
        /// Parallel to _delayHideTimes: the entry at the same index is an icon and its remaining
        /// seconds before Update hides it.
        /// </summary>
        private System.Collections.Generic.List<GameObject> _delayHideItems = new System.Collections.Generic.List<GameObject>();
        private System.Collections.Generic.List<float> _delayHideTimes = new System.Collections.Generic.List<float>();

        public static LELevelSeedPanel current { get { return _current; } }

        private void Awake()
        {
            _current = this;
            // Hide returns early when the object is already inactive, so it only acts here if the
            // panel was active in the scene.
            this.Hide();
        }

        private void OnDestroy()
        {
            _current = null;
        }

        private void Update()
        {
            // Walks backwards so RemoveAt on the current entry does not shift entries still to be
            // visited.
            for (int i = _delayHideTimes.Count - 1; i >= 0; i--)
            {
                // Time left after this frame; an icon shown with 2 seconds disappears on the first
                // frame where the summed deltas reach 2.
                float time = _delayHideTimes[i] - Time.deltaTime;
                if (time <= 0)
                {
                    _delayHideItems[i].SetActive(false);
                    _delayHideItems.RemoveAt(i);
                    _delayHideTimes.RemoveAt(i);
                }
                else
                {
                    _delayHideTimes[i] = time;
                }
            }
        }

        public void Show()
        {
            // Hiding first stops any slide still running from an earlier Show before the position
            // is reset.
            this.Hide();

            this.gameObject.SetActive(true);
            // Moves the panel to the end of its siblings so it draws above them; Hide moves it
            // back to the front.
            this.transform.SetAsLastSibling();

            this.InitSeedItems();
            this.InitDiffItems();

            RectTransform contentTrans = this.contentPanel.transform as RectTransform;
            Vector2 contentSize = contentTrans.sizeDelta;

            Vector3 localPos = contentTrans.localPosition;
            // Starts the content left of the origin by half the screen plus half its own width:
            // with a 1920-wide screen and 600-wide content, x is -1260, putting its right edge at
            // -960.
            localPos.x = -(Screen.width + contentSize.x) * 0.5f;
            localPos.y = 0f;
            contentTrans.localPosition = localPos;

            Vector3 targetLocalPos = localPos;
            targetLocalPos.x = 0f;

            // The action targets x 0 with y kept at 0; Hide stops it through StopAllActions.
            this.contentPanel.RunAction(new MTMoveTo(0.2f, targetLocalPos));
        }

        public void Hide()
        {
            // The guard keeps a second Hide from touching actions or sibling order.
            if (this.gameObject.activeSelf == false)
            {
                return;
            }

            this.contentPanel.StopAllActions();

            this.gameObject.SetActive(false);
            this.transform.SetAsFirstSibling();
        }

        public void OnButtonOKClick()
        {
            // Saves the table before OpenLevel can reload the level, so row edits reach the model
            // even when the seed changes.
            this.SaveDiffContent();

            this.Hide();

            int currSeedId = LevelEditorController.levelModel.seedId;
            // The seed id is read back from the selected item's label, which InitSeedItems set to
            // the id.
            string strSeedName = this._currSeedItem.GetChild(0).GetComponent<Text>().text;
            int selectedSeedId = int.Parse(strSeedName);

            // Reopens the same level id only when a different seed was picked; otherwise the panel
            // simply closes.
            if (selectedSeedId != currSeedId)
            {
                int levelId = LevelEditorController.levelModel.id;
                LevelEditorController.current.OpenLevel(levelId, selectedSeedId);
            }
        }

        public void OnButtonSeedClick(RectTransform target)
        {
            // Clicking the selected item is a two-step delete: the first click shows its delete
            // icon for 2 seconds, a click while it is visible deletes the seed. Clicking any other
            // item just selects it.
            if (this._currSeedItem == target)
            {
                GameObject iconDel = target.Find("IconDel").gameObject;
                if (iconDel.activeSelf == true)
                {
                    // The icon's pending timer is dropped so Update does not touch it after the
                    // delete.
                    int index = this._delayHideItems.IndexOf(iconDel);
                    if (index != -1)
                    {
                        this._delayHideItems.RemoveAt(index);
                        this._delayHideTimes.RemoveAt(index);
                    }
                    iconDel.SetActive(false);

                    this.DeleteSeed(target);
                }
                else if (target.GetSiblingIndex() > 0)
                {
                    iconDel.SetActive(true);

                    this._delayHideItems.Add(iconDel);
                    this._delayHideTimes.Add(2);
                }
            }
            else
            {
                this.SelectSeedItem(target);
            }
        }

        public void OnBtnDelDiffItemClick(RectTransform item)
        {
            // Rows are children of diffItems in order, so the sibling index is the row index; the
            // delete button is hidden on row 0.
            int index = item.GetSiblingIndex();
            // Deleting the open-ended last row removes the last bound instead, and that bound's
            // seeds move to key 0, so the previous row becomes open-ended with its own seeds. With
            // [11, 21] and {11:[1], 21:[2], 0:[3]}, the result is [11] and {11:[1], 0:[2]}.
            if (index == this._listDiff.Count)
            {
                index--;
                System.Collections.Generic.List<int> listSeedsToClear;
                if (this._dictDiffSeeds.TryGetValue(this._listDiff[index], out listSeedsToClear))
                {
                    if (this._dictDiffSeeds.ContainsKey(0))
                    {
                        this._dictDiffSeeds[0] = listSeedsToClear;
                    }
                    else
                    {
                        this._dictDiffSeeds.Add(0, listSeedsToClear);
                    }
                }
                else if (this._dictDiffSeeds.ContainsKey(0))
                {
                    this._dictDiffSeeds.Remove(0);
                }
            }
            // For any other row its bound and its seeds are dropped, and the next row then starts
            // at the previous bound.
            int level = this._listDiff[index];
            this._listDiff.RemoveAt(index);
            if (this._dictDiffSeeds.ContainsKey(level))
            {
                this._dictDiffSeeds.Remove(level);
            }
            this.UpdateDiffItems();
        }

        /// <summary>
        /// The field shows an inclusive upper level, while the stored value is exclusive (shown +
        /// 1). The new value is clamped between one above the previous bound and one below the next
        /// bound. An empty or non-positive entry restores the old text.
        /// </summary>
        public void OnInputDiffToEndEdit(RectTransform item)
        {
            int index = item.GetSiblingIndex();
            // Zero means there is no neighbour on that side or, for currLevel, that this is the
            // open-ended row.
            int lastLevel = (index > 0) ? this._listDiff[index - 1] : 0;
            int currLevel = (index < this._listDiff.Count) ? this._listDiff[index] : 0;
            int nextLevel = (index + 1 < this._listDiff.Count) ? this._listDiff[index + 1] : 0;
            int level = 0;
            InputField inputTo = item.Find("InputDiffTo").GetComponent<InputField>();
            // A failed parse leaves level at 0 and takes the restore branch.
            int.TryParse(inputTo.text, out level);
            if (level > 0)
            {
                // Shown values are inclusive, so typing 25 means bound 26. With neighbours 11 and
                // 21 it is clamped to 20 (shown 19); typing 5 gives 6, raised to 12 (shown 11).
                level++;
                if (lastLevel > 0 && level <= lastLevel)
                {
                    level = lastLevel + 1;
                }
                if (nextLevel > 0 && level >= nextLevel)
                {
                    level = nextLevel - 1;
                }
            }
            else
            {
                inputTo.text = (currLevel > 0) ? (currLevel - 1).ToString() : string.Empty;
                return;
            }

            // Editing the open-ended row appends a new bound; the seeds it held under key 0 move
            // to that bound, and the newly drawn open-ended row starts empty.
            if (index == this._listDiff.Count)
            {
                if (level == lastLevel)
                {
                    level += 1;
                }
                this._listDiff.Add(level);

                System.Collections.Generic.List<int> listSeedsToClear;
                if (this._dictDiffSeeds.TryGetValue(0, out listSeedsToClear))
                {
                    this._dictDiffSeeds.Add(level, listSeedsToClear);
                    this._dictDiffSeeds.Remove(0);
                }

                this.UpdateDiffItems();
            }
            else if (level != currLevel)
            {
                this._listDiff[index] = level;

                System.Collections.Generic.List<int> listSeedsToClear;
                if (this._dictDiffSeeds.TryGetValue(currLevel, out listSeedsToClear))
                {
                    this._dictDiffSeeds.Add(level, listSeedsToClear);
                    this._dictDiffSeeds.Remove(currLevel);
                }

                this.UpdateDiffItems();
            }
            else
            {
                // Same value as before: the text is rewritten in canonical form, e.g. "010"
                // becomes "10".
                inputTo.text = (currLevel > 0) ? (currLevel - 1).ToString() : string.Empty;
            }
        }

        public void OnBtnDelDiffSeedClick(RectTransform item)
        {
            // The row's dictionary key is rebuilt from its displayed text: shown + 1, or 0 for an
            // empty or non-positive entry, which is how the open-ended row is addressed.
            int level = 0;
            int.TryParse(item.Find("InputDiffTo").GetComponent<InputField>().text, out level);
            if (level > 0)
            {
                level++;
            }
            else
            {
                level = 0;
            }
            Dropdown ddSeed = item.Find("DropdownSeed").GetComponent<Dropdown>();
            int index = ddSeed.value;
            // Dropdown options are built from _listSeedIds in order, so the selected index maps
            // straight to a seed id.
            int seed = this._listSeedIds[index];
            System.Collections.Generic.List<int> listSeeds;
            if (this._dictDiffSeeds.TryGetValue(level, out listSeeds))
            {
                // Removes a single occurrence; the label is only rewritten when something was
                // removed.
                if (listSeeds.Remove(seed))
                {
                    item.Find("TextUseSeed").GetComponent<Text>().text =
                        "Use Seed: " + string.Join(",", System.Array.ConvertAll(listSeeds.ToArray(), System.Convert.ToString));
                }
            }
        }

        public void OnBtnAddDiffSeedClick(RectTransform item)
        {
            int level = 0;
            int.TryParse(item.Find("InputDiffTo").GetComponent<InputField>().text, out level);
            if (level > 0)
            {
                level++;
            }
            else
            {
                level = 0;
            }
            Dropdown ddSeed = item.Find("DropdownSeed").GetComponent<Dropdown>();
            int index = ddSeed.value;
            int seed = this._listSeedIds[index];
            System.Collections.Generic.List<int> listSeeds;
            // A range with no entry yet gets a new list, so adding to the open-ended row creates
            // key 0.
            if (!this._dictDiffSeeds.TryGetValue(level, out listSeeds))
            {
                listSeeds = new System.Collections.Generic.List<int>();
                this._dictDiffSeeds.Add(level, listSeeds);
            }
            listSeeds.Add(seed);
            // Sorted on every add, matching the order ReadDiffContent produces and SaveDiffContent
            // writes.
            listSeeds.Sort();
            item.Find("TextUseSeed").GetComponent<Text>().text =
                "Use Seed: " + string.Join(",", System.Array.ConvertAll(listSeeds.ToArray(), System.Convert.ToString));
        }

        private void InitSeedItems()
        {
            int selectedSeedId = LevelEditorController.levelModel.seedId;
            this._listSeedIds.Clear();
            this._listSeedIds.AddRange(LevelEditorController.levelModel.GetAllSeedIds());
            // Existing children are reused first; beyond them the last used item is cloned, so
            // seedItems needs at least one child when any seed exists.
            int showCount = this.seedItems.childCount;
            int showIdsCount = this._listSeedIds.Count;
            RectTransform lastShowItem = null;
            RectTransform selectedItem = null;
            for (int i = 0; i < showIdsCount; i++)
            {
                int seedId = this._listSeedIds[i];
                if (i < showCount)
                {
                    lastShowItem = this.seedItems.GetChild(i) as RectTransform;
                }
                else
                {
                    lastShowItem = Instantiate(lastShowItem);
                    lastShowItem.SetParent(this.seedItems, false);
                }
                lastShowItem.gameObject.SetActive(true);
                lastShowItem.name = "Seed_" + seedId;
                lastShowItem.GetChild(0).GetComponent<Text>().text = seedId.ToString();
                // Clears a delete icon left visible from an earlier opening.
                lastShowItem.Find("IconDel").gameObject.SetActive(false);
                // If the model's seed id is not among the ids, selectedItem stays null and
                // SelectSeedItem leaves nothing highlighted.
                if (seedId == selectedSeedId)
                {
                    selectedItem = lastShowItem;
                }
            }
            for (int i = showIdsCount; i < showCount; i++)
            {
                lastShowItem = this.seedItems.GetChild(i) as RectTransform;
                lastShowItem.name = "Seed_?";
                lastShowItem.gameObject.SetActive(false);
            }

            this.UpdateSeedItemsSize();

            this.SelectSeedItem(selectedItem);
        }

        private void UpdateSeedItemsSize()
        {
            Vector2 size = this.seedItems.sizeDelta;
            // Each item is given 60 units of width, so 10 seeds make the strip 600 wide.
            size.x = this._listSeedIds.Count * 60;
            this.seedItems.sizeDelta = size;

            // Scrolling is enabled only when the strip is wider than the scroller's own rect.
            this.seedScroller.enabled = (size.x > (this.seedScroller.transform as RectTransform).rect.width);
        }

        private void SelectSeedItem(RectTransform target)
        {
            // Cleared first so a target that is not among the active items leaves no selection.
            this._currSeedItem = null;

            int showCount = this.seedItems.childCount;
            for (int i = 0; i < showCount; i++)
            {
                RectTransform item = this.seedItems.GetChild(i) as RectTransform;
                // Active items are kept at the front (DeleteSeed moves hidden ones to the end), so
                // the first inactive child ends the scan.
                if (item.gameObject.activeSelf == false)
                {
                    break;
                }

                // The target gets the second colour and becomes _currSeedItem; every other active
                // item gets the first.
                if (item != target)
                {
                    item.GetComponent<Image>().color = new Color32(0x3a, 0x39, 0x37, 0xff);
                }
                else
                {
                    item.GetComponent<Image>().color = new Color32(0x79, 0x79, 0x79, 0xff);
                    this._currSeedItem = item;
                }
            }
        }

        private void InitDiffItems()
        {
            this.ReadDiffContent();
            // Passing true refreshes every row's seed dropdown, needed because the seed list was
            // just reloaded.
            this.UpdateDiffItems(true);
        }

        private void UpdateDiffItems(bool updateDropdownSeed = false)
        {
            int remainCount = this.diffItems.childCount;
            // One row per bound plus the open-ended row, whose level is 0.
            int currentCount = this._listDiff.Count + 1;
            RectTransform lastShowItem = null;
            int lastLevel = 0;
            for (int i = 0; i < currentCount; i++)
            {
                int level = i < this._listDiff.Count ? this._listDiff[i] : 0;
                string useSeedStr = "Use Seed: ";
                System.Collections.Generic.List<int> listSeeds;
                if (this._dictDiffSeeds.TryGetValue(level, out listSeeds))
                {
                    useSeedStr += string.Join(",", System.Array.ConvertAll(listSeeds.ToArray(), System.Convert.ToString));
                }

                if (i < remainCount)
                {
                    lastShowItem = this.diffItems.GetChild(i) as RectTransform;
                }
                else
                {
                    // Rows beyond the existing children are cloned from the previous row, so
                    // diffItems needs at least one child.
                    lastShowItem = Instantiate(lastShowItem);
                    lastShowItem.SetParent(this.diffItems, false);
                }
                lastShowItem.gameObject.SetActive(true);
                lastShowItem.name = "Diff_" + level;
                lastShowItem.Find("ButtonDelItem").gameObject.SetActive(i > 0);
                // A row starts at the previous bound, which as an exclusive bound equals the first
                // level of this range; the first row starts at 1. [11, 21] draws "1 ~ 10", "11 ~
                // 20" and "21 ~ " with an empty field.
                lastShowItem.Find("TextDiffFrom").GetComponent<Text>().text =
                    (lastLevel > 0 ? lastLevel.ToString() : "1") + " ~ ";
                lastShowItem.Find("InputDiffTo").GetComponent<InputField>().text =
                    (level > 0) ? (level - 1).ToString() : string.Empty;
                lastShowItem.Find("TextUseSeed").GetComponent<Text>().text = useSeedStr;
                if (updateDropdownSeed)
                {
                    this.InitDropdownSeed(lastShowItem.Find("DropdownSeed").GetComponent<Dropdown>());
                }
                lastLevel = level;
            }
            for (int i = currentCount; i < remainCount; i++)
            {
                lastShowItem = this.diffItems.GetChild(i) as RectTransform;
                lastShowItem.name = "Diff_?";
                // Hidden rows get their dropdown refreshed too, so a row revealed later by a
                // redraw without refresh already lists the current seeds.
                if (updateDropdownSeed)
                {
                    this.InitDropdownSeed(lastShowItem.Find("DropdownSeed").GetComponent<Dropdown>());
                }
                lastShowItem.gameObject.SetActive(false);
            }

            Vector2 size = this.diffItems.sizeDelta;
            // 40 units per row plus 10: three rows make 130.
            size.y = currentCount * 40 + 10;
            this.diffItems.sizeDelta = size;

            this.diffScroller.enabled = (size.y > (this.diffScroller.transform as RectTransform).rect.height);
        }

        private void InitDropdownSeed(Dropdown target, int showSeed = -1)
        {
            System.Collections.Generic.List<Dropdown.OptionData> options = target.options;
            string showText = null;
            // The previous choice is remembered by its text, since indexes shift when seeds are
            // removed.
            int prevSelect = target.value;
            if (showSeed >= 0)
            {
                // A non-negative showSeed selects that seed instead of the previous choice.
                showText = "Seed " + showSeed;
            }
            else if (prevSelect >= 0 && prevSelect < options.Count)
            {
                showText = options[target.value].text;
            }
            target.ClearOptions();
            prevSelect = -1;
            for (int n = this._listSeedIds.Count, i = 0; i < n; i++)
            {
                string text = "Seed " + this._listSeedIds[i];
                // New options are appended to the list taken from target.options before clearing.
                options.Add(new Dropdown.OptionData(text));
                if (prevSelect == -1)
                {
                    if (text == showText)
                    {
                        prevSelect = i;
                    }
                }
            }
            // Falls back to the first seed when the remembered one is gone, e.g. after it was
            // deleted.
            if (prevSelect == -1)
            {
                prevSelect = 0;
            }
            target.value = prevSelect;
            target.RefreshShownValue();
        }

        private void DeleteSeed(RectTransform target)
        {
            // Parsed from the item's label, as set by InitSeedItems.
            int seed = int.Parse(target.GetChild(0).GetComponent<Text>().text);
            bool isSucc = LevelEditorController.current.DeleteCurrLevelSeed(seed);
            if (isSucc)
            {
                // Moved to the end and hidden so active items stay contiguous at the front, which
                // SelectSeedItem's scan relies on.
                target.SetAsLastSibling();
                target.name = "Seed_?";
                target.gameObject.SetActive(false);

                this._listSeedIds.Remove(seed);

                this.UpdateSeedItemsSize();

                if (this._currSeedItem == target)
                {
                    // If no seed remains, child 0 is inactive and nothing gets selected.
                    this.SelectSeedItem(this.seedItems.GetChild(0) as RectTransform);
                }

                // The deleted seed is removed from every range, then rows and all dropdowns are
                // rebuilt.
                this.ClearDiffSeed(seed);
                this.UpdateDiffItems(true);
            }
        }

        private bool ClearDiffSeed(int seed)
        {
            bool hasFound = false;
            // Every occurrence is removed from every list, iterating backwards so removals do not
            // skip entries; returns whether any was found.
            foreach (System.Collections.Generic.List<int> listSeeds in this._dictDiffSeeds.Values)
            {
                for (int i = listSeeds.Count - 1; i >= 0; i--)
                {
                    if (listSeeds[i] == seed)
                    {
                        listSeeds.RemoveAt(i);
                        if (hasFound == false)
                        {
                            hasFound = true;
                        }
                    }
                }
            }
            return hasFound;
        }

        private void ReadDiffContent()
        {
            this._listDiff.Clear();
            this._dictDiffSeeds.Clear();

            string diffContent = LevelEditorController.levelModel.diffContent;
            if (!string.IsNullOrEmpty(diffContent))
            {
                // Segments are "bound:seeds" separated by ';', seeds by ','; a segment without ':'
                // belongs to key 0. "11:1,2;21:3;4,5" gives [11, 21] and {11:[1,2], 21:[3],
                // 0:[4,5]}.
                string[] arrDiffContent = diffContent.Split(new char[] { ';' });
                for (int j = 0, m = arrDiffContent.Length; j < m; j++)
                {
                    string strLine = arrDiffContent[j];
                    if (string.IsNullOrEmpty(strLine))
                    {
                        // Skips empty segments such as the one after a trailing ';'.
                        continue;
                    }

                    int level = 0;
                    int index = strLine.IndexOf(':');
                    if (index != -1)
                    {
                        // int.Parse throws on malformed text; nothing here catches it.
                        level = int.Parse(strLine.Substring(0, index));
                    }
                    System.Collections.Generic.List<int> listSeeds;
                    // Repeated bounds merge into one list and enter _listDiff only once; an
                    // explicit "0:" segment goes to key 0 without becoming a bound.
                    if (!this._dictDiffSeeds.TryGetValue(level, out listSeeds))
                    {
                        listSeeds = new System.Collections.Generic.List<int>();
                        this._dictDiffSeeds.Add(level, listSeeds);
                        if (level > 0)
                        {
                            this._listDiff.Add(level);
                        }
                    }

                    // With index -1, Substring(0) takes the whole segment as the seed list.
                    string[] arrSeeds = strLine.Substring(index + 1).Split(',');
                    for (int k = 0, l = arrSeeds.Length; k < l; k++)
                    {
                        int seed = int.Parse(arrSeeds[k]);
                        listSeeds.Add(seed);
                    }
                    listSeeds.Sort();
                }

                // Sorted because rows are drawn assuming ascending bounds.
                this._listDiff.Sort();
            }
        }

        private void SaveDiffContent()
        {
            var sb = new System.Text.StringBuilder();
            // Bounds whose seed list is missing or empty are not written, so such ranges vanish on
            // the next read.
            for (int i = 0, n = this._listDiff.Count; i < n; i++)
            {
                int level = this._listDiff[i];
                System.Collections.Generic.List<int> listSeeds;
                if (this._dictDiffSeeds.TryGetValue(level, out listSeeds))
                {
                    if (listSeeds.Count > 0)
                    {
                        sb.Append(level);
                        sb.Append(":");
                        sb.Append(string.Join(",", System.Array.ConvertAll(listSeeds.ToArray(), System.Convert.ToString)));
                        sb.Append(";");
                    }
                }
            }
            System.Collections.Generic.List<int> listNormalSeeds;
            if (this._dictDiffSeeds.TryGetValue(0, out listNormalSeeds))
            {
                if (listNormalSeeds.Count > 0)
                {
                    // Key 0 seeds come last with no ':' or trailing ';', the form ReadDiffContent
                    // reads as the open-ended row. Writing the example table back gives
                    // "11:1,2;21:3;4,5".
                    sb.Append(string.Join(",", System.Array.ConvertAll(listNormalSeeds.ToArray(), System.Convert.ToString)));
                }
            }

            string diffContent = sb.ToString();
            LevelEditorController.levelModel.diffContent = diffContent;
        }
    }
}
