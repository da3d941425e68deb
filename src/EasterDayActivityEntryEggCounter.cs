/*
 * Shows eggs collected out of MAX_EGG on the entry, as a progress bar and text. The number shown
 * is the user model's eggsCount minus the value of every delay info whose Check() fails. The
 * controller adds a delay per flying egg and removes it when the egg lands, so the display lags
 * until arrival.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

public class EasterDayActivityEntryEggCounter : PropertyView<int>
{
    public ProgressBar progressBar;
    public Text text;
    public Animator animator;
    private bool _inited;

    public static EasterDayActivityEntryEggCounter Instance
    {
        get;private set;
    }

    public void Awake()
    {
        Instance = this;

        UpdateProgressBar();
        _inited = true;
    }

    private void Shake()
    {
        // Returning to the default state before setting the flag restarts the shake even
        // mid-animation; the 0.85 s timer then clears the flag.
        animator.SetBool("shake", false);
        animator.Play("New State");
        animator.SetBool("shake", true);

        CancelInvoke("OnShakeAnimFinish");
        Invoke("OnShakeAnimFinish", 0.85f);

        UpdateProgressBar();
    }

    private void OnShakeAnimFinish()
    {
        animator.SetBool("shake", false);
    }

    public void UpdateProgressBar()
    {
        int count = 0;
        if (ActivityManager.Instance.GetActivityStatus(ActivityType.EasterDay) != ActivityStatus.Closed)
        {
            var userModel = ActivityManager.Instance.GetController(ActivityType.EasterDay,false).GetUserModel() as EasterDayActivityUserModel;

            count = userModel.eggsCount;
            foreach (var item in DelayInfo)
            {
                if (!item.Check())
                {
                    count -= item.Value;
                }
            }

            // After Awake, an increase tweens and a decrease jumps. For example, when a set
            // completes, 4 becomes 0 immediately.
            if (_inited && progressBar.CurrValue < count)
            {
                progressBar.SetValueTween(count);
            }
            else
            {
                progressBar.SetValueImmedia(count);
            }
        }
        else
        {
            progressBar.SetValueImmedia(0);
        }

        text.text = string.Format("<color=#009933>{0}</color>/{1}",count,EasterDayActivityController.MAX_EGG);
    }

    public void UpdateView()
    {
        if (ActivityManager.Instance.GetActivityStatus(ActivityType.EasterDay) != ActivityStatus.Closed)
        {
            Shake();
        }
    }
}
