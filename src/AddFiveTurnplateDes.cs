/*
 * Plays open and close animator states for the turntable description panel. It closes on its own
 * after three seconds, or on a mouse release once it has been open for half a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddFiveTurnplateDes : MonoBehaviour {
    [SerializeField] private Animator _animator;

    private int _animHashClosed;
    private int _animHashClosing;
    private int _animHashOpened;
    /// <summary>
    /// Hash for the opening state, looked up by the exact state name used in the animator.
    /// </summary>
    private int _ainmHashOpening;

    private const float SHOW_TIME = 3;
    /// <summary>
    /// Seconds since the last Show or Hide, which Update uses for both the tap delay and the
    /// auto-close.
    /// </summary>
    private float _statueTime;
    private bool _isShowing;

    private void Awake() {
        _animHashClosed = Animator.StringToHash("Closed");
        _animHashClosing = Animator.StringToHash("Closing");
        _animHashOpened = Animator.StringToHash("Opened");
        _ainmHashOpening = Animator.StringToHash("Openning");
    }

    private void OnEnable() {
        // Each time the panel is enabled it starts in the closed state, whatever it showed before.
        HideImmediate();
    }

    public void Show() {
        _animator.Play(_ainmHashOpening, 0, 0);
        _isShowing = true;
        _statueTime = 0;
    }

    public void HideImmediate() {
        _animator.Play(_animHashClosed, 0, 0);
        _isShowing = false;
    }

    public void Hide() {
        if (_isShowing == false) {
            return;
        }
        _animator.Play(_animHashClosing, 0, 0);
        _isShowing = false;
        _statueTime = 0;
    }


    private void Update() {
        // The timer keeps counting while hidden, but Show resets it, so only time since opening
        // counts.
        _statueTime += Time.deltaTime;
        if (_isShowing == false) {
            return;
        }

        // A release within the first 0.5 s is ignored, and after that any release closes the panel
        // before the timeout.
        if (_statueTime > 0.5f && Input.GetMouseButtonUp(0)) {
            Hide();
        }
        else if (_statueTime >= SHOW_TIME) {
            Hide();
        }
    }
}
