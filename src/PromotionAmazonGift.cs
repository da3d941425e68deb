/*
 * Configures one gift-card promotion with a single IAP key, a map entry button type and its prefab
 * path, and a main box type. It has no preopen UI, its own activity type, and a state-changed
 * event name.
 */
using System;
using UnityEngine;

public class PromotionAmazonGift : PromotionBase<PromotionAmazonGift>
{
    /// <summary>
    /// Event name handed out by GetStateChangedEventName.
    /// </summary>
    public const string EVENT_STATE_CHANGED = "PromotionAmazonGift.StateChanged";
    public const string IAP_KEY_GIFT = "com.matchington.mansion.amazongiftcard4999";

    public PromotionAmazonGift() : base() { }

    protected override string[] GetIAPKeys()
    {
        return new string[] { IAP_KEY_GIFT };
    }

    protected override Type GetMapButtonType()
    {
        return typeof(AmazonGiftEntry);
    }

    public override string MapButtonPath
    {
        get
        {
            return @"Assets/Art/AbResources/Activity/AmazonGift/AmazonGiftEntry.prefab";
        }
    }

    protected override Type GetMainUIType()
    {
        return typeof(AmazonGiftBox);
    }

    protected override Type GetPreopenUIType()
    {
        // Null means this promotion has no preopen UI.
        return null;
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.feature_promotion_amazon;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }
}
