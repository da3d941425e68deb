/*
 * Promotion entry tied to the Amazon gift promotion. Each view update destroys the entry once the
 * promotion can no longer show, and the entry passes its serialized time label to the base class.
 */
using UnityEngine;
using QuabeRex;
using UnityEngine.UI;

public class AmazonGiftEntry : PromotionEntry
{
	protected override IPromotion _promotion {
		get {
			return PromotionAmazonGift.Instance;
		}
	}

	override public void UpdateView ()
	{
        if(!PromotionAmazonGift.Instance.CanShow)
        {
            DestroyEntry();
        }       
	}

    protected override Text timeText
    {
        get
        {
            return _timeText;
        }
    }

    [SerializeField]
    private Text _timeText;
}
