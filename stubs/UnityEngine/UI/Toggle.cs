// Stands in for UnityEngine.UI.Toggle: a pointer click flips isOn while active and interactable; a change
// of isOn calls onValueChanged and shows or hides the checkmark graphic; in a group (ToggleGroup) the others
// are turned off first.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public Graphic graphic;
        public ToggleGroup group;
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        protected Toggle() { }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                if (!value && group != null && !group.allowSwitchOff && !group.AnyOtherOn(this)) return;
                m_IsOn = value;
                if (value && group != null) group.NotifyToggleOn(this);
                if (graphic != null) graphic.enabled = m_IsOn;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }
}
