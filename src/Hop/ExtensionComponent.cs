using UnityEngine;

namespace Hop
{
    public static class ExtensionComponent
    {
        /// <summary>Shows or hides the component's object; nothing for a missing component. An extension:
        /// JuicerActivityMapCar calls it on its SkeletonAnimations.</summary>
        public static void SetActive(this Component component, bool active)
        {
            if (component != null)
            {
                component.gameObject.SetActive(active);
            }
        }
    }
}
