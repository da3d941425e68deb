using System.Collections;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// A map object with skins: each skin is a look of its own (skin -1 the look before it is built),
/// loaded from the object's skin prefab (MapObjectItem.SkinPath) the first time it is shown and
/// kept as a child; SetSkin shows one and hides the others. A locked object (IsLock) takes no
/// clicks. PlayChangeSkinAnim bounces the new look; with the assembly flag it counts as the
/// assembly animation until that ends.
/// </summary>
public class MapEnviromentObject : MapObject
{
    private const float CHANGE_ANIM_TIME = 0.5f;

    private readonly Dictionary<int, GameObject> _skins = new Dictionary<int, GameObject>();
    private int _currentSkinIndex = -1;
    private GameObject _currSkin;

    public bool IsLock { get; set; }

    public bool IsPlayingZuZhuangAnim { get; private set; }

    public GameObject CurrZuZhuangSKinObj { get; private set; }

    public int CurrentSkinIndex
    {
        get { return _currentSkinIndex; }
    }

    public GameObject CurrSkin
    {
        get { return _currSkin; }
    }

    /// <summary>The look of skin index, loaded when first asked; null when it has none.</summary>
    public GameObject GetSkin(int index)
    {
        GameObject skin;
        if (_skins.TryGetValue(index, out skin))
        {
            return skin;
        }
        MapObjectItem item = MapObjectItem;
        skin = item == null ? null : AssetUtility.InstantiatePrefab(item.SkinPath(index), false, false, false);
        if (skin != null)
        {
            skin.transform.SetParent(transform, false);
        }
        _skins.Add(index, skin);
        return skin;
    }

    public override void SetSkin(int index)
    {
        base.SetSkin(index);
        _currentSkinIndex = index;
        _currSkin = GetSkin(index);
        foreach (var pair in _skins)
        {
            if (pair.Value != null)
            {
                pair.Value.SetActive(pair.Key == index);
            }
        }
    }

    public override bool CanClick()
    {
        return !IsLock && base.CanClick();
    }

    public void PlayChangeSkinAnim(bool zuZhuang)
    {
        if (_currSkin == null)
        {
            return;
        }
        PlayAnim("change");
        if (zuZhuang)
        {
            StopCoroutine("EndZuZhuangAnim");
            IsPlayingZuZhuangAnim = true;
            CurrZuZhuangSKinObj = _currSkin;
            StartCoroutine("EndZuZhuangAnim");
        }
    }

    /// <summary>Plays a skeleton animation of the shown look.</summary>
    public void PlaySkeletonAnim(string animName)
    {
        if (_currSkin != null)
        {
            _currSkin.ShowSpineAnim(animName);
        }
    }

    protected override GameObject AnimTarget()
    {
        return _currSkin;
    }

    private IEnumerator EndZuZhuangAnim()
    {
        yield return new WaitForSeconds(CHANGE_ANIM_TIME);
        IsPlayingZuZhuangAnim = false;
        CurrZuZhuangSKinObj = null;
    }
}
