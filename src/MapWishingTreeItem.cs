/*
 * A component on each tree skin. It holds the ordered ribbon transforms that show visit progress,
 * a fly node with a Spine ribbon for the arrival animation, and the box size used for the
 * on-screen test. The owning tree enables ribbons by index, picks a target with GetRibbon,
 * prepares and plays the flying ribbon, then calls ShowRibbon to fade in the held-back one.
 */
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class MapWishingTreeItem : MonoBehaviour{
	public const int ROTATION_FORM_ANIM = 60;
	public Transform ui;
    // 封装一层，设置为prefab的根节点的child
    public Transform flyNode;
    public SkeletonAnimation flyRibbonAnim;
    public Transform[] ribbons;
    [HideInInspector]
    public GameObject ribbonNeadToShow;

    // 树的宽度高度，场景视口的缩放区域参考
    public float treeWidth;
    public float treeHeight;

    // ribbhons 列表自动添加时使用的骨骼路径
	public string bonesPath = string.Empty;

	[ContextMenu("添加")]
	public void AudoAddribbones() {
        // 树冠骨骼动画绑定的骨骼名称中，有使用不同颜色的纸条带代表不同的游客数目。而每个树冠skin都有一模一样的带有纸条带的骨骼树冠
        // 每个树冠中的纸条带数目 是一定的，而现在层级安排里，不同的skin中 只有XXApple摆放了纸条带，还有XXAppleMiddle没有摆放
        // 这个方法是将XXAppleMiddle 暂时缺少的纸条带 从XXApple中作为子节点复制过来，使得skin之间保持大小一致
        GameObject root = GameObject.Find ("HopEnv/IsDoorwayPrefab/IsDoorwayObjects/IMEntranceSandCastle/Skins/" + bonesPath);
		// Existing entries keep their order, and the root's children are appended after them.
		// Running this twice appends them again.
		var targetCount = root.transform.childCount;
		var count = ribbons.Length;
		var ts = new Transform[count];
		for (int i = 0; i < count; i++)
			ts [i] = ribbons [i];
		ribbons = new Transform [count + targetCount];
		for (int i = 0; i < count; i++)
			ribbons [i] = ts [i];
		for (var i = 0; i < targetCount; i++) {
			ribbons [count + i] = root.transform.GetChild (i);
		}
	}

    protected virtual void OnEnable()
    {
        if (ui != null)
        {
            ui.gameObject.SetActive(false);
        }
        // These sizes overwrite any inspector values each time the object is enabled.
        treeWidth = 5;
        treeHeight = 6;

	}

    public virtual void SetFlyRibbonAnimation(string skinName)
    {
        flyRibbonAnim.Skeleton.SetSkin(skinName);
        // Tracks are cleared so the one-shot "flying" animation always starts from its beginning.
        flyRibbonAnim.AnimationState.ClearTracks();
        flyRibbonAnim.AnimationState.SetAnimation(0, "flying",false);
    }

    public void ShowRibbon()
    {
        // The ribbon starts fully transparent before activation, so the fade-in begins from
        // invisible.
        ribbonNeadToShow.SetAlpha(0);
        ribbonNeadToShow.SetActive(true);
        ribbonNeadToShow.RunAction(new MTFadeIn(0.2f));
    }

    public void ResetFlyRibbonTrans(bool ribbonFliped)
    {
        flyNode.localPosition = Vector3.zero;
        flyNode.localScale = new Vector3(1, 1, 1);
        // An x scale of -1 mirrors the flying ribbon unless the target sprite is flipped. It
        // starts at ROTATION_FORM_ANIM degrees.
        flyRibbonAnim.transform.localScale = new Vector3((ribbonFliped ? 1 : -1), 1, 1);
        flyRibbonAnim.transform.localRotation = Quaternion.Euler(0, 0, ROTATION_FORM_ANIM);
    }

    /// <summary>
    /// //飞娃娃用的node 的情况
    /// </summary>
    /// <param name="isVisiable"></param>
    public void SetFlyNodeVisiable(bool isVisiable)
    {
        if (flyNode != null)
            flyNode.gameObject.SetActive(isVisiable);
    }

    public virtual Transform GetRibbon(int index)
    {
        // A negative index gives null. An index past the end is clamped to the last ribbon, so
        // extra visits reuse it.
        if (index < 0)
            return null;
        if (ribbons == null || ribbons.Length == 0)
            return null;
        if (index >= ribbons.Length)
            index = ribbons.Length - 1;
        return ribbons[index];
    }

    public void SetRibbonIndex(int ribbonIndex)
    {
        // Ribbons up to and including the index are active and the rest hidden, so -1 hides them
        // all.
        for (int i = 0; i < ribbons.Length; i++)
        {
            ribbons[i].gameObject.SetActive(i <= ribbonIndex);
        }
    }



}
