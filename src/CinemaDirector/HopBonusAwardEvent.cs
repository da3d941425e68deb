/*
 * When a cutscene reaches this event during play, it reserves a delayed display of each diamond
 * and energy award in the bonus award list on the user's property views, then opens the gift
 * popup. It does nothing in the editor, without a current HopEnvController, or when the list is
 * empty.
 */
namespace CinemaDirector
{
    using System.Collections.Generic;
    using UnityEngine;

    [CutsceneItem("HopEvncontroller", "Bonus Award Event", CutsceneItemGenre.GlobalItem)]
    public class HopBonusAwardEvent : CinemaGlobalEvent
    {
        public override void Trigger()
        {
            if (!Application.isPlaying)
                return;

            if (HopEnvController.Current == null)
                return;

            List<SystemAwardItem> awardList = BonusDataManager.Instance.AwardList;

            if (awardList.Count > 0)
            {
                PropertyViewDelayInfo<int> diamondDelay = null;
                PropertyViewDelayInfo<EnergyStruct> energyDelay = null;
                for (int i = 0; i < awardList.Count; i++)
                {
                    SystemAwardItem sai = awardList[i];
                    if (sai.type == SysteItemType.Diamond)
                    {
                        // Only the last Diamond item's handle survives the loop and reaches the
                        // popup, though every Diamond item makes its own AddDelayInfo call.
                        diamondDelay = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, sai.num, false, false);
                    }
                    else if (sai.type == SysteItemType.Energy)
                    {
                        // Energy and UnlimitEnergy share energyDelay, so whichever comes last is
                        // passed on; Energy fills the first EnergyStruct field, UnlimitEnergy the
                        // second.
                        energyDelay = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(sai.num, 0), true, false);
                    }
                    else if (sai.type == SysteItemType.UnlimitEnergy)
                    {
                        energyDelay = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, sai.num), true, false);
                    }
                }

                PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(BonusDataManager.Instance.AwardList, "UIRewardAnimation/BonusGift", diamondDelay, energyDelay,
                    null, "LevelEndBonusReward.description", true, string.Empty, string.Empty, string.Empty));
            }
        }
    }
}
