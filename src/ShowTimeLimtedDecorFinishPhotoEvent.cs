/*
 * Global cutscene action that shows a finish photo on the current
 * TimeLimitedDecorActivityFinishPhotoView when the item starts and hides it when the item ends;
 * either step is skipped if no view is current at that moment.
 */
using UnityEngine;

/// <summary>
/// 한정 장식 액팅용 완성 사진 보기
/// </summary>
[CinemaDirector.CutsceneItem("Utility", "Show TimeLimtedDecor Finish Photo", CinemaDirector.CutsceneItemGenre.GlobalItem)]
public class ShowTimeLimtedDecorFinishPhotoEvent : CinemaDirector.CinemaGlobalAction
{
	/// <summary>
	/// Passed unchanged to the view's Show, which decides how they are used.
	/// </summary>
	public string photoName;
	public float animTime;
	public float durationTime;
	public ShowTimeLimtedDecorFinishPhotoEvent()
	{
		
	}
	
	//-------------------------------------------------------------------
	public override void End ()
	{
		if (TimeLimitedDecorActivityFinishPhotoView.Current != null)
			TimeLimitedDecorActivityFinishPhotoView.Current.Hide();
	}
	
	//-------------------------------------------------------------------
	public override void Trigger ()
	{
		if (TimeLimitedDecorActivityFinishPhotoView.Current != null)
			TimeLimitedDecorActivityFinishPhotoView.Current.Show(photoName, animTime, durationTime);
	}
}
