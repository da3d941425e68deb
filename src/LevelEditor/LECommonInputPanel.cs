/*
 * Shows a modal dialog asking for one value. Show sets the title, label and default text, limits
 * the field to integers or leaves it free, and slides the panel in from the left. OK with a
 * non-empty field hides the dialog and passes the callback a boxed int or the string; Close hides
 * it and passes null. The callback is released before it runs, so it fires at most once per Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;
using QuabeRex.Actions;

namespace LevelEditor
{
    public class LECommonInputPanel : MonoBehaviour
    {
        #region 変数宣言
        private static LECommonInputPanel _current;

        public GameObject contentPanel;

        public Text textTitle;

        public Text textName;

        public InputField inputValue;

        private Action<object> _callback;

        private bool _isIntValue = true;
        #endregion

        #region プロパティ
        public static LECommonInputPanel current
        {
            get{ return _current; }
        }

        public string value
        {
            get { return inputValue.text; }
        }

        /// <summary>
        /// Returns 0 when the text is not a valid int, e.g. "-" or a number beyond the int range,
        /// since TryParse leaves 0 on failure.
        /// </summary>
        public int intValue
        {
            get
            {
                int iValue = 0;
                int.TryParse(inputValue.text, out iValue);
                return iValue;
            }
        }
        #endregion

        #region メッセージ

        void Awake()
        {
            _current = this;

            Hide();
        }

        void OnDestroy()
        {
            _current = null;
            _callback = null;
        }

        /// <param name="title">
        /// A <see cref="System.String"/>
        /// </param>
        /// <param name="name">
        /// A <see cref="System.String"/>
        /// </param>
        /// <param name="callback">
        /// A <see cref="Action{Object}"/>
        /// </param>
        /// <param name="defaultValue">
        /// A <see cref="System.String"/>
        /// </param>
        /// <param name="isIntValue">
        /// A <see cref="System.Boolean"/>
        /// </param>
        public void Show(string title, string name, Action<object> callback, string defaultValue = "", bool isIntValue = true)
        {
            Hide();

            gameObject.SetActive(true);
            transform.SetAsLastSibling();

            textTitle.text = title;
            textName.text = name;
            _callback = callback;
            inputValue.text = defaultValue;
            _isIntValue = isIntValue;
            // IntegerNumber limits typing to an optional sign and digits, so the text can still be
            // "-" or too large, which intValue turns into 0.
            if (_isIntValue)
            {
                inputValue.contentType = InputField.ContentType.IntegerNumber;
            }
            else
            {
                inputValue.contentType = InputField.ContentType.Standard;
            }

            RectTransform panelRt = contentPanel.transform as RectTransform;
            Vector2 panelSize = panelRt.sizeDelta;

            Vector3 showPos = panelRt.localPosition;
            // The panel starts past the left screen edge and moves to x = 0 over 0.2 seconds.
            showPos.x = -(Screen.width + panelSize.x) * 0.5f;
            showPos.y = 0;
            panelRt.localPosition = showPos;

            Vector3 topPos = showPos;
            topPos.x = 0;

            contentPanel.RunAction(new MTMoveTo(0.2f, topPos, false));
        }

        public void Hide()
        {
            // Returning when already inactive makes the Hide at the start of Show and the one in
            // Awake safe to repeat.
            if (!gameObject.activeSelf) return;

            contentPanel.StopAllActions();

            gameObject.SetActive(false);
            transform.SetAsFirstSibling();
        }

        public void OnButtonCloseClick()
        {
            Hide();

            CallCallback(null);
        }

        public void OnButtonOKClick()
        {
            // An empty field leaves the dialog open without calling back.
            if (string.IsNullOrEmpty(inputValue.text))
                return;

            Hide();

            // The callback gets a boxed int in integer mode and the raw string otherwise, so it
            // must cast to match the isIntValue it passed.
            CallCallback(_isIntValue ? (object)intValue : (object)value);
        }

        /// <param name="value">
        /// A <see cref="System.Object"/>
        /// </param>
        private void CallCallback(object value)
        {
            if (_callback != null)
            {
                // The field is cleared before invoking, so the callback runs once, and a callback
                // that reopens the dialog keeps its newly stored callback.
                Action<object> callback = _callback;
                _callback = null;
                callback(value);
            }
        }
        #endregion
    }
}
