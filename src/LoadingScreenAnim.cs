/*
 * Standard loading-screen animation: three Spine panels play a shared fold or unfold clip, and
 * Awake can add a middle picture. The picture is drawn at random from downloadable prefabs, never
 * the same as the previous pick. When the pick is the default, the bundle is missing or loading
 * fails, it falls back to the local default prefab. Subclasses choose whether the picture shows,
 * and where it comes from, by overriding WillShowMidPic and GetPicObj.
 */
using System;
using QuabeRex;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;

public class LoadingScreenAnim : LoadingAnimBase
{
    /// <summary>
    /// Static, so the no-repeat rule spans every instance that uses this GetPicObj.
    /// </summary>
    private static int _lastPicIndex = -1;
    public SkeletonGraphic Left;
    public SkeletonGraphic Mid;
    public SkeletonGraphic Right;
    public int defaultPic = 1;

    protected const string FoldingAnimName   = "tie";
    protected const string UnfoldingAnimName = "si";

    private const int MID_ANIM_COUNT = 5;
    public const int WALL_PAPER_COUNT = 4;

    #region implemented abstract members of LoadingAnim
    protected void Awake()
    {
        if (Screen.width * 1.0f / Screen.height > 16 / 9f)
        {
            if (Left != null)
            {
                Left.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            }
            if (Mid != null)
            {
                Mid.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            }
            if (Right != null)
            {
                Right.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            }
        }
        // Runs after scaling; the picture is created as a hidden child and stays hidden until
        // midPic is activated elsewhere.
        InitMidPic();
        InitDecorate();
    }

    public void InitMidPic()
    {
        if (WillShowMidPic())
        {
            GameObject go = null;
            go = GetPicObj();
            if (go == null)
            {
                string name = "LoadingAnimPic" + defaultPic;
                go = AssetUtility.InstantiatePrefab(name, true, true, true);
            }
            if (go != null)
            {
                // Reparented and reset to an identity transform, so the prefab sits at this
                // object's origin whatever layout it was saved with.
                go.transform.SetParent(transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                midPic = go.GetComponent<SkeletonGraphic>();
                go.SetActive(false);
            }
        }
    }

    public void InitDecorate()
    {
        // Hidden and moved to the last sibling position, so it draws above the other UI children
        // when it is shown.
        if (decoratedSpine != null && decoratedSpine.gameObject.active)
        {
            decoratedSpine.gameObject.SetActive(false);
            decoratedSpine.transform.SetAsLastSibling();
        }
    }

    protected virtual bool WillShowMidPic()
    {
        return LoadingType == LoadingAnimType.LoadingAnim || LoadingType == LoadingAnimType.HardLevelAnim;
    }

    protected virtual GameObject GetPicObj()
    {
        // Rolls 1 to 4 and turns a repeat of the last pick into 5; for example, last pick 3 and
        // roll 3 gives 5.
        int animType = UnityEngine.Random.Range(1, MID_ANIM_COUNT);

        if (animType == _lastPicIndex)
        {
            animType = MID_ANIM_COUNT;
        }

        _lastPicIndex = animType;

        // The default picture returns null so that InitMidPic loads it locally. A missing bundle
        // starts a download, and this showing also falls back to the default.
        if (animType != defaultPic)
        {   
            if (!Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, "loadinganim.ab"))
            {
                string pathName = "Assets/Art/AbResources/AutoDownloadNotBlock/Loading/LoadingAnimPic" + animType + ".prefab";
                return AssetUtility.InstantiatePrefab(pathName, true, true, true);
            }
            Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, "loadinganim.ab");
        }
        return null;
    }

    public override LoadingAnimType LoadingType
    {
        get
        {
            return LoadingAnimType.LoadingAnim;
        }
    }
    public override int GetSkinCount()
    {
        return Mathf.Min(Left.SkeletonData.Skins.Count, Mid.SkeletonData.Skins.Count, Right.SkeletonData.Skins.Count);
    }

    public override bool SetSkin(int skinIndex)
    {
        // Passes to the base, which accepts any index without changing skins.
        return base.SetSkin(skinIndex);
    }

    public override void Play(bool isFolding)
    {
        string anim = isFolding ? FoldingAnimName : UnfoldingAnimName;
        Left.AnimationState.Complete -= _unfoldingCallback;
        Right.AnimationState.Complete -= _foldingCallback;

        if (isFolding)
        {
            Right.AnimationState.Complete += _foldingCallback;
        }
        else
        {
            Left.AnimationState.Complete += _unfoldingCallback;
        }
        Play(Left, anim);
        Play(Mid, anim);
        Play(Right, anim);
    }
    #endregion
}
