/*
 * Day of the Dead promotion entry that supplies the base class with its promotion and timer text.
 * UpdateView destroys the entry once the promotion can no longer be shown.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class DayOfTheDeadGiftEntry : PromotionEntry
{
    [SerializeField]
    private Text _timeText;

    protected override IPromotion _promotion
    {
        get
        {
            return PromotionDayOfTheDead.Instance;
        }
    }

    protected override Text timeText
    {
        get
        {
            return _timeText;
        }
    }

    public override void UpdateView()
    {
        if (!PromotionDayOfTheDead.Instance.CanShow)
        {
            DestroyEntry();
        }
    }
}
