/*
 * Panel for the maintenance notice, kept as a single live instance reachable through Current. Show
 * first hides all four child views, then enables one of three layouts: the new-version view, the
 * main view with the init-state view and an optional localized message, or the main view with the
 * other-state view. Hide clears Current and destroys the object so that a later load can create a
 * new one. GotoStore and QuitGame hand off to the game manager.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class MaintenanceBox : MonoBehaviour
{
    public GameObject newVersionView;
    public GameObject mainView;
    public GameObject initStateView;
    public GameObject otherStateView;

    /// <summary>
    /// Original language key of the init-state description, saved the first time a custom message
    /// replaces it so it can be restored later.
    /// </summary>
    private string _initStateTextKey;

    public static MaintenanceBox Current
    {
        get
        {
            return _current;
        }
    }
    private void Awake()
    {
        // A second instance destroys itself, so Current keeps pointing at the first.
        if (_current != null)
        {
            Destroy(gameObject);
            return;
        }
        _current = this;
    }
    public void Show(bool init,string msg,bool hasNewVersion)
    {
        mainView.SetActive(false);
        newVersionView.SetActive(false);
        initStateView.SetActive(false);
        otherStateView.SetActive(false);
        // A non-init call always shows the other-state layout and ignores msg and hasNewVersion.
        if (init)
        {
            if (hasNewVersion)
            {
                newVersionView.SetActive(true);
            }
            else
            {
                mainView.SetActive(true);
                initStateView.SetActive(true);
                
                // Expects a child named "Description" carrying both Text and UITextLanguage
                // components.
                Text text = initStateView.transform.Find("Description").GetComponent<Text>();
                UITextLanguage uiText = text.GetComponent<UITextLanguage>();
                if (!string.IsNullOrEmpty(msg))
                {
                    if(_initStateTextKey == null)
                    {
                        _initStateTextKey = uiText.langKey;
                    }
                    uiText.langKey = msg;
                    uiText.Refresh();
                }
                else if (_initStateTextKey != null)
                {
                    // An empty message restores the saved key, but only if a custom key was
                    // applied earlier.
                    uiText.langKey = _initStateTextKey;
                    uiText.Refresh();
                }
            }
        }
        else
        {
            mainView.SetActive(true);
            otherStateView.SetActive(true); 
        }
    }

    public void Hide()
    {
        _current = null;
        Destroy(gameObject);
    }

    /// <summary>
    /// True only while this object and the init-state view are both active; MaintenanceWatcher uses
    /// this to decide whether to refresh the startup layout.
    /// </summary>
    public bool IsInInitState()
    {
        return gameObject.activeSelf && initStateView.activeSelf;
    }

    public void GotoStore()
    {
        Singleton<GameManager>.Instance.GotoStore();
    }

    public void QuitGame()
    {
        GameManager.QuitGame();
    }
    
    /// <summary>
    /// Set in Awake and cleared only in Hide.
    /// </summary>
    private static MaintenanceBox _current = null;
}
