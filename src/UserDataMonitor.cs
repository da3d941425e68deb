using UnityEngine;

/// <summary>
/// A cheat tool that watches the player's data: while switched on it prints the user's full data
/// once a second whenever it has changed since the last print.
/// </summary>
public class UserDataMonitor : QuabeRex.Singleton<UserDataMonitor>
{
    private const float Interval = 1f;

    private bool _on;
    private float _nextTime;
    private string _lastText;

    public void SwitchSelf()
    {
        _on = !_on;
        _lastText = null;
        _nextTime = 0f;
        Debug.Log("UserDataMonitor " + (_on ? "on" : "off"));
    }

    private void Update()
    {
        if (!_on || Time.unscaledTime < _nextTime || GameManager.Instance.User == null)
        {
            return;
        }
        _nextTime = Time.unscaledTime + Interval;
        string text = GameManager.Instance.User.SerializeToJson(UserDataSerializeType.ServerFull).ToString();
        if (text != _lastText)
        {
            _lastText = text;
            Debug.Log("UserDataMonitor: " + text);
        }
    }
}
