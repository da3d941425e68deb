// Stands in for UnityEngine.EventSystems.EventSystem, BaseRaycaster, BaseInputModule and
// StandaloneInputModule: the enabled EventSystem is `current`; RaycastAll asks every active raycaster for the
// UI under a screen point, topmost first. The input itself comes from the host (EngineHost.InputFeed), not
// from an input module.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster raycaster in Object.FindObjectsOfType<BaseRaycaster>())
                if (raycaster.IsActive()) raycaster.Raycast(eventData, raycastResults);
            UIHitTest.Sort(raycastResults);
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal abstract Camera eventCamera { get; }

        public virtual int sortOrderPriority
        {
            get { return int.MinValue; }
        }

        internal abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public class StandaloneInputModule : BaseInputModule
    {
        protected StandaloneInputModule() { }
    }
}
