/*
 * Drives one day cell of a daily bonus panel. SetState sets the backgrounds, title colour, the
 * small Spine box, the reward icons and the check mark for locked, active or unlocked days.
 * Unlocked days with data show the stored reward for their day index. The active day plays the
 * strike animation, and on its chuxian event the reward content scales in. Icons come from
 * LoadRewardItemSpriteRecs.
 */
using QuabeRex;
using QuabeRex.Actions;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily Bonus 单元
/// </summary>
public class DailyBonusRewardItem : MonoBehaviour 
{
    [SerializeField]
    private Image _backNormal;
    [SerializeField]
    private Image _backFocus;
    [SerializeField]
    private GameObject _titleOrange;
    [SerializeField]
    private GameObject _titleGreen;
    [SerializeField]
    private SkeletonGraphic _smallBox;
    [SerializeField]
    private GameObject _itemContent;
    [SerializeField]
    private GameObject _rewardsRoot;
    [SerializeField]
    private GameObject _rewardItem;
    [SerializeField]
    private Image _checkMark;

    public void SetState(DailyBonusRewardItemState state, List<SystemAwardItem> rewards, bool hasData, int dayIndex)
    {
        switch (state)
        {
            case DailyBonusRewardItemState.Unlock:
                _backNormal.gameObject.SetActive(true);
                _backFocus.gameObject.SetActive(false);
                _titleOrange.SetActive(false);
                _titleGreen.SetActive(true);

                // hasData picks between the claimed look (stored reward plus check mark) and a
                // closed box resting on still_2.
                if (hasData)
                {
                    _smallBox.gameObject.SetActive(false);
                    // The reward is matched by day index. With no match, the item keeps whatever
                    // sprite it had.
                    DailyRewardDataItem dailyReward = GameManager.Instance.User.dailybonus._dailyRewardData.Find(obj => { return obj._dayIndex == dayIndex; });
                    if(dailyReward != null)
                    {
                        SetRewardImage(dailyReward._reward);
                    }
                    _itemContent.SetActive(true);
                    _checkMark.gameObject.SetActive(true);
                }
                else
                {
                    _itemContent.SetActive(false);
                    _checkMark.gameObject.SetActive(false);

                    _smallBox.gameObject.SetActive(true);
                    _smallBox.AnimationState.SetAnimation(0, "still_2", false);
                }
                break;
            case DailyBonusRewardItemState.Active:
                _backNormal.gameObject.SetActive(false);
                _backFocus.gameObject.SetActive(true);
                _titleOrange.SetActive(false);
                _titleGreen.SetActive(true);
                _itemContent.SetActive(false);
                _checkMark.gameObject.SetActive(false);

                SetRewardImage(rewards);

                _smallBox.gameObject.SetActive(true);
                // Content stays hidden until this track entry fires its event in HandleEvent.
                _smallBox.AnimationState.SetAnimation(0, "strike", false).Event += HandleEvent;
                break;
            case DailyBonusRewardItemState.Lock:
            // Any unlisted state is drawn as locked. Reward sprites and the check mark are not
            // touched here.
            default:
                _backNormal.gameObject.SetActive(true);
                _backFocus.gameObject.SetActive(false);
                _titleOrange.SetActive(true);
                _titleGreen.SetActive(false);

                _smallBox.gameObject.SetActive(true);
                _itemContent.SetActive(false);
                break;
        }
    }

    void HandleEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "chuxian")
        {
            // Starting from zero scale lets the 0.2-second scale-to-1 action grow the rewards into
            // view.
            _itemContent.transform.localScale = Vector3.zero;
            _itemContent.SetActive(true);
            _itemContent.gameObject.RunActions(new MTScaleTo(0.2f, 1f));
        }
    }

    void OnAnimationComplete(TrackEntry entry)
    {
        _itemContent.SetActive(true);
    }

    public void SetRewardImage(List<SystemAwardItem> rewards)
    {
        // The first reward reuses the template item, and each further reward clones it under the
        // rewards root with a reset local transform. Three rewards give the template plus two
        // copies, and an empty list leaves the template as it was.
        GameObject itemObj = _rewardItem;
        for (int i = 0; i < rewards.Count; i++)
        {
            if (i != 0)
            {
                itemObj = Object.Instantiate(_rewardItem, _rewardsRoot.transform);
                itemObj.transform.localPosition = Vector3.zero;
                itemObj.transform.localRotation = Quaternion.identity;
                itemObj.transform.localScale = Vector3.one;
            }
            itemObj.transform.GetChild(0).GetComponent<Image>().sprite = LoadRewardItemSpriteRecs(rewards[i]);
            itemObj.transform.GetChild(0).GetComponent<Image>().SetNativeSize();
        }
    }

    /// <summary>
    /// Returns null for a null item. Failed loads are logged with the item type and also return
    /// null.
    /// </summary>
    public static Sprite LoadRewardItemSpriteRecs(SystemAwardItem rewardItem)
    {
        if (rewardItem == null)
        {
            return null;
        }

        Sprite sp = null;
        // Diamond rewards get a gold image chosen by amount. Other types are looked up by type and
        // subType.
        if (rewardItem.type == SysteItemType.Diamond)
        {
            sp = DailyBonusBoxGoldRewardVisualCtrl.CreateGoldImage(rewardItem.num);
        }
        else
        {
            sp = AssetUtility.CreateSystemItem(rewardItem.type, rewardItem.subType);
        }

        if (sp == null)
        {
            MTDebug.LogErrorFormat("[DailyBonusRewardItem].LoadRewardItemSpriteRecs 加载奖励Icon失败 RewardItemType:{0}", rewardItem.type);
        }
        return sp;
    }
}
