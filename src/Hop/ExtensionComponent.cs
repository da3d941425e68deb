using UnityEngine;

namespace Hop
{
    public static class ExtensionComponent
    {
        /// <summary>Shows or hides the component's object; nothing for a missing component.</summary>
        public static void SetActive(Component component, bool active)
        {
            if (component != null)
            {
                component.gameObject.SetActive(active);
            }
        }
    }
}
