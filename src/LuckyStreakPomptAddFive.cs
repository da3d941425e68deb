/*
 * Quit confirmation that, while the level's lucky streak controller can still give its award,
 * shows the grade icon for the current streak and puts the streak count into the text argument.
 * The count is wrapped in a colour tag except when the language is Arabic.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class LuckyStreakPomptAddFive : LevelActivityQuitConfirm
{
    public Image icon;
    public UITextLanguage text;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        LevelLuckyStreakActivityController controller = LevelController.Current.activityManager.GetLevelActivityController<LevelLuckyStreakActivityController>(ActivityType.DailyEvent_LuckyStreak);
        if (controller != null && controller.CanGetAward())
        {
            // The icon number is capped at 6, so a streak of 9 loads grade icon 6.
            icon.sprite = Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_GradeIcon{0}.png", Mathf.Min(controller.controller.GetStreakCount(true), 6)), null);
            text._arg = string.Format("<color=#FC3F05>{0}</color>", controller.controller.GetStreakCount(true).ToString());
            if (LangConfig.Current.IsArabic())
            {
                // For Arabic the count is set again without the colour tag, replacing the coloured
                // value set just above.
                text._arg = string.Format("{0}", controller.controller.GetStreakCount(true).ToString());

            }
            text.Refresh();
        }

    }
}
