/*
 * Switches the button's RectTransform between two layouts configured in the Inspector, one for
 * when an ad option is shown and one for when it is not. In the ad layout it also clears the
 * breathing effect on the button.
 */
using UnityEngine;

public class StartBoxButtonTransSwitch : MonoBehaviour
{
    [System.Serializable]
    public struct TransInfo
    {
        public Vector2 localPos;
        public Vector2 size;
    }

    [SerializeField]
    private TransInfo _infoNotWithAds;
    [SerializeField]
    private TransInfo _infoWithAds;

    public void UpdateInfo(bool withAds)
    {
        TransInfo info = withAds ? _infoWithAds : _infoNotWithAds;

        RectTransform trans = GetComponent<RectTransform>();
        if (trans == null)
        {
            Debug.LogError("StartBoxButtonTransSwitch UpdateInfo trans is null");
            return;
        }
        trans.anchoredPosition = info.localPos;
        trans.sizeDelta = info.size;

        // The breathing action is cleared only in the ad layout; switching back does not restore
        // it.
        if(withAds)
        {
            UIElementEffect effect = GetComponent<UIElementEffect>();
            if(effect != null)
            {
                effect.breatheAction = null;
            }
        }
    }
}
