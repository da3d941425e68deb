// Stands in for UnityEngine.UI.InputField: it holds the text (shown in its text component) and, for the
// host's `type` (EngineHost.InputFeed.Type), takes typed characters one by one through onValidateInput,
// the content type and the character limit, calling onValueChanged on each change and onEndEdit at the end.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber, DecimalNumber }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private string m_Text = string.Empty;
        private OnValidateInput m_OnValidateInput;
        private bool m_Focused;

        protected InputField() { }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (m_Text == v) return;
                m_Text = v;
                if (m_TextComponent != null) m_TextComponent.text = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        /// <summary>A blank Text child named Placeholder if none was set, as the missing prefab would have had one.</summary>
        public Graphic placeholder
        {
            get
            {
                if (m_Placeholder == null) m_Placeholder = BlankPart.Make<Text>(this, "Placeholder");
                return m_Placeholder;
            }
            set { m_Placeholder = value; }
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set { m_ContentType = value; }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); }
        }

        public OnValidateInput onValidateInput
        {
            get { return m_OnValidateInput; }
            set { m_OnValidateInput = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public bool isFocused
        {
            get { return m_Focused; }
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable()) m_Focused = true;
        }


        /// <summary>
        /// A player's typing into the field: focus selects the whole text, so the typed characters replace it;
        /// each character passes onValidateInput (a '\0' answer drops it), the content type and the limit;
        /// leaving the field calls onEndEdit. False when the field takes no input.
        /// </summary>
        internal bool TypeText(string typed)
        {
            ActivateInputField();
            if (!m_Focused) return false;
            text = string.Empty;
            foreach (char c in typed)
            {
                if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) break;
                char ch = c;
                if (m_OnValidateInput != null) ch = m_OnValidateInput(m_Text, m_Text.Length, ch);
                if (ch == '\0' || !Accepts(ch)) continue;
                text = m_Text + ch;
            }
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
            return true;
        }

        private bool Accepts(char ch)
        {
            if (m_ContentType == ContentType.IntegerNumber)
                return (ch >= '0' && ch <= '9') || (ch == '-' && m_Text.Length == 0);
            if (m_ContentType == ContentType.DecimalNumber)
                return (ch >= '0' && ch <= '9') || (ch == '-' && m_Text.Length == 0) || (ch == '.' && m_Text.IndexOf('.') < 0);
            return true;
        }
    }
}
