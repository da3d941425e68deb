/*
 * Paper icon on the level start box that shows levelWinGet as x followed by the number. On click,
 * if the linked start box is still visible and active, it closes that box and opens the daily-win
 * panel with open type 4, then tracks the click. Until Init supplies the box, clicks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyWinLevelStart : MonoBehaviour 
{
    public Button paperBtn;
    public Text numText;

    protected LevelStart _startBox;

    void Start()
    {
        numText.text = string.Format("x{0}", DailyWinActivityConfig.Instance.staticItem.levelWinGet.ToString());
        paperBtn.onClick.AddListener(() =>
            {
                if (PopupPanelManager.Current == null)
                {
                    return;
                }

                if (_startBox != null && _startBox.IsHiding() == false && _startBox.isActiveAndEnabled)
                {
                    PopupPanelManager.Current.HideStartBox(_startBox, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
                    PopupPanelManager.Current.ShowDailyWinActivityMainUI(4);

                    //埋点
                    Tracker.Instance.TrackDailyWinLevelStartIcon("1", DailyWinActivityConfig.Instance.staticItem.levelWinGet.ToString());
                }
            });
    }

    public void Init(LevelStart levelStartBox)
    {
        _startBox = levelStartBox;
    }
}
