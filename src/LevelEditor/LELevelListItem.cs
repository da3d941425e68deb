/*
 * Renders one row of the level list and reports clicks on it back to the list panel. The panel's
 * fill logic calls SetData with the row's position in the filtered list, the level id and its
 * metadata. OnClick sends that same position to the LELevelListPanel found among its parents on
 * the first click. Selected toggles a child named Selector.
 */
using UnityEngine;
using System;
using System.Text;
using UnityEngine.UI;
using QuabeRex.Utils;
using QuabeRex.Actions;
using LevelEditor;
using System.Linq;

namespace LevelEditor
{
    public class LELevelListItem : MonoBehaviour
    {
        LELevelListPanel _list;
        Image _bgImg;
        Text _textLevel;
        Text _textAuthor;
        Text _textTime;
        Text _textTags;
        GameObject _selector;
        int _index;

        public int Index
        {
            get
            {
                return _index;
            }
        }

        public bool Selected
        {
            get
            {
                return _selector.activeSelf;
            }
            set
            {
                _selector.SetActive(value);
            }
        }

        void Awake()
        {
            _bgImg = GetComponent<Image>();
            // Child order is fixed: children 0 to 3 must hold the level, author, time and tags
            // texts, in that order.
            _textLevel = transform.GetChild(0).GetComponent<Text>();
            _textAuthor = transform.GetChild(1).GetComponent<Text>();
            _textTime = transform.GetChild(2).GetComponent<Text>();
            _textTags = transform.GetChild(3).GetComponent<Text>();
            _selector = transform.Find("Selector").gameObject;
        }

        public void OnClick()
        {
            if(_list == null)
            {
                _list = GetComponentInParent<LELevelListPanel>();
            }
            _list.OnLevelItemClick(_index);
        }

        public void SetData(int index, int level, MTJSONObject metaData, bool selected)
        {
            _index = index;
            // set bg color
            bool changed = LevelEditorController.IsLevelDataChanged(metaData);
            bool isNew = LevelEditorController.IsNewLevelData(metaData);

            string author = metaData["currAuthor"].s;
            string[] tags = metaData["predefTags"].s.Split(',');
            // A Book pattern is recomputed through the controller before the background colour is
            // chosen, so the colour follows that result rather than the stored value.
            LELevelPattern pattern = DataUtil.ParseEnum<LELevelPattern>(metaData.GetString("pattern", String.Empty));
            if(pattern == LELevelPattern.Book)
            {
                pattern = LevelEditorController.current.UpdateLevelMetaPattern(level, metaData);
            }
            _bgImg.color = LELevelModel.GetLevelPatternColor(pattern);
            
            _textLevel.text = level.ToString();
            // New levels show green, changed levels red and all others black; new wins when both
            // flags are set.
            _textLevel.color = isNew ? new Color(0f, 0.58823529f, 0f) : changed ? Color.red : Color.black;
            _textAuthor.text = author;
            // lastTime is read as seconds since the Unix epoch and shown as a day; new levels show
            // no date.
            _textTime.text = isNew ? string.Empty : new DateTime(1970, 1, 1).AddSeconds(metaData["lastTime"].i).ToString("yyyy-MM-dd");
            // The first two comma-separated predefTags entries are left out, so "x,y,book,seed"
            // shows "[book] [seed]".
            _textTags.text = "[" + String.Join("] [", tags, 2, tags.Length - 2) + "]";

            _selector.SetActive(selected);
        }
    }
}
