/*
 * Builds and drives the column of activity entry icons shown on a level start box or on the level
 * win screen. LevelActivityEntriesManager.Init walks ActivityManager's ordered controllers, places
 * each qualifying one's entry prefab in the next entriesParent slot, hides unused slots, and plays
 * the "In" animation after a delay. Hide, OnBoxShowEffectDown and ShowEntryInAnimation are
 * forwarded to the placed entries. LevelActivityEntryBase holds the controller and model,
 * refreshes the remaining time each frame, and keeps its button non-interactable until
 * OnBoxShowEffectDown. Subclasses add typed access and a progress bar.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelActivityEntriesManager : MonoBehaviour
{
    public enum ShowPosition
    {
        StartBox = 0,
        LevelWin = 1,
    }

    public const string ENTRIES_PATH = "LevelActivityEntry/LevelActivityEntries";

    /// <summary>
    /// Both state hashes are computed once in Awake and used by Show and Hide.
    /// </summary>
    int _animHashIn;
    int _animHashOut;

    LevelStart _startBox = null;

    Animator _animator;

    /// <summary>
    /// Slots in display order. Each slot's parent is the object that is hidden when the slot is
    /// unused and shifted by the stacked offsets, so every slot needs a parent.
    /// </summary>
    [SerializeField] Transform[] entriesParent;

    bool _isShowing = false;

    [SerializeField] RectTransform _contentTrans;

    ShowPosition _showPosition;

    private void Awake()
    {
        _animHashIn = Animator.StringToHash("In");
        _animHashOut = Animator.StringToHash("Out");

        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// On portrait screens wider than 16:9, moves the content toward y = -42 in proportion to how
    /// close the aspect is to 4:3. The shift is (-42 − y) × (16/9 − aspect) / (16/9 − 4/3). At 4:3
    /// or wider the content lands exactly on -42, at 16:9 or taller nothing moves, and halfway
    /// between the two aspects it moves half the distance.
    /// </summary>
    private void AdaptUI()
    {
        float posMaxY = -42;//adapt ios 4.7 with all entries
        float deviceAspect =
            (float)IphoneXAdapterManager.SCREEN_HEIGHT / IphoneXAdapterManager.SCREEN_WIDTH;
        float maxPortraitAspect = 16f / 9f;
        float minPortraitAspect = 4f / 3f;
        if (deviceAspect < maxPortraitAspect)
        {
            deviceAspect = Mathf.Clamp(deviceAspect, minPortraitAspect, maxPortraitAspect);
            var deviceMaxOffset = (posMaxY - _contentTrans.localPosition.y) * (maxPortraitAspect - deviceAspect) / (maxPortraitAspect - minPortraitAspect);
            _contentTrans.localPosition = new Vector3(_contentTrans.localPosition.x, _contentTrans.localPosition.y + deviceMaxOffset, _contentTrans.localPosition.z);
        }
    }

    public void Init(float delayShow, ShowPosition position, LevelStart levetStartBox = null)
    {
        _showPosition = position;

        AdaptUI();

        _startBox = levetStartBox;
        // Controllers arrive in ActivityManager order, and that order decides which activities get
        // slots when more qualify than there are slots.
        var controllers = QuabeRex.Singleton<ActivityManager>.Instance.GetOrderAllControllers();
        if (controllers == null || controllers.Count == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        int count = 0;
        float offset = 0;
        bool needShow = false;
        foreach (var controller in controllers)
		{
			if(controller == null)
				continue;

            // An entry needs all four: map entry allowed, the LevelStart entry type, Normal status
            // and the Started period.
            if (controller.GetIsCanShowMapEntry() &&
               controller.GetActivityEntryType() == ActivityEntryType.LevelStart &&
               controller.GetStatus() == ActivityStatus.Normal &&
               controller.GetPeriod() == ActivityPeriod.Started)
            {
                InitEntry(count, controller, ref offset);
                count++;
                needShow = true;

                // Stops once every slot is filled; any later qualifying activity gets no entry.
                if (count >= entriesParent.Length)
                    break;
            }
        }

        //refresh unused entries
        for (; count < entriesParent.Length; count++)
        {
            // Every slot from count onward is hidden through its parent.
            entriesParent[count].parent.gameObject.SetActive(false);
        }

        // "In" plays only when at least one entry was placed. Otherwise _isShowing stays false, so
        // Hide does nothing.
        if (needShow)
        {
            StartCoroutine(Show(delayShow));
        }

        if (position == ShowPosition.LevelWin)
        {
            // On the win screen no graphic receives raycasts, so entries there take no clicks;
            // SetShowPosition also wires OnClick only for the start box.
            Graphic[] graphics = this.GetComponentsInChildren<Graphic>();
            foreach (var graphic in graphics)
            {
                graphic.raycastTarget = false;
            }
        }
    }

    /// <summary>
    /// Each slot's parent is shifted by the sum of the Offsets of the entries placed before it, and
    /// the entry sits at its own Offset inside the slot. For example, with Offsets 10, 20 and 0:
    /// slot 0 stays put with its entry at 10, slot 1 moves up 10 with its entry at 20, and slot 2
    /// moves up 30. An early return leaves offset unchanged.
    /// </summary>
    void InitEntry(int index, ActivityController controller, ref float offset)
    {
        string prefabPath = controller.GetEntryPrefabPath;
        if (string.IsNullOrEmpty(prefabPath))
        {
            MTDebug.LogError("活动关卡入口：没有配置路径");
            return;
        }

        var entryObj = AssetUtility.InstantiatePrefab(prefabPath);
        if (entryObj == null)
        {
            MTDebug.LogError("活动关卡入口：找不到入口资源：" + prefabPath);
            return;
        }
        var entry = entryObj.GetComponent<LevelActivityEntryBase>();
        if (entry == null)
        {
            MTDebug.LogError("活动关卡入口：没有挂载入口脚本：LevelActivityEntry");
            return;
        }

        // SetController runs before SetShowPosition, so the remaining time is drawn before the
        // button is looked up.
        entry.SetController(controller);
        entry.SetShowPosition(_showPosition, _startBox);
        
        entryObj.transform.SetParent(entriesParent[index]);
        // In Unity UI the first sibling draws beneath the others, so existing children of the slot
        // render over the entry.
        entryObj.transform.SetAsFirstSibling();
        entryObj.transform.localScale = Vector3.one;
        entryObj.transform.localRotation = Quaternion.identity;
        // Shifts of 0.01 or less are skipped, which leaves the first slot where it is.
        if (Mathf.Abs(offset) > 0.01f)
            entriesParent[index].parent.localPosition = entriesParent[index].parent.localPosition + new Vector3(0, offset, 0);
        entryObj.transform.localPosition = new Vector3(0, entry.Offset, 0);
        offset = offset + entry.Offset;
    }

    IEnumerator Show(float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        // _isShowing is set only after the delay, so a Hide call made earlier does nothing and
        // "Out" is not played.
        _isShowing = true;
        _animator.Play(_animHashIn, 0, 0);
    }

    public void Hide()
    {
        if (!_isShowing)
            return;

        // Every visible entry disables its button before "Out" plays.
        for (int i = 0; i < entriesParent.Length; i++)
        {
            if (entriesParent[i].parent.gameObject.activeInHierarchy)
            {
                var entry = entriesParent[i].GetComponentInChildren<LevelActivityEntryBase>();
                if (entry != null)
                {
                    entry.OnShowHideAnimation();
                }
            }
        }

        _animator.Play(_animHashOut, 0, 0);
    }

    /// <summary>
    /// This is the only call in these classes that makes entry buttons clickable.
    /// </summary>
    public void OnBoxShowEffectDown()
    {
        for (int i = 0; i < entriesParent.Length; i++)
        {
            if (entriesParent[i].parent.gameObject.activeInHierarchy)
            {
                var entry = entriesParent[i].GetComponentInChildren<LevelActivityEntryBase>();
                if (entry != null)
                {
                    entry.OnBoxShowEffectDown();
                }
            }
        }
    }

    public void ShowEntryInAnimation(int index)
    {
        // The caller's index is 1-based, so 1 selects the first slot. A slot whose parent is
        // inactive is skipped without an error.
        index--;
        if (index < 0 || index >= entriesParent.Length)
        {
            MTDebug.LogError("LevelActivityEntriesManager: entry index out of range:" + index);
            return;
        }

        if (entriesParent[index].parent.gameObject.activeInHierarchy)
        {
            var entry = entriesParent[index].GetComponentInChildren<LevelActivityEntryBase>();
            if (entry != null)
            {
                entry.OnShowInAnimation();
            }
        }
    }

}

public class LevelActivityEntryBase : MonoBehaviour
{
    const string ANIM_NAME_IN = "in";
    const string ANIM_NAME_STILL = "still";

    [SerializeField] protected SkeletonGraphic animation;
    [SerializeField] protected Text _remainTimeText;
    [SerializeField] protected Text _remainTimeOver;
    /// <summary>
    /// _showPosition and _startBox come from SetShowPosition; _controllerBase and _modelBase come
    /// from SetController.
    /// </summary>
    protected LevelActivityEntriesManager.ShowPosition _showPosition;
    protected LevelStart _startBox;
    protected ActivityController _controllerBase;
    protected ActivityUserModel _modelBase;
    protected Button _button;

    /// <summary>
    /// The manager uses this offset to place the entry and to stack the later slots; it is 0 unless
    /// a subclass overrides it.
    /// </summary>
    public virtual float Offset { get { return 0; } }

    protected virtual void Awake()
    { }

    public virtual void SetShowPosition(LevelActivityEntriesManager.ShowPosition position, LevelStart levelStartBox)
    {
        _showPosition = position;
        _startBox = levelStartBox;
        // Without a Button the method logs an error and returns, so no click handler is added.
        _button = gameObject.GetComponent<Button>();
        if (_button == null)
        {
            UnityEngine.Debug.LogError("LevelActivityEntry:controller entry no button component!");
            return;
        }
        //防止多余的点击
        _button.interactable = false;

        // Only the start box position gets a click handler.
        if (position == LevelActivityEntriesManager.ShowPosition.StartBox)
        {
            _button.onClick.AddListener(OnClick);
        }
    }

    public virtual void SetController(ActivityController controller)
    {
        if (controller == null)
        {
            UnityEngine.Debug.LogError("LevelActivityEntry:controller set is null");
            return;
        }
        _controllerBase = controller;
        _modelBase = _controllerBase.GetUserModel();
        UpdateRemainTime();
    }

    protected virtual int GetRemainTime()
    {
        if (_controllerBase == null || _modelBase == null)
        {
            // -1 means the entry is not set up; UpdateRemainTime treats it, like 0, as ended.
            return -1;
        }

        return (int)_modelBase.timeLeftForDisplay;
    }

    protected virtual void Update()
    {
        UpdateRemainTime();
    }

    private void UpdateRemainTime()
    {
        int remainTime = GetRemainTime();
        // At zero or below, the countdown text is hidden, the 'over' text is shown and the button
        // is disabled on every frame, which overrides OnBoxShowEffectDown once time has run out.
        if (remainTime <= 0)
        {
            if (_remainTimeText != null && _remainTimeText.gameObject.activeSelf)
            {
                _remainTimeText.gameObject.SetActive(false);
            }

            if (_remainTimeOver != null && !_remainTimeOver.gameObject.activeSelf)
            {
                _remainTimeOver.gameObject.SetActive(true);
            }
            if (_button != null)
                _button.interactable = false;
        }
        else
        {
            // The countdown is rewritten only while its text object is already active.
            if (_remainTimeText != null && _remainTimeText.gameObject.activeSelf)
            {
                _remainTimeText.text = UserInfo.FormatUnlimitedTime(remainTime);
                _remainTimeText.gameObject.SetActive(true);
            }
            if (_remainTimeOver != null && _remainTimeOver.gameObject.activeSelf)
            {
                _remainTimeOver.gameObject.SetActive(false);
            }
        }
    }

    protected virtual string GetInitAnimationSkinName()
    {
        return null;
    }

    /// <summary>
    /// 展示动画
    /// </summary>
    public virtual void OnShowInAnimation()
    {
        if (animation == null)
            return;

        // An optional skin is applied first. The in animation then plays once, and the still
        // animation is queued to loop after it.
        string skinName = GetInitAnimationSkinName();
        if (!string.IsNullOrEmpty(skinName))
        {
            SpineUtil.SetSkin(animation, skinName);
        }

        SpineUtil.PlayAnim(animation, GetInAniName(), false);
        SpineUtil.AddAnim(animation, GetStillAniName(), true);
    }

    public virtual string GetInAniName()
    {
        return ANIM_NAME_STILL;
    }

    public virtual string GetStillAniName()
    {
        return ANIM_NAME_STILL;
    }

    public virtual void OnShowHideAnimation()
    {
        if (_button != null)
            _button.interactable = false;
    }

    public virtual void OnBoxShowEffectDown()
    {
        if (_button != null)
            _button.interactable = true;
    }


    protected virtual void OnClick()
    {
        // The start box is closed only if it is still active and not already hiding, so a second
        // click during its hide does nothing.
        if (_showPosition == LevelActivityEntriesManager.ShowPosition.StartBox &&
           _startBox != null && !_startBox.IsHiding() && _startBox.isActiveAndEnabled)
        {
            //点击入口以这个方式关闭星级宝箱
            PopupPanelManager.Current.HideStartBox(_startBox, PopupPanelWayType.Normal, PopupPanelCloseType.Close, string.Empty);
        }
    }
}

/// <summary>
/// Adds typed access. The controller is set once the base controller is a non-null T, before the
/// model is checked, so a bad model leaves controller set and model at its default. Each mismatch
/// logs an error.
/// </summary>
public class LevelActivityEntry<T, M> : LevelActivityEntryBase where T : ActivityController where M : ActivityUserModel
{
    private T _controller;
    public T controller { get { return _controller; } }
    private M _model;
    public M model { get { return _model; } }

    public override void SetController(ActivityController ctr)
    {
        base.SetController(ctr);

        if (_controllerBase == null)
        {
            MTDebug.LogError("LevelActivityEntry:controller is null!");
            return;
        }
        if (!(_controllerBase is T))
        {
            MTDebug.LogError("LevelActivityEntry:controller type not correct:" + _controllerBase.GetType());
            return;
        }

        _controller = _controllerBase as T;

        if (_modelBase == null)
        {
            MTDebug.LogError("LevelActivityEntry:controller datamodel is null!");
            return;
        }
        if (!(_modelBase is M))
        {
            MTDebug.LogError("LevelActivityEntry:controller data type not correct:" + _controllerBase.GetType());
            return;
        }
        _model = _modelBase as M;
    }
}

public abstract class LevelActivityEntryWithProgress<T, U> : LevelActivityEntry<T, U>
    where T : ActivityController
    where U : ActivityUserModel
{
    [SerializeField] protected Image progressBar = null;
    [SerializeField] protected SkeletonGraphic progressSkeleton = null;
    [SerializeField] protected Text progressText = null;
    [SerializeField] protected float offset = 0;
    protected abstract KeyValuePair<int, int> GetProgressValuePair();
    [SerializeField] protected string progressFormat = "{0}/{1}";
    [SerializeField] protected float slideTime = 1;

    public sealed override float Offset
    {
        get
        {
            return offset;
        }
    }

    public override void OnShowInAnimation()
    {
        base.OnShowInAnimation();
        UpdateProgress();
    }

    void UpdateProgress()
    {
        var valuePair = GetProgressValuePair();
        // A target of 0 fills the bar and clears the text instead of dividing by zero.
        if (valuePair.Value == 0)
        {
            progressBar.fillAmount = 1;
            progressText.text = string.Empty;
            MTDebug.LogError("[LevelActivityEntryWithProgress] UpdateProgress(): target progress is zero, because controller or user model is null");
            return;
        }

        // current is raised to at least 0 and target to at least current, so fillAmount stays
        // between 0 and 1.
        int current = Mathf.Max(valuePair.Key, 0);
        int target = Mathf.Max(valuePair.Value, current);
        if (_showPosition == LevelActivityEntriesManager.ShowPosition.StartBox)
        {
            // For example, a pair of (3, 5) shows a fill of 0.6 and "3/5".
            progressBar.fillAmount = current * 1.0f / target;
            progressText.text = string.Format(progressFormat, current, target);
        }
        else
        {
            // On the win screen the bar starts one step lower: for (3, 5) it shows 2/5 = 0.4,
            // tweens to 0.6 over slideTime, and then the text becomes "3/5". Reaching the target,
            // as with (5, 5), plays "strike".
            int start = Mathf.Max(current - 1, 0);

            progressBar.fillAmount = start * 1.0f / target;
            progressText.text = string.Format(progressFormat, start, target);

            Hop.iTweenUtils.TickValue(
                this.gameObject,
                slideTime,
                start,
                current,
                iTween.EaseType.easeInQuad,
                delegate (float value)
                {
                    progressBar.fillAmount = value / target;
                },
                delegate ()
                {
                    progressText.text = string.Format(progressFormat, current, target);
                    if (current == target)
                    {
                        SpineUtil.PlayAnim(progressSkeleton, "strike", false);
                    }
                }
            );
        }
    }
}
