/*
 * Shows or hides two optional decoration objects on the level button for the Easter activity,
 * following the activity manager's answer for that activity; Awake stores the component in the
 * static Instance and applies the current state at once, and other code can call UpdateView later
 * to re-sync it.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class EasterDayActivityLvBtnDeco : MonoBehaviour
{
    public static EasterDayActivityLvBtnDeco Instance { get; private set; }

    public GameObject normalLvBtnDeco;
    public GameObject bonusLvBtnDeco;

    public void Awake()
    {
        Instance = this;
        UpdateView();
    }

    public void UpdateView()
    {
        if(Singleton<ActivityManager>.Instance.GetIsShowLvBtnDeco(ActivityType.EasterDay))
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    private void Show()
    {
        // Either decoration field may be left unassigned in the Inspector; a null one is skipped
        // here and in Hide.
        if (normalLvBtnDeco != null)
        {
            normalLvBtnDeco.SetActive(true);
        }
        if(bonusLvBtnDeco != null)
        {
            bonusLvBtnDeco.SetActive(true);
        }
    }

    private void Hide()
    {
        if (normalLvBtnDeco != null)
        {
            normalLvBtnDeco.SetActive(false);
        }
        if (bonusLvBtnDeco != null)
        {
            bonusLvBtnDeco.SetActive(false);
        }
    }
}
