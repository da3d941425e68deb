/*
 * Map button that counts down the gift's timeLeft and removes itself once the gift is not
 * purchased, the fifth reward is claimed or the time runs out. When _leftTime is at or below zero,
 * Update reloads it from the model; otherwise it counts down locally with unscaled time.
 * UpdateView, also called on resume from pause, forces that reload. A click opens the main popup
 * only when the entry is in Stay and CanShowEntry allows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BirdLoginEntry : MapButtonEntry
{
    public Text timeText;

    /// <summary>
    /// A value of -1 or less makes the next Update reload the time from the model.
    /// </summary>
    private float _leftTime = -1;
    /// <summary>
    /// The last value drawn; the text is rewritten only when the displayed seconds change.
    /// </summary>
    private int _lastLeftTime = -1;

    protected override void Update()
    {
        base.Update();

        if (state == State.Hide)
        {
            _leftTime = -1;
            return;
        }

        if (!BirdLoginController.Instance.GetUserModel().purchaseGift)
        {
            DestroyEntry();
            return;
        }

        if (BirdLoginController.Instance.GetUserModel().fifthGet)
        {
            DestroyEntry();
            return;
        }

        int leftTime = -1;
        if (_leftTime <= 0)
        {
            leftTime = (int)(BirdLoginController.Instance.GetUserModel().timeLeft);
            if (leftTime <= 0)
            {
                DestroyEntry();
                return;
            }
            _leftTime = leftTime;
        }
        else
        {
            _leftTime -= Time.unscaledDeltaTime;
            // Ceil rounds partial seconds up, so 10.4 remaining shows as 11.
            leftTime = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
        }
        if (leftTime != _lastLeftTime)
        {
            _lastLeftTime = leftTime;
            timeText.text = UserInfo.FormatUnlimitedTime(leftTime);
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            UpdateView();
        }
    }

    public override void OnClick()
    {
        if (state == State.Stay && BirdLoginController.Instance.CanShowEntry())
        {
            if (PopupPanelManager.Current != null)
            {
                PopupPanelManager.Current.ShowBirdLoginMainUI(ValentineLoveGiftPanelSource.Icon, "No");
            }
        }
    }

    public override void UpdateView()
    {
        if (BirdLoginController.Instance.CanShowEntry())
        {
            _leftTime = -1;
        }
    }
}
