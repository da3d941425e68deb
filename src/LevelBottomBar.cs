/*
 * Runs the in-level booster bar: it tracks which prop is armed, routes grid taps to that prop and
 * consumes one unit when the engine applies it. Press arms a prop, or disarms it if one is already
 * armed. While a prop is armed, outside a tutorial, its button moves under a highlight parent and
 * only that button's collider stays enabled. UsingProps sends grid taps into OnPropsUse, which
 * needs two adjacent taps for the glove and one tap for other props. CancelPropState is the single
 * path back to the idle state, and it clears the glove selection and its hint effects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

public class LevelBottomBar : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Current is only valid while a bar exists in the
    /// scene.
    /// </summary>
    private static LevelBottomBar current;

    public GameObject PropIntroBox;
    public Text PropContent;

    public GameObject PropMask;
    private ImageFade _propMaskFadeImage;
    public Transform propsParent;
    public Transform hightLightParent;

    /// <summary>
    /// First cell tapped with the glove; it stays set until a valid adjacent second tap or
    /// CancelPropState.
    /// </summary>
    private CellModel activeGlovePropCell = null;
    /// <summary>
    /// Filled once in Awake from the child items, keyed by each item's type, and shared by every
    /// lookup below.
    /// </summary>
    private Dictionary<PropsType, LevelBottomBarItem> items = new Dictionary<PropsType, LevelBottomBarItem>();
    /// <summary>
    /// Same keys as items, so EnableOneBoxCollider can switch every button's collider except the
    /// armed one.
    /// </summary>
    private Dictionary<PropsType, BoxCollider2D> colliders = new Dictionary<PropsType, BoxCollider2D>();
    /// <summary>
    /// Pool of neighbour hint effects, created lazily with four entries and grown only when none is
    /// idle.
    /// </summary>
    private List<GloveSelectCellEffect> gloveSelectEffect = null;
    private GameObject _selectAnim = null;
    /// <summary>
    /// PropsType.None means no prop is armed; every other value means the next grid tap is a prop
    /// use.
    /// </summary>
    private PropsType activeProp = PropsType.None;
    public CellModel ActiveGlovePropCell { get { return activeGlovePropCell; } }
    public static LevelBottomBar Current
    {
        get { return current; }
    }

    public PropsType ActiveProp
    {
        get { return activeProp; }
    }

    /// <summary>
    /// Highlight effect on the armed button, handed back to the pool in CancelPropState.
    /// </summary>
    private GameObject _activeHolo;

    private void Awake()
    {
        current = this;

        // Dictionary.Add throws if two child items share a type, so each type must appear only
        // once under the bar.
        var items = gameObject.GetComponentsInChildren<LevelBottomBarItem>();
        for (var i = 0; i < items.Length; ++i)
        {
            this.items.Add(items[i].type, items[i]);
            this.colliders.Add(items[i].type, items[i].GetComponentInChildren<BoxCollider2D>());
        }

        // Any change to the user's prop counts refreshes every button through OnPropsChanged;
        // OnDestroy removes this binding.
        QuabeRex.ModelBinder.BindProp(ModelPropKey.UserProps.ToString(), OnPropsChanged);
    }

    private void OnDestroy()
    {
        current = null;
        QuabeRex.ModelBinder.UnbindProp(ModelPropKey.UserProps.ToString(), OnPropsChanged);
    }

    public void Init()
    {
        PropMask.SetActive(false);
        _propMaskFadeImage = PropMask.GetComponent<ImageFade>();

        if (PropIntroBox != null)
        {
            PropIntroBox.SetActive(false);
        }

        // The indexer throws if the Spoon, Broom or Glove item is missing from the children.
        items[PropsType.Spoon].Show = true;
        items[PropsType.Broom].Show = true;
        items[PropsType.Glove].Show = true;
    }

    public GameObject GetItem(PropsType type)
    {
        if (items.ContainsKey(type))
        {
            return items[type].gameObject;
        }

        return null;
    }

    /// <summary>
    /// Returns true when an armed prop took the tap, so the caller can skip normal handling; false
    /// when no prop is armed or the tutorial rejects it.
    /// </summary>
    public bool UsingProps(CellModel cell, int row, int col)
    {
        if (LevelController.Current.CanUsePropWhenShowTutor == false && TutorManager.isTutorAct())
            return false;
        
        if (activeProp != PropsType.None)
        {
            if (cell == null)
            {
                // Outside a forced tutorial step, a tap on an empty position with no plank disarms
                // the prop, but OnPropsUse still runs with the null cell.
                if (!LevelController.Current.MustUsePropWhenShowTutor)
                {
                    GridModel grid = LevelController.Current.currGridView.model;
                    if (!grid.HasPlankAtPos(row, col) && !TutorManager.isTutorAct())
                        CancelPropState();
                }
                else
                    return false;

				OnPropsUse(cell, row, col);
            }
            else
            {
                // During a forced tutorial step, only a highlighted cell is accepted.
                if (LevelController.Current.MustUsePropWhenShowTutor && !TutorManager.Instance.CheckCellHighlight(cell))
                    return false;

				bool used = OnPropsUse(cell, row, col);
                if (LevelController.Current.CanUsePropWhenShowTutor && TutorManager.isTutorAct() && used)
                    TutorManager.Instance.TutoDone();
            }
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called by LevelBottomBarItem.OnCliked after it has checked that the prop is unlocked and
    /// that the user owns at least one.
    /// </summary>
    public void Press(LevelBottomBarItem item)
    {
        if (!LevelController.Current.IsOperatable(true))
        {
            return;
        }

        SoundManager.Instance.PropButtonSelect();

        // Pressing any button while a prop is armed only disarms it, so the bar acts as a toggle.
        if (activeProp != PropsType.None)
        {
            CancelPropState();
            return;
        }
        else if (item.type == PropsType.Glove)//判断是否有手套可用的格子，没有则显示无可用提示
        {
            GridModel grid = LevelController.Current.currGridView.model;
            GridRange range = grid.range;
            bool hasSwapCell = false;
            for (int row = range.minRow; row <= range.maxRow; row++)
            {
                for (int col = range.minCol; col <= range.maxCol; col++)
                {
                    CellModel c = grid.GetActiveCellAt(row, col);
                    if (c != null && c.CanUseProp(PropsType.Glove) && grid.IsVisibleAt(row, col) && c.HasCellCanSwapByGlove())
                    {
                        hasSwapCell = true;
                        break;
                    }
                }
                if (hasSwapCell)
                    break;
            }
            if (!hasSwapCell)
            {
                PopupPanelManager.Current.ShowUseNewPropTipsBox(LangConfig.Current.GetLangByKey("NewBoosterNoUsePlace"), PropsType.Glove);
                CancelPropState();
                return;
            }
        }

        activeProp = item.type;
        // During a tutorial the mask, reparenting and collider lock are skipped, so the tutorial
        // keeps control of what is shown.
        if (!TutorManager.isTutorAct())
        {
            LevelController.Current.gridMaskForUseProp.Show(activeProp);
            PropMask.SetActive(true);

            items[activeProp].transform.SetParent(hightLightParent);
            EnableOneBoxCollider(activeProp);
        }

        // Cancels any touch in progress and clears swap selections, so a half-made swap can't
        // finish while a prop is armed.
        LevelController.Current.currGridView.toucher.CancelTouch(true);
        LevelController.Current.HideSelectAnim();

        // cancel previous cells
        LevelController.Current.ClearSwapCells();

        var assetPath = "Effects/Particle/item_highlight/item_highlight";
        _activeHolo = AssetUtility.InstantiatePrefab(assetPath, true, true);
        QuabeRex.Utils.TransformUtil.AddChild(EffectController.Current.uiEffectsHolder, _activeHolo.transform);

        // Takes x and y from the item's first child and puts the effect at z -22.
        _activeHolo.transform.position = new Vector3(item.transform.GetChild(0).transform.position.x, item.transform.GetChild(0).transform.position.y, -22);

        // tutorial
        var objDic = QuabeRex.Singleton<TutorManager>.Instance.GetTutorObj("level");
        if (objDic != null)
        {
            // Registers the highlight so tutorial steps can find it as "PropEffect".
            objDic.AddObject("PropEffect", _activeHolo);
        }

        PropIntroBox.SetActive(true);
        PropContent.text = GetPropNoticeText(activeProp);
    }

    private void EnableAllBoxCollider()
    {
        var iter = colliders.GetEnumerator();
        while (iter.MoveNext())
        {
            iter.Current.Value.enabled = true;
        }
    }

    private void EnableOneBoxCollider(PropsType type)
    {
        var iter = colliders.GetEnumerator();
        while (iter.MoveNext())
        {
            iter.Current.Value.enabled = type == iter.Current.Key;
        }
    }

    public void OnShowLockTips(PropsType propsType)
    {
        var iter = items.GetEnumerator();
        while (iter.MoveNext())
        {
            if (iter.Current.Key != propsType)
                iter.Current.Value.SetLockTipsVisiable(false);
        }
    }

    #region handle props change

    private void OnPropsChanged(object changeValue)
    {
        var iter = items.GetEnumerator();
        while (iter.MoveNext())
        {
            iter.Current.Value.UpdateView();
        }
    }

    #endregion

    #region shows text confirm

    private string GetPropNoticeText(PropsType type)
    {
        return string.Empty;
    }

    #endregion

    #region usage handles

    /// <summary>
    /// Returns false while the glove still waits for a second cell or the target is rejected.
    /// Otherwise it returns true, even when Engine.UseProps fails; only a successful use consumes
    /// one prop and disarms it.
    /// </summary>
    private bool OnPropsUse(CellModel curCell, int row, int col)
    {
        GridModel gridmodel = LevelController.Current.currGridView.model;
        if (activeProp == PropsType.Glove)
        {
            if (curCell == null || !curCell.CanUseProp(activeProp) || !curCell.HasCellCanSwapByGlove())
            {
                if(!TutorManager.isTutorAct())
                    CancelPropState();
                return false;
            }
        }
        else if (!gridmodel.HasPlankAtPos(row, col))
        {
            if (curCell == null || !curCell.CanUseProp(activeProp))
            {
                CancelPropState();
                return false;
            }
        }

        //需要两个点击处才能完成
        if (activeProp == PropsType.Glove)
        {
            if (activeGlovePropCell == null)
            {
                activeGlovePropCell = curCell;

                ShowGloveCellEffect();
                return false;
            }
            else
            {
                // The second cell must be orthogonally adjacent with no border between the two
                // cells. For example, first (3,4) then (3,5) gives distance 1 and a swap; (4,5)
                // gives distance 2, so that cell becomes the new first selection.
                if (Mathf.Abs(curCell.row - activeGlovePropCell.row) + Mathf.Abs(curCell.col - activeGlovePropCell.col) != 1
                    || gridmodel.isBorderBlockDirect(activeGlovePropCell, curCell))
                {
                    activeGlovePropCell = curCell;
                    HideGloveCellEffect();
                    ShowGloveCellEffect();
                    return false;
                }
            }
        }

        // currCell maybe mix
        if (activeProp == PropsType.Glove)
        {
            // The glove passes both cells to the engine, the first as the source and the tapped
            // one as the target.
            if (Engine.Instance.UseProps(activeProp, activeGlovePropCell, row, col, curCell))
            {
                GameManager.Instance.User.ReduceProp(activeProp, 1);
                CancelPropState();
            }
        }
        else if (Engine.Instance.UseProps(activeProp, curCell, row, col, null))
        {
            GameManager.Instance.User.ReduceProp(activeProp, 1);
            CancelPropState();
        }
        return true;
    }

    /// <summary>
    /// 显示手套可使用的提示
    /// </summary>
    void ShowGloveCellEffect()
    {
        if (activeGlovePropCell == null)
            return;

        //上下左右提示
        int[] xoffset = { -1, 1, 0, 0 };
        int[] yoffset = { 0, 0, -1, 1 };
        for (int i = 0; i < xoffset.Length; i++)
        {
            GridModel gridmodel = LevelController.Current.currGridView.model;
            // xoffset is added to the row and yoffset to the column, and positions are passed as
            // (col, row) to become local x and y.
            CellModel c = gridmodel.GetCellAt(activeGlovePropCell.row + xoffset[i], activeGlovePropCell.col + yoffset[i]);
            if (c != null && c.CanUseProp(activeProp))
            {
                if (gridmodel.isBorderBlockDirect(activeGlovePropCell, c))
                    continue;

                ShowOneGloveCellEffect(activeGlovePropCell.col + yoffset[i], activeGlovePropCell.row + xoffset[i]);
            }
        }

        ShowGloveSelectCellEffect(activeGlovePropCell.col, activeGlovePropCell.row);
    }

    /// <summary>
    /// Reuses the first idle pooled hint; if all are busy it creates one, which
    /// CreateGloveCellEffect adds to the pool.
    /// </summary>
    void ShowOneGloveCellEffect(int col, int row)
    {
        if (gloveSelectEffect == null)
        {
            gloveSelectEffect = new List<GloveSelectCellEffect>();
            for (int i = 0; i < 4; i++)
                CreateGloveCellEffect();
        }

        for (int i = 0; i < gloveSelectEffect.Count; i++)
        {
            if (gloveSelectEffect[i] != null && gloveSelectEffect[i].isIdle)
            {
                gloveSelectEffect[i].Show();
                gloveSelectEffect[i].transform.localPosition = new Vector3(col, row, 0);
                return;
            }
        }

        var effect = CreateGloveCellEffect();
        effect.Show();
        effect.transform.localPosition = new Vector3(col, row, 0);
    }

    private void ShowGloveSelectCellEffect(int col, int row)
    {
        // A new select animation is made each time; HideGloveSelectCellEffect destroys it and does
        // not reuse it.
        _selectAnim = AssetUtility.CreateSelectAnim();

        _selectAnim.transform.SetPositionXY(col, row);

        if (_selectAnim.transform.parent != LevelController.Current.currGridView.GetHolder(GridHolderType.Guides))
            QuabeRex.Utils.TransformUtil.AddChild(LevelController.Current.currGridView.GetHolder(GridHolderType.Guides), _selectAnim.transform);

        _selectAnim.SetActive(true);
    }

    private void HideGloveSelectCellEffect()
    {
        if (_selectAnim != null)
        {
            _selectAnim.SetActive(false);
            Destroy(_selectAnim);
        }

        _selectAnim = null;
    }

    /// <summary>
    /// Pooled hints are only hidden, not destroyed, so later selections can reuse them.
    /// </summary>
    void HideGloveCellEffect()
    {
        HideGloveSelectCellEffect();

        if (gloveSelectEffect == null || gloveSelectEffect.Count == 0)
            return;
        for (int i = 0; i < gloveSelectEffect.Count; i++)
        {
            gloveSelectEffect[i].Hide();
        }
    }

    GloveSelectCellEffect CreateGloveCellEffect()
    {
        string assetPath = "Level/Grid/GloveSelectHint";
        GameObject effect = AssetUtility.InstantiatePrefab(assetPath, true, true);

        var scale = effect.transform.localScale;
        QuabeRex.Utils.TransformUtil.AddChild(EffectController.Current.gridEffectsHolder, effect.transform);


        effect.SetActive(false);
        GloveSelectCellEffect gse = effect.GetComponent<GloveSelectCellEffect>();

        // Every created hint joins the pool, so the caller must have made gloveSelectEffect
        // non-null first.
        this.gloveSelectEffect.Add(gse);
        return gse;
    }

    /// <summary>
    /// Resets every piece of armed state, so it can be called whether or not a prop is armed.
    /// </summary>
    void CancelPropState()
    {
        FindObjectOfType<GridMaskForUseProp>().Hide();

        if (activeProp != PropsType.None)
        {
            // Puts the button back under its normal parent and re-enables all colliders undone by
            // EnableOneBoxCollider.
            items[activeProp].transform.SetParent(propsParent);
            EnableAllBoxCollider();
        }

        activeProp = PropsType.None;

        PropMask.SetActive(false);
        if (_propMaskFadeImage != null)
        {
            _propMaskFadeImage.StopActionAnim();
        }

        if (_activeHolo != null)
        {
            ObjectPool.PoolDestroy(_activeHolo, 0f);
            _activeHolo = null;
        }

        Current.PropIntroBox.SetActive(false);

        //取消手套状态
        activeGlovePropCell = null;
        HideGloveCellEffect();
    }
    #endregion
}
