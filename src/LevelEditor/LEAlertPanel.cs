/*
 * Shows one modal alert in front of its sibling objects. Show fills in the message, tints the
 * background by message type, sizes the scroll area and the panel to fit the text, sets up to
 * three buttons from option bit flags, and slides the panel in from the left. With no buttons, the
 * alert closes itself after a delay or when the panel is clicked. With buttons, it waits for
 * OnButtonClick. On either path, Hide runs first and then the stored callback receives the chosen
 * option at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;
using QuabeRex.Actions;

namespace LevelEditor
{
    /// <summary>
    /// クリックイベント追加可能なパネル
    /// </summary>
    public class LEAlertPanel : MonoBehaviour
    {
        #region 変数宣言
        /// <summary>
        /// The message types only pick the background tint in Show; any value other than
        /// WARNING_MESSAGE or ERROR_MESSAGE leaves the background white.
        /// </summary>
        public const int PLAIN_MESSAGE = 1;

        public const int WARNING_MESSAGE = 2;

        public const int ERROR_MESSAGE = 3;

        /// <summary>
        /// The options are bit flags (YES 1, NO 2, OK 4, CANCEL 8), and the combined values are
        /// their ORs, e.g. YES_NO_CANCEL_OPTION 11 = 1|2|8 and OK_CANCEL_OPTION 12 = 4|8.
        /// </summary>
        public const int NONE_OPTION = 0;

        public const int YES_OPTION = 1;

        public const int NO_OPTION = 2;

        public const int OK_OPTION = 4;

        public const int CANCEL_OPTION = 8;

        public const int YES_NO_OPTION = 3;

        public const int YES_NO_CANCEL_OPTION = 11;

        public const int OK_CANCEL_OPTION = 12;

        // The names the editor's controller and level list pass for the options above.
        public const int NORMAL = NONE_OPTION;
        public const int OK = OK_OPTION;
        public const int YES = YES_OPTION;
        public const int NO = NO_OPTION;
        public const int YESNO = YES_NO_OPTION;
        public const int YESNOCANCEL = YES_NO_CANCEL_OPTION;

        /// <summary>
        /// CONFIRM_CANCEL requests the OK and Cancel buttons, and OPTION_RESULT.CONFIRM equals the
        /// value OnButtonClick reports for the OK button.
        /// </summary>
        public static class OPTION_TYPE
        {
            public const int CONFIRM_CANCEL = OK_CANCEL_OPTION;
        }

        public static class OPTION_RESULT
        {
            public const int CONFIRM = OK_OPTION;
        }

        /// <summary>
        /// Backs the static current property; Awake sets it and OnDestroy clears it.
        /// </summary>
        private static LEAlertPanel _current;

        public GameObject contentPanel;

        public ScrollRect scrollText;

        public Text messageText;

        public GameObject button0;

        public GameObject button1;

        public GameObject button2;
        #endregion

        #region プロパティ
        public static LEAlertPanel current
        {
            get{ return _current; }
        }
        #endregion

        #region メッセージ

        private Text _text0;

        private Text _text1;

        private Text _text2;

        /// <summary>
        /// Flags of the alert now showing; only NONE_OPTION lets a click on the panel itself
        /// dismiss it.
        /// </summary>
        private int _optionType;

        /// <summary>
        /// The alert's callback, which is cleared just before it is invoked.
        /// </summary>
        private Action<int> _callback;

        /// <summary>
        /// Awake only runs on an active object, so the Hide at the end passes its guard and keeps
        /// the panel hidden until Show is called.
        /// </summary>
        void Awake()
        {
            _current = this;

            _text0 = button0.GetComponentInChildren<Text>();
            _text1 = button1.GetComponentInChildren<Text>();
            _text2 = button2.GetComponentInChildren<Text>();

            // Every click on the panel object goes to OnClick, which only acts for alerts without
            // buttons.
            EventTriggerListener.Get(gameObject).onClick += OnClick;

            Hide();
        }

        void OnDestroy()
        {
            _current = null;
            _callback = null;
        }

        /// <param name="message">
        /// A <see cref="System.String"/>
        /// </param>
        /// <param name="optionType">
        /// A <see cref="System.Int32"/>
        /// </param>
        /// <param name="callback">
        /// A <see cref="Action{Int32}"/>
        /// </param>
        /// <param name="messageType">
        /// A <see cref="System.Int32"/>
        /// </param>
        /// <param name="messageAlign">
        /// A <see cref="TextAnchor"/>
        /// </param>
        public void Show(string message, int optionType = NONE_OPTION, Action<int> callback = null,
            int messageType = PLAIN_MESSAGE, TextAnchor messageAlign = TextAnchor.UpperCenter)
        {
            // Hiding first stops a previous alert's move or fade and restores its alpha. The
            // previous callback is dropped uncalled, because it is overwritten below.
            Hide();

            gameObject.SetActive(true);
            transform.SetAsLastSibling();

            messageText.text = message;
            messageText.alignment = messageAlign;

            _optionType = optionType;
            _callback = callback;

            // 设置背景颜色
            Color backgroundColor = new Color(1f, 1f, 1f);
            // Error gives red (1,0,0), warning gives orange (1,0.5,0), and plain stays white.
            switch (messageType)
            {
                case ERROR_MESSAGE:
                    backgroundColor.g = 0f;
                    backgroundColor.b = 0f;
                    break;
                case WARNING_MESSAGE:
                    backgroundColor.g = 0.5f;
                    backgroundColor.b = 0f;
                    break;
            }
            contentPanel.GetComponent<Image>().color = backgroundColor;

            // setup scrollText size
            scrollText.verticalNormalizedPosition = 1;
            Vector2 size = (scrollText.transform as RectTransform).sizeDelta;
            float textHeight = messageText.transform.GetComponent<RectTransform>().sizeDelta.y;
            // The scroll height is clamped to 150..500. For example, text 80 high gives 100, so
            // the area is 150; text 600 high gives 620, so it is 500.
            float messageHeight = textHeight + 20;
            if (messageHeight > 150f)
            {
                size.y = Mathf.Min(messageHeight, 500f);
            }
            else
            {
                size.y = 150f;
            }
            (scrollText.transform as RectTransform).sizeDelta = size;
            // Vertical scrolling is switched on only when the text exceeds the 500 cap.
            scrollText.vertical = messageHeight > size.y;

            // Without scrolling the value is zero or negative, e.g. (100 - 150) * 0.5 = -25.
            float paddingTop = scrollText.vertical ? 0f : ((messageHeight - size.y) * 0.5f);
            messageText.transform.SetPositionY(paddingTop, true);

            RectTransform panelRt = contentPanel.transform as RectTransform;
            Vector2 panelSize = panelRt.sizeDelta;
            Vector2 buttonSize = (button0.transform as RectTransform).sizeDelta;

            button0.SetActive(false);
            button1.SetActive(false);
            button2.SetActive(false);
            // The panel height is the scroll area plus 30, plus the button height and 10 more when
            // buttons are shown.
            if (_optionType == NONE_OPTION)
            {
                panelSize.y = size.y + 30f;
            }
            else
            {
                panelSize.y = size.y + 30f + buttonSize.y + 10;

                // calculate position of x for each button
                List<RectTransform> buttonOfTransformList = new List<RectTransform>(3);

                // YES or OK
                if ((_optionType & (YES_OPTION | OK_OPTION)) != 0)
                {
                    button0.SetActive(true);
                    // If both YES and OK are set, button0 reads "Yes", which matches the result
                    // OnButtonClick reports.
                    _text0.text = ((_optionType & YES_OPTION) != 0) ? "Yes" : "OK";
                    buttonOfTransformList.Add(button0.transform as RectTransform);
                }
                if ((_optionType & NO_OPTION) != 0)
                {
                    button1.SetActive(true);
                    _text1.text = "No";
                    buttonOfTransformList.Add(button1.transform as RectTransform);
                }
                if ((_optionType & CANCEL_OPTION) != 0)
                {
                    button2.SetActive(true);
                    _text2.text = "Cancel";
                    buttonOfTransformList.Add(button2.transform as RectTransform);
                }

                // setup position
                float offsetX = buttonSize.x + 50;
                // Visible buttons are spaced offsetX apart around x = 0. For three buttons that
                // gives -offsetX, 0 and +offsetX; for two, ±0.5·offsetX; for one, 0.
                float startPositionX = 0.5f * (1 - buttonOfTransformList.Count) * offsetX;
                for (int i = 0, count = buttonOfTransformList.Count; i < count; ++i)
                {
                    buttonOfTransformList[i].SetPositionX(startPositionX + i * offsetX, true);
                }
            }

            panelRt.sizeDelta = panelSize;

            Vector3 showPos = panelRt.localPosition;
            // The panel starts just past the left screen edge and moves to x = 0 over 0.2 seconds.
            showPos.x = -(Screen.width + panelSize.x) * 0.5f;
            showPos.y = 0;
            panelRt.localPosition = showPos;

            Vector3 topPos = showPos;
            topPos.x = 0;

            // A button-less alert gets a move-in, a 4-second delay, a 0.2-second fade and a call
            // to Hide, so it leaves on its own. Alerts with buttons only move in.
            if (_optionType == NONE_OPTION)
            {
                contentPanel.RunActions(new MTMoveTo(0.2f, topPos, false), new MTDelayTime(4f), new MTFadeOut(0.2f), new MTCallFunc(Hide));
            }
            else
            {
                contentPanel.RunAction(new MTMoveTo(0.2f, topPos, false));
            }
        }

        public void Hide()
        {
            // The guard makes repeated calls harmless, e.g. Show on a hidden panel, or the Hide
            // queued at the end of the action list after a click already closed the alert.
            if (!gameObject.activeSelf) return;

            contentPanel.StopAllActions();
            // Alpha is restored because a fade interrupted by StopAllActions would otherwise leave
            // the next alert transparent.
            contentPanel.SetAlpha(1f);

            gameObject.SetActive(false);
            transform.SetAsFirstSibling();
        }

        /// <param name="target">
        /// A <see cref="GameObject"/>
        /// </param>
        public void OnClick(GameObject target)
        {
            // While buttons are shown, only OnButtonClick may close the alert.
            if (_optionType != NONE_OPTION)
                return;

            Hide();

            if (_callback != null)
            {
                // The field is cleared before the call, so the callback fires once, and a callback
                // that calls Show can store a new callback without it being wiped.
                Action<int> callback = _callback;
                _callback = null;
                callback(NONE_OPTION);
            }
        }

        /// <param name="button">
        /// A <see cref="GameObject"/>
        /// </param>
        public void OnButtonClick(GameObject button)
        {
            Hide();

            if (_callback != null)
            {
                Action<int> callback = _callback;
                _callback = null;
                int option = NONE_OPTION;
                // button0 yields YES_OPTION in preference to OK_OPTION. A button that matches none
                // of the three reports NONE_OPTION.
                if (button == button0)
                {
                    if ((_optionType & YES_OPTION) != 0)
                    {
                        option = YES_OPTION;
                    }
                    else if ((_optionType & OK_OPTION) != 0)
                    {
                        option = OK_OPTION;
                    }
                }
                else if (button == button1)
                {
                    option = NO_OPTION;
                }
                else if (button == button2)
                {
                    option = CANCEL_OPTION;
                }

                callback(option);
            }
        }
        #endregion
    }
}
