/*
 * Level-start popup with the Halloween skin. For a Halloween activity level that has a controller
 * and user model, it retitles the level as period+1 "-" winCount+1; for example, period 0 with
 * winCount 2 shows 1-3.
 */
using System;
using UnityEngine;
public class LevelStartHalloween : LevelStartBase
{
	public override Type GetStartBoxType()
	{
		return typeof(LevelStartHalloween);
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		LevelStatus lvStatus = QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(_levelid);
		if (lvStatus.IsHalloweenActivityLevel())
		{
			ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.Halloween_Event_A, false);
			if (controller != null && controller.GetUserModel() != null)
			{
				HalloweenActivityUserModel model = controller.GetUserModel() as HalloweenActivityUserModel;
				levelTitle._arg = string.Concat(model.period + 1, "-", model.winCount + 1);
				levelTitle.Refresh();
			}
		}
	}

	protected override LevelSkinType GetLevelSkinType()
	{
		return LevelSkinType.Halloween;
	}
}
