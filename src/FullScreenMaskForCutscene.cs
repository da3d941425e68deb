/*
 * Full-screen cutscene mask. The most recently awakened instance is reachable through Current,
 * starts hidden and clears the reference when destroyed.
 */
using UnityEngine;

public class FullScreenMaskForCutscene : MonoBehaviour
{
    void Awake() {
        _instance = this;
        Hide();
    }

    void OnDestroy() {
        _instance = null;
    }

    private static FullScreenMaskForCutscene _instance = null;
    public static FullScreenMaskForCutscene Current { get { return _instance; } }
    public void Show() {
        this.gameObject.SetActive(true);
    }
    public void Hide() {
        this.gameObject.SetActive(false);
    }
}
