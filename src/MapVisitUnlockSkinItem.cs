/*
 * Shows a one-off popup for a skin unlocked during a map visit. It looks up the user's current
 * skin index for the id and fills the description, furniture-type key and icon from that index's
 * config entry. It then records the unlock and checks the visit achievement, plays the appear
 * animation and hides the animator's object three seconds later. If the config has no entry for
 * the current index, it logs an error and returns before anything is shown or unlocked.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine.UI;

public class MapVisitUnlockSkinItem : MonoBehaviour {
	public Animator showAnimator;
	public Image unlockIcon;
	public UITextLanguage unlockDes;
	public UITextLanguage unlockFurnitureType;

	public void Show(string id){
		SkinStatus status = MapManager.Current.User.GetSkinStatus (id, true);
		var skinInfoItems = SkinConfig.Current.GetSkinInfoItemsBySkinID (id);
		if(skinInfoItems == null || !skinInfoItems.ContainsKey(status.CurrSkin)){
			MTDebug.LogError(string.Format("Skin {0} has not exist index {1}",id,status.CurrSkin));
			return;
		}
		var skinInfo = skinInfoItems[status.CurrSkin];
		unlockDes._arg = skinInfo.Name;
		unlockDes.Refresh ();
		unlockFurnitureType.langKeyTail = skinInfo.furnitureType;

		unlockIcon.sprite = AssetUtility.CreateSkinImage(skinInfo.icon);

		// The unlock uses status.CurrSkin, the same index whose info was just displayed, so the
		// popup and the recorded unlock always match.
		Singleton<GameManager>.Instance.User.UnLockSkin (id, status.CurrSkin, TrackGotSource.Visit, true);
		Singleton<UnitySocial> .Instance.TryGotVisitUnlockSkinAchievement (id);

		if(showAnimator != null){
			showAnimator.gameObject.StopAllActions ();
            showAnimator.gameObject.SetActive(true);
			showAnimator.Play("MapUIVisitAppear");
			gameObject.RunActions(new MTDelayTime(3),new MTCallFunc(()=>{
				showAnimator.gameObject.SetActive(false);
			}));
		}
	}
}
