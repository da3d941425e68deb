// Stands in for UnityEngine.UI.Selectable: the interactable flag and the
// Normal/Highlighted/Pressed/Disabled state that pointer events move it through; DoStateTransition is
// called on each change for subclasses to show it (the stand-in itself tints nothing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        [SerializeField] private bool m_Interactable = true;
        private Graphic m_TargetGraphic;
        private bool m_PointerInside;
        private bool m_PointerDown;
        private SelectionState m_State = SelectionState.Normal;

        protected Selectable() { }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                EvaluateAndTransitionToSelectionState();
            }
        }

        /// <summary>The graphic set here, else the object's own, as the editor sets it when the component is added.</summary>
        public Graphic targetGraphic
        {
            get { return m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>(); }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        protected SelectionState currentSelectionState
        {
            get { return m_State; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_PointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        protected override void OnDisable()
        {
            m_PointerInside = false;
            m_PointerDown = false;
            base.OnDisable();
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }

        private void EvaluateAndTransitionToSelectionState()
        {
            SelectionState state;
            if (!IsInteractable()) state = SelectionState.Disabled;
            else if (m_PointerDown) state = SelectionState.Pressed;
            else if (m_PointerInside) state = SelectionState.Highlighted;
            else state = SelectionState.Normal;
            if (state == m_State) return;
            m_State = state;
            if (IsActive()) DoStateTransition(state, false);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_PointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_PointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            m_PointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            m_PointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }
    }
}
