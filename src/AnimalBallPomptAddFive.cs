/*
 * Quit-confirm popup for the animal ball activity. On show, it fills in the award text only when
 * the current level can earn activity awards and the controller exists. Both exits send a give-up
 * tracking event: "0" from KeepPlaying and "1" from OnClose. Escape goes through OnClose.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class AnimalBallPomptAddFive : LevelActivityQuitConfirm
{
	[SerializeField]
	SkeletonGraphic _awardAnim;
	[SerializeField]
	Text _des;

	public void KeepPlaying()
	{
		// Ignores presses while the show or hide effect runs, so neither the base action nor the
		// tracking event fires.
		if (IsShowingOrHiding())
		{
			return;
		}

		base.KeepPlaying();

		var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
		var userModel =  controller.GetUserModel() as AnimalBallActivityUserModel;
		Tracker.Instance.TrackAnimalGiveUp(userModel.playerCategory, "0", controller.GetTotalScore().ToString(), controller.GetConfig().Id.ToString());
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();

        var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
		if (QuabeRex.Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.AnimalballEvent, QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus) && controller != null)
		{
			int lv = controller.GetBallLevel();
			// Caps the level at ballMaxLv; the text then shows that level's ball count minus the
			// one below, e.g. level 3 gives count(3) minus count(2).
			if (lv > AnimalBallActivityConfig.Instance.staticItem.ballMaxLv)
				lv = AnimalBallActivityConfig.Instance.staticItem.ballMaxLv;

			_awardAnim.AnimationState.SetAnimation(0, "in", false);
			// Queues the looping still animation to follow the one-shot in animation.
			_awardAnim.AnimationState.AddAnimation(0, "still", true, 0);

			_des.text = LangConfig.Current.GetLangByKey("Animalball_GiveupPop_Content", controller.GetTotalScore(), controller.GetBallCountByLevel(lv) - controller.GetBallCountByLevel(lv - 1));
		}
	}	

	public void OnClose()
	{
		if (IsShowingOrHiding())
		{
			return;
		}

		base.OnClose();

		var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
		var userModel =  controller.GetUserModel() as AnimalBallActivityUserModel;
		Tracker.Instance.TrackAnimalGiveUp(userModel.playerCategory, "1", controller.GetTotalScore().ToString(), controller.GetConfig().Id.ToString());
	}

	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}

		OnClose();
		return true;
	}
}
