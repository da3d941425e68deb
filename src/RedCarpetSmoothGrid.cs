/*
 * Supplies red carpet specifics to the base smooth grid: the carpet holder, prefab paths, and no
 * extra animation.
 */
using UnityEngine;
using Spine.Unity;

public class RedCarpetSmoothGrid : BaseSmoothGrid
{
	public RedCarpetSmoothGrid (): base()
	{
		this.Init ();
	}
	protected override Transform Holder
	{
		get
		{
			return LevelController.Current.currGridView.GetHolder (GridHolderType.RedCarpet);
		}
	}
	protected override string GetAssetPath(int assetID)
	{
		// Asset ID 2 loads Level/RedCarpetSmooth/RedCarpetSmooth2.
		return string.Format("Level/RedCarpetSmooth/RedCarpetSmooth{0}", assetID);
	}
	protected override void PlayAnimation(GameObject obj)
	{
	}
}
