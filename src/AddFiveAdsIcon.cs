/*
 * Builds the icon object for a system award item. CreateIcon picks a prefab path from the item's
 * type and instantiates it. If that prefab carries this component, Init sets its image sprite from
 * the item's type and subtype.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddFiveAdsIcon : MonoBehaviour
{
	[SerializeField]
	private Image _iconImg;

	private void Init(SystemAwardItem item)
	{
		this._iconImg.sprite = AssetUtility.CreateSystemItem(item.type, item.subType);
	}

	public static GameObject CreateIcon(SystemAwardItem item)
	{
		GameObject iconObject = null;
		switch (item.type)
		{
		case SysteItemType.StartProp:
		case SysteItemType.Energy:
		case SysteItemType.UnlimitEnergy:
		case SysteItemType.Diamond:
		case SysteItemType.AddStep:
			// The prefab file name is the enum value's name, so type Diamond loads
			// AddFiveAds/Diamond.prefab.
			iconObject = AssetUtility.InstantiatePrefab(string.Format("Assets/Art/AbResources/AutoDownloadNotBlock/AddFiveAds/{0}.prefab", item.type), true, true, true);
			break;
		case SysteItemType.Prop:
			// Every Prop item loads the same Prop prefab whatever its subtype.
			iconObject = AssetUtility.InstantiatePrefab(string.Format("Assets/Art/AbResources/AutoDownloadNotBlock/AddFiveAds/Prop.prefab", item.type), true, true, true);
			break;
		default:
			iconObject = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/AutoDownloadNotBlock/AddFiveAds/Default.prefab", true, true, true);
			break;
		}
		// A null instance, or one without this component, is returned as is with no sprite set.
		if (iconObject != null)
		{
			AddFiveAdsIcon icon = iconObject.GetComponent<AddFiveAdsIcon>();
			if (icon != null)
			{
				icon.Init(item);
			}
		}
		return iconObject;
	}
}
