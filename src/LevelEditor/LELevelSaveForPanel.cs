/*
 * Shows a popup that asks for a target version and level number and reports the choice through a
 * callback. Show stores the callback and slides the content in. OK passes the parsed version and
 * level, and Close passes -1 for both. CallCallback clears the stored callback before calling it,
 * so each Show yields at most one report. The version dropdown is filled from the controller's
 * version list, without the editor's current version.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using QuabeRex.Actions;
using LevelEditor;

namespace LevelEditor
{
    public class LELevelSaveForPanel : MonoBehaviour
    {
        public GameObject contentPanel;
        public Dropdown dropdownVersion;
        public InputField inputLevel;

        static LELevelSaveForPanel _current;
        Action<int, int> _callback; // (version, level)

        public static LELevelSaveForPanel current
        {
            get
            {
                return _current;
            }
        }

        public int version
        {
            get
            {
                // The dropdown caption is parsed as the version; an empty caption gives 0.
                string content = dropdownVersion.captionText.text;
                if(string.IsNullOrEmpty(content))
                {
                    return 0;
                }

                return int.Parse(content);
            }
        }

        public int level
        {
            get
            {
                // Empty input gives 0; OK checks that the text parses before reading this.
                string content = inputLevel.text;
                if(string.IsNullOrEmpty(content))
                {
                    return 0;
                }

                return int.Parse(content);
            }
        }

        void Awake()
        {
            _current = this;

            // The panel starts inactive until Show is called.
            Hide();
        }

        void Start()
        {
            RefreshDropdownVersion(0);
        }

        void OnDestroy()
        {
            _current = null;
        }

        public void Show(int toLevel, Action<int, int> callback)
        {
            // Calling Hide first stops any slide still running from an earlier Show.
            Hide();

            gameObject.SetActive(true);
            transform.SetAsLastSibling();
            _callback = callback;
            inputLevel.text = toLevel.ToString();

            // play popup animation
            RectTransform cp = contentPanel.transform as RectTransform;
            Vector2 size = cp.sizeDelta;
            Vector3 currPos = cp.localPosition;
            // The content starts just off the left edge: with a 1080-wide screen and 600-wide
            // content, x is -840. It then moves to 0 over 0.2 seconds.
            currPos.x = -(Screen.width + size.x) * 0.5f;
            currPos.y = 0;
            cp.localPosition = currPos;

            Vector3 toPos = currPos;
            toPos.x = 0;
            contentPanel.RunAction(new MTMoveTo(0.2f, toPos));
        }

        public void Hide()
        {
            if(!gameObject.activeSelf)
            {
                return;
            }

            contentPanel.StopAllActions();
            gameObject.SetActive(false);
            transform.SetAsFirstSibling();
        }

        public void OnButtonRefreshClick()
        {
            // Reloads the versions and keeps the one currently shown selected if it is still
            // listed.
            RefreshDropdownVersion(version);
        }

        public void OnButtonCloseClick()
        {
            Hide();
            CallCallback(-1, -1);
        }

        public void OnButtonOKClick()
        {
            // An empty or non-numeric level field leaves the popup open.
            int parsedLevel;
            if(string.IsNullOrEmpty(inputLevel.text) || !int.TryParse(inputLevel.text, out parsedLevel))
            {
                return;
            }

            Hide();
            CallCallback(version, level);
        }

        void CallCallback(int version, int level)
        {
            if(_callback != null)
            {
                // The callback is cleared before it runs, so a callback that calls Show again
                // keeps its new callback.
                var cb = _callback;
                _callback = null;
                cb(version, level);
            }
        }

        void RefreshDropdownVersion(int selectedVersion = 0)
        {
            dropdownVersion.ClearOptions();

            // Options are cleared at once and refilled when the controller delivers the version
            // list.
            LevelEditorController.current.PullAllVersions((int[] versions) =>
            {
                int currVersion = LevelEditorController.model.version;
                int selectedValue = 0;
                var options = dropdownVersion.options;
                for(int i = 0, imax = versions.Length; i < imax; i++)
                {
                    int version = versions[i];
                    if(version == currVersion)
                    {
                        continue;
                    }

                    if(version == selectedVersion)
                    {
                        // The index counts only the options added, so skipping the current version
                        // shifts it. With versions 1, 2 and 3, current 2 and selected 3, the
                        // options are 1 and 3 and the value is 1. A selection that is not listed
                        // falls back to 0.
                        selectedValue = options.Count;
                    }
                    options.Add(new Dropdown.OptionData(version.ToString()));
                }

                dropdownVersion.value = selectedValue;
                dropdownVersion.RefreshShownValue();
            });
        }
    }
}
