/*
 * Countdown label that rounds a time up to whole seconds and reformats the text only when that
 * whole number changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeText : MonoBehaviour
{
    [SerializeField]
    private Text _textTime;

    private int _lastUpdateTime;

    public void SetTime(double time)
    {
        // For example, 4.2 becomes 5, so the label reads 5 until the value drops to 4.0 or below.
        var uTime = Mathf.CeilToInt((float)time);
        if(_lastUpdateTime != uTime)
        {
            _lastUpdateTime = uTime;
            _textTime.text = UserInfo.FormatUnlimitedTime(_lastUpdateTime);
        }
    }
}
