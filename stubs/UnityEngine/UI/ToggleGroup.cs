// Stands in for UnityEngine.UI.ToggleGroup: of the toggles that name it as their group (Toggle.group), one is
// on at a time: a toggle turned on turns the others off, and unless allowSwitchOff the one on stays on.
namespace UnityEngine.UI
{
    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;

        internal bool AnyOtherOn(Toggle toggle)
        {
            foreach (Toggle t in GetComponentsInChildren<Toggle>(true))
                if (t != toggle && t.group == this && t.isOn) return true;
            return false;
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in GetComponentsInChildren<Toggle>(true))
                if (t != toggle && t.group == this) t.isOn = false;
        }
    }
}
