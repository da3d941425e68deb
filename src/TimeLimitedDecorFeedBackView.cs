/*
 * NPC speech bubble that shows a message and then removes itself. Show activates the dialog and
 * NPC and restarts a three-second timer. Update counts the timer down when auto-close is on, and
 * OnClick ends the bubble on timeout or a direct call.
 */
using UnityEngine;
using UnityEngine.UI;
public class TimeLimitedDecorFeedBackView : MonoBehaviour
{
    [SerializeField]
    private GameObject _dialog;
    [SerializeField]
    private GameObject _NPC;
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Text _text;
    private float MaxShowTime = 3.0f;
    private bool _autoClose = true;
    private bool _isShow;
    private float _lastTime;
    private System.Action _callbcak;

    public void Show(string content, bool isAutoClose = true, System.Action callback = null)
    {
        _dialog.SetActive(true);
        _NPC.SetActive(true);
        _text.text = content;
        _isShow = true;
        _lastTime = MaxShowTime;
        _autoClose = isAutoClose;
        _callbcak = callback;
    }

    void Update()
    {
        if (_isShow && _autoClose)
        {
            _lastTime -= Time.deltaTime;
            // With MaxShowTime 3.0, this fires on the first frame after about 3 seconds.
            if (_lastTime < 0.0f)
            {
                OnClick();
            }
        }
    }
    public void OnClick()
    {
        _dialog.SetActive(false);
        _NPC.SetActive(false);
        _isShow = false;
        QuabeRex.EventManager.ExecuteEvent("TimeLimitedDecorFeedback_Box_Hide_event");
        // Destroy takes effect at the end of the frame, so the callback still runs after it.
        Object.Destroy(gameObject);
        if (_callbcak != null)
        {
            _callbcak();
        }
    }
}
