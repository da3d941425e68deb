/*
 * Displays the next level to play on the map and opens the start box for it; the number refreshes
 * whenever the UserLevel model property changes.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class MapMain : MonoBehaviour
{
    public GameObject buttonHome;
    public GameObject buttonPlay;
    public Text levelNum;
    int _level = 1;

    void Awake()
    {
        ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), OnInfoChanged);
    }

    void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.UserLevel.ToString(), OnInfoChanged);
    }

    public void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }

    public void OnHomeClick()
    {

    }

    public void OnPlayClick()
    {
        TutorManager.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowStartBox(_level, PopupPanelWayType.Normal, ShowStartBoxReason.fromMapButton);
    }

    void UpdateView()
    {
        if (GameManager.Instance != null && GameManager.Instance.User != null)
        {
            // One past the highest cleared level, e.g. CurrMaxLevel 12 shows 13; without a user it
            // keeps its last value, initially 1.
            _level = GameManager.Instance.User.CurrMaxLevel + 1;
        }
        levelNum.text = string.Format("{0}", _level);
    }
}
