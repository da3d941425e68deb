/*
 * Contract for one promotion: its saved user model, UI and map-button types, pre-open and open
 * flags with countdowns, gift items, and hooks for init, open checks at a checkpoint, model reset
 * and archive changes.
 */
using System;

public interface IPromotion
{
    IPromotionUserModel userModel { get; }

    Type MapButtonType { get; }
    string MapButtonPath { get; }
    Type MainUIType { get; }
    Type PreopenUIType { get; }
    ActivityType PromotionType { get; }

    bool IsPreOpen { get; }
    bool IsOpen { get; }
    bool CanShow { get; }

    int GetPreOpenLeftTime();
    int GetCurrentGiftLeftTime();

    IGameIapItem[] AllGift { get; }

    void Init();

    ///本地活动开启时间
    long OpenTime { get; }

    void CheckOpen(PromotionCheckPoint checkPoint);

    bool BlockSceneCheck();

    void OnUserModelReset();

    void OnArchivingChanged();
}
