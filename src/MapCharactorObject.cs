/*
 * Drives a map character: it walks a NavMeshAgent toward a target, turns to the target's rotation,
 * and then reports the end of the move through a callback. It also swaps skins, chooses the next
 * idle map point, shows speech, image and emoji bubbles, and hides or restores itself on pause.
 * Step runs the per-frame state machine from the Animator's current state. Sit becomes StandUp,
 * Stand becomes a walk or run clip, and a move clip steers the agent until arrival, which starts a
 * timed rotation. MoveTo and RotateTo replace any pending target and first finish the old one as
 * interrupted. _justChangeAnim makes Step skip one pass after each clip change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CinemaDirector;
using QuabeRex;
using UnityEngine.AI;

public class MapCharactorObject : MapObject
{
    /// <summary>
    /// Local offset the water effect is pinned to while the Swim state plays.
    /// </summary>
    private Vector3 swimWaterEffectPos = new Vector3(0, 1.3f, 0.55f);
    /// <summary>
    /// Toggles the water effect only when its active flag differs from the request, and does
    /// nothing if no effect is assigned.
    /// </summary>
    public void SetWaterEffectVisiable(bool isvisable)
    {
        if (null != _waterEffect && _waterEffect.gameObject.activeSelf != isvisable)
        {
            _waterEffect.gameObject.SetActive(isvisable);
        }
    }

    public void SetWaterEffectHeight(float height)
    {
        if (_waterEffect != null)
        {
            // In the Swim state the effect sits at a fixed offset from the character; in any other
            // state only its world height moves to the given water level.
            AnimatorStateInfo currentState = Animator.GetEffectiveAnimatorStateInfo(0);
            if (currentState.IsName(SwimAction))
            {
                _waterEffect.transform.localPosition = swimWaterEffectPos;
            }
            else
            {
                _waterEffect.transform.position = new Vector3(_waterEffect.transform.position.x, height, _waterEffect.transform.position.z);
            }
        }
    }

    public delegate void OnActionFinish(MapCharactorObject charactor, bool interrupt);

    /// <summary>
    /// A move destination and the rotation to turn to on arrival, kept apart from any Transform so
    /// later changes to that Transform do not affect a move already under way.
    /// </summary>
    private class MoveTarget
    {
        public MoveTarget(Vector3 position, Quaternion rotation)
        {
            Position = position;
            Rotation = rotation;
        }

        public Vector3 Position { get; set; }

        public Quaternion Rotation { get; set; }

        public static MoveTarget FromTransfrom(Transform transform)
        {
            if (transform == null)
            {
                throw new ArgumentNullException();
            }

            return new MoveTarget(transform.position, transform.rotation);
        }
    }

    public GameObject headRoot;

    // 当前的皮肤Index
    private int _currSkinIndex = int.MinValue;
    public int CurrentSkinIndex { get { return _currSkinIndex; } }
    public Transform shadow;

    /// <summary>
    /// Water effect shown or hidden by SetWaterEffectVisiable and placed by SetWaterEffectHeight;
    /// it may be null.
    /// </summary>
    public Transform _waterEffect;

    /// <summary>
    /// Scratch list filled by ChangeMapPoint with candidate idle points within 20 units.
    /// </summary>
    private List<MapPoint> _targetIdelPoints = new List<MapPoint>();
    public NavMeshAgent NavMeshAgent { get; private set; }

    public Animator Animator { get; private set; }

    public string SkinnedMeshName;

    public static string StandAction = "Stand";
    public static string SitAction = "Sit";
    public static string WalkAction = "Walk";
    public static string StandUpAction = "StandUp";
    public static string SwimAction = "Swim";

    public CharactorConfigItem CharactorConfigItem { get { return CharactorConfig.Current.GetItem(id, true); } }
    /// <summary>
    /// Loaded lazily from the character's walk animation for the current user; MoveFinish clears
    /// it, so the next read loads the default again.
    /// </summary>
    public CharactorMoveAnimConfigItem CurrCharactorMoveAnimConfigItem { get { if (_currCharactorMoveAnimConfigItem == null) SetCurrCharactorMoveAnimConfigItem(CharactorConfigItem.GetWalkAnim(MapManager.Current.User)); return _currCharactorMoveAnimConfigItem; } }

    /// <summary>
    /// Skin whose mesh is actually on the renderer; it starts at 0, so SetSkin(0) never swaps
    /// meshes on a fresh character.
    /// </summary>
    private int _currentSkinIndex = 0;

    /// <summary>A character wears the skin that CharactorSkinConfig gives it for the player's tasks and map.</summary>
    protected override int PlayersSkin(MapObjectItem item, UserModel user)
    {
        return CharactorSkinConfig.Instance.GetCurrentSkinIndex(id, user);
    }

    public override void SetSkin(int index)
    {
        base.SetSkin(index);
        _currSkinIndex = index;
        if (string.IsNullOrEmpty(SkinnedMeshName))
            return;
        // Skips the prefab load when the requested skin's mesh is already applied.
        if (_currentSkinIndex == index)
            return;
        Transform node = transform.Find(SkinnedMeshName);
        if (node == null)
            return;
        // Loads the skin prefab only as a source of a mesh, a material and bone names; the copy is
        // destroyed once they have been copied.
        GameObject nodeTmp = AssetUtility.InstantiatePrefab(MapObjectItem.CharactorSkinPath(index), false);
        if (nodeTmp != null)
        {
            CharactorSkinInfo other = nodeTmp.GetComponent<CharactorSkinInfo>();
            if (other.smr != null)
            {
                SkinnedMeshRenderer smr = node.GetComponent<SkinnedMeshRenderer>();

                smr.sharedMesh = other.smr.sharedMesh;
                smr.sharedMaterial = other.CharactorMaterial;


                // Bones are matched by name against every child Transform, inactive ones included,
                // so the new mesh binds to this character's own skeleton. A bone name with no
                // match leaves a null entry.
                Transform[] allChild = transform.GetComponentsInChildren<Transform>(true);

                Transform[] bones = new Transform[other.smr.bones.Length];
                for (int boneOrder = 0; boneOrder < other.smr.bones.Length; boneOrder++)
                {
                    bones[boneOrder] = Array.Find<Transform>(allChild, c => c.name == other.smr.bones[boneOrder].name);
                }
                smr.bones = bones;
            }
            _currentSkinIndex = index;
            Destroy(nodeTmp);
        }
    }
    private bool _justChangeAnim;
    public override void PlayAnim(string animName, bool loop = false, float startTime = 0)
    {
        // Makes the next Step skip its state checks, so Step does not act on the state read before
        // the new clip takes effect.
        _justChangeAnim = true;
        HopEnvController.PlayCharactorAnim(Animator, animName);

        // 不在暂停状态才需要实际播放动作，暂停状态下标志位_justChangeAnim在Step中置回false，
        // 以保证Resume时能以StandAction重新播放，跳出Sit/StandUp动作，否则会有穿模问题
        // (暂停时刚开始走动，导致此时播放Sit动作可能把角色插入进椅子)
        // 在过场中也需要及时跳出Sit/StandUp动作，但此时MapObject.PauseAndResume不会被调用
        if (!_pause && (_currCutscene == null))
        {
            // Talk bubbles appear only when no blocking cutscene runs. The talk entry is looked up
            // by character id, clip name and current map point id, using an empty string when
            // there is no point.
            if (CutsceneManager.Current == null || !CutsceneManager.Current.Has(CutsceneStartType.Block))
            {

                CloseBubbleAction();
                TalkItem talkItem = TalkConfig.Current.GetTalkId(id, animName, _currMapPoint == null ? string.Empty : _currMapPoint.id);
                if (talkItem != null)
                {
                    // An entry with an empty image speaks the text key "sb.default." plus the
                    // entry id; otherwise the image bubble shows that image.
                    if (talkItem.image == string.Empty)
                    {
                        SpeechBubble speechBubble = headRoot.Bubble<SpeechBubble>();
                        if (speechBubble != null)
                        {
                            speechBubble.Speak(talkItem.delay, ("sb.default." + talkItem.id), false, IsBubbleUsePadding());
                        }
                    }
                    else
                    {
                        ImaginationBubble imaginationBubble = headRoot.Bubble<ImaginationBubble>();
                        if (imaginationBubble != null)
                        {
                            imaginationBubble.Image(talkItem.delay, talkItem.image, false, IsBubbleUsePadding(),id);
                        }
                    }
                }
            }
        }
    }

    public bool IsBubbleUsePadding()
    {
        // True only for the character whose id is exactly "C1".
        return id.CompareTo("C1") == 0;
    }

    /// <summary>
    /// Plays by state hash directly on the Animator; it is used to restore the state saved on
    /// pause, and it shows no talk bubble.
    /// </summary>
    public void PlayAnim(int animHashCode)
    {
        _justChangeAnim = true;
        Animator.Play(animHashCode);
    }

    public override bool CanClick()
    {
        // A character can't be clicked while it turns at the end of a move.
        return base.CanClick() && !IsMoveRoate();
    }

    public override bool PauseOrResume(bool pause)
    {
        return PauseOrResume(pause, true);
    }


    /// <summary>
    /// With changeActive true, pausing records each child Animator's state hash and deactivates the
    /// GameObject; resuming reactivates it and replays those hashes. With false, only the bubbles,
    /// emoji, cutscene and agent are paused or resumed.
    /// </summary>
    public bool PauseOrResume(bool pause, bool changeActive)
    {
        // Stops here if the base refuses the change, leaving bubbles and cutscene untouched.
        if (!base.PauseOrResume(pause))
        {
            return false;
        }

        SpeechBubble speechBubble = headRoot.Bubble<SpeechBubble>();
        if (speechBubble != null)
        {
            speechBubble.PauseOrResume(pause);
        }


        ImaginationBubble imaginationBubble = headRoot.Bubble<ImaginationBubble>();
        if (imaginationBubble != null)
        {
            imaginationBubble.PauseOrResume(pause);
        }

        if (_floatingEmoji != null)
        {
            _floatingEmoji.PauseOrResume(pause);
        }


        if (pause)
        {
            if (_currCutscene != null)
            {
                _currCutscene.Pause();
            }

            // Disables the agent so it stops moving while paused; Step re-enables it the next time
            // a move clip runs with a target.
            NavMeshAgent.enabled = false;

            if (changeActive)
            {
                // The state hash must be read before SetActive(false), since the Animator is
                // deactivated with the GameObject.
                _currAnimationHashCode = Animator.GetEffectiveAnimatorStateInfo(0).shortNameHash;

                if (_currAnimatorHashCodes == null)
                {
                    _currAnimatorHashCodes = new Dictionary<Animator, int>();
                }

                // The dictionary is reused and cleared, so it holds only the Animators found at
                // the latest pause.
                _currAnimatorHashCodes.Clear();
                Animator[] animators = GetComponentsInChildren<Animator>();
                for (int i = 0; i < animators.Length; i++)
                {
                    _currAnimatorHashCodes.Add(animators[i], animators[i].GetEffectiveAnimatorStateInfo(0).shortNameHash);
                }

                gameObject.SetActive(false);
            }
        }
        else
        {
            if (changeActive)
            {
                gameObject.SetActive(true);
                // The main Animator is restored through PlayAnim so that Step skips one pass; the
                // loop below skips it for that reason.
                PlayAnim(_currAnimationHashCode);

                if (_currAnimatorHashCodes != null)
                {
                    Dictionary<Animator, int>.Enumerator e = _currAnimatorHashCodes.GetEnumerator();
                    for (; e.MoveNext();)
                    {
                        if (e.Current.Key == Animator)
                        {
                            continue;
                        }

                        e.Current.Key.Play(e.Current.Value);
                    }
                }

            }


            if (_currCutscene != null)
            {
                _currCutscene.Resume();
            }
        }

        return true;
    }

    /// <summary>
    /// 设置自己移动的动作，移动的速度 可能改变
    /// </summary>
    /// <param name="moveAnim"></param>
    public void SetCurrCharactorMoveAnimConfigItem(string moveAnim)
    {
        // Looks up the move animation config for this character. A missing entry, or the one
        // already in use, changes nothing, so the speed is left as it is.
        CharactorMoveAnimConfigItem charactorMoveAnimConfigItem = CharactorMoveAnimConfig.Current.GetAnimItem(id, moveAnim);

        if (charactorMoveAnimConfigItem == null || _currCharactorMoveAnimConfigItem == charactorMoveAnimConfigItem)
        {
            return;
        }

        _currCharactorMoveAnimConfigItem = charactorMoveAnimConfigItem;
        SetSpeed(charactorMoveAnimConfigItem.defaultSpeed);
    }

    public void SetSpeed(float value)
    {
        SetSpeed(value, true);
    }

    /// <summary>
    /// Chooses walk or run from the speed and scales the clip to match. Example: walkSpeed 1,
    /// runSpeed 3. A value of 0.5 is raised to 1 and walks at animator speed 1. A value of 2 walks
    /// at speed 2. A value of 4 runs at speed 4/3 ≈ 1.33.
    /// </summary>
    private void SetSpeed(float value, bool checkAnim)
    {
        value = Mathf.Max(CurrCharactorMoveAnimConfigItem.walkSpeed, value);

        // When runSpeed is below walkSpeed, every speed uses the walk branch.
        if (CurrCharactorMoveAnimConfigItem.runSpeed < CurrCharactorMoveAnimConfigItem.walkSpeed || value < CurrCharactorMoveAnimConfigItem.runSpeed)
        {
            _moveAnimatorSpeed = value / CurrCharactorMoveAnimConfigItem.walkSpeed;

            // With checkAnim set, the clip changes only if a move clip is already playing, so a
            // sitting or standing character is not made to walk by a speed change.
            if (!checkAnim || CharactorMoveAnimConfig.Current.IsMove(id, Animator.GetEffectiveAnimatorStateInfo(0)))
            {
                PlayAnim(CurrCharactorMoveAnimConfigItem.walkAnim);
            }
        }
        else
        {
            _moveAnimatorSpeed = value / CurrCharactorMoveAnimConfigItem.runSpeed;

            if (!checkAnim || CharactorMoveAnimConfig.Current.IsMove(id, Animator.GetEffectiveAnimatorStateInfo(0)))
            {
                PlayAnim(CurrCharactorMoveAnimConfigItem.runAnim);
            }
        }

        // The agent gets the clamped value, so it never moves slower than the walk speed.
        NavMeshAgent.speed = value;
    }

    public bool IsMoveRoate()
    {
        // True only during the turn that ends a move, recognised by a callback equal to
        // OnMoveRotateFinished on this same object; a RotateTo with another callback does not
        // count.
        return _rotateTimeLength > 0 && _onRotateFinishAction == new OnActionFinish(OnMoveRotateFinished);
    }

    /// <summary>
    /// Free means active, in no cutscene, optionally not at a map point, and in an idle or move
    /// clip; a clip changed this frame counts as not free.
    /// </summary>
    public bool IsFreeStatus(bool checkMapPoint, bool checkWalk = true)
    {
        if (!IsActive() || _currCutscene != null)
        {
            return false;
        }

        if (checkMapPoint && _currMapPoint != null)
        {
            return false;
        }

        return IsFreeAnim(checkWalk);
    }

    public bool IsFreeAnim(bool checkWalk)
    {
        if (_rotateTimeLength > 0)
        {
            return false;
        }

        if (!_justChangeAnim)
        {
            AnimatorStateInfo animatorStateInfo = Animator.GetEffectiveAnimatorStateInfo(0);


            if (checkWalk && CharactorMoveAnimConfig.Current.IsMove(id, animatorStateInfo))
            {
                return true;
            }

            // Only Sit and Stand count as idle here; move clips count only when checkWalk is set.
            return animatorStateInfo.IsName(SitAction) || animatorStateInfo.IsName(StandAction);
        }

        return false;
    }

    public bool IsAnim(params string[] anims)
    {
        AnimatorStateInfo animatorStateInfo = Animator.GetEffectiveAnimatorStateInfo(0);

        for (int i = 0; i < anims.Length; i++)
        {
            if (animatorStateInfo.IsName(anims[i]))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsAnim(HashSet<string> anims)
    {
        AnimatorStateInfo animatorStateInfo = Animator.GetEffectiveAnimatorStateInfo(0);

        HashSet<string>.Enumerator e = anims.GetEnumerator();
        for (; e.MoveNext(); )
        {
            if (animatorStateInfo.IsName(e.Current))
            {
                return true;
            }
        }

        return false;
    }

    public MapPoint LastMapPoint { get { return _lastMapPoint; } }

    public MapPoint CurrMapPoint { get { return _currMapPoint; } }

    public Cutscene CurrCutscene { get { return _currCutscene; } }

    /// <summary>
    /// Chooses and triggers the next idle point for this character. It never reuses the last point
    /// while another is available, it prefers boss points, and it picks at random among points
    /// within 20 units, or else the nearest farther one.
    /// </summary>
    public void ChangeMapPoint()
    {
        _targetIdelPoints.Clear();
        // Starts from the last point, so when no other point qualifies it is triggered again.
        MapPoint nearestIdelPoint = _lastMapPoint;
        float distance = float.MaxValue;
        // Once any boss point is seen, non-boss points are skipped. Switching into boss mode drops
        // every candidate collected so far.
        bool isBoss = nearestIdelPoint == null ? false : nearestIdelPoint.IsBoss();
        HashSet<MapPoint>.Enumerator e = MapManager.Current.GetIdelPoints(id).GetEnumerator();
        while (e.MoveNext())
        {
            #region CanAction
            MapPoint point = e.Current;
            if (_lastMapPoint == point)
            {//不去重复的点
                continue;
            }

            if (!point.CanAction(true))
            {
                continue;
            }
            #endregion
            if (point.IsBoss() != isBoss)
            {//boss点优先
                if (isBoss)
                {
                    continue;
                }
                else
                {
                    isBoss = true;
                    distance = float.MaxValue;
                    nearestIdelPoint = null;
                    _targetIdelPoints.Clear();
                }
            }

            // Example: points at 5 and 12 units both become random candidates; a point at 35 is
            // used only if none are within 20 and it is the nearest of the far ones.
            float dis = (point.transform.position - transform.position).magnitude;
            if (dis < 20)
            {
                _targetIdelPoints.Add(point);
            }
            else
            {
                if (distance > dis)
                {
                    nearestIdelPoint = point;
                    distance = dis;
                }
            }
        }



        bool isActiveSelfCPoint = false;
        // A point selected in CheatPanel overrides the choice when it lists this character. Any
        // other listed character that is not loaded is logged, and the flag is cleared at that
        // point.
        if (CheatPanel.Active_MapPoint != null && _lastMapPoint != CheatPanel.Active_MapPoint)
        {
            for (int i = 0; i < CheatPanel.Active_MapPoint.charactorIds.Length; ++i)
            {
                string charactor = CheatPanel.Active_MapPoint.charactorIds[i];
                if (charactor == id)
                {
                    isActiveSelfCPoint = true;
                }
                else
                {
                    if (!MapManager.Current.Charactors.ContainsKey(charactor))
                    {
                        isActiveSelfCPoint = false;
                        MTDebug.LogError(string.Format("cheat控制要激活的点{0}对应的角色{1}未加载", CheatPanel.Active_MapPoint.id, charactor));
                    }
                }
            }

            if (isActiveSelfCPoint)
            {
                nearestIdelPoint = CheatPanel.Active_MapPoint;
            }
        }

        if (_targetIdelPoints.Count == 0 && nearestIdelPoint != null)
        {
            _targetIdelPoints.Add(nearestIdelPoint);
        }
        // When the random pick runs, the cheat point is triggered as well, even if it lies outside
        // the near candidates.
        if (_targetIdelPoints.Count > 0)
        {
            if (isActiveSelfCPoint)
            {
                nearestIdelPoint = CheatPanel.Active_MapPoint;
            }
            else
            {
                nearestIdelPoint = _targetIdelPoints[UnityEngine.Random.Range(0, _targetIdelPoints.Count)];
            }
            nearestIdelPoint.TriggerAction(false);
        }
    }

    /// <summary>
    /// Returns the character to a plain standing state. It drops its bubbles, leaves its map point
    /// (which stops that point's action), skips its cutscene and ends any move as interrupted.
    /// </summary>
    public void ResetAnim()
    {
        CloseBubbleAction();
        SetCurrMapPoint(null, false);
        SetCurrCutscene(null);
        MoveTo(null, null);
        HopEnvController.PlayCharactorAnim(Animator, StandAction);

        gameObject.SetActive(true);//角色在CG中被SetActive为false，所以需要重置

        //点击屏幕停止crossscene，再次播放待机动画时Pause被设置为true，该过程重置标记_pause
        _pause = false;
    }

    public void CloseBubbleAction()
    {
        SpeechBubble speechBubble = headRoot.Bubble<SpeechBubble>();

        if (speechBubble != null)
        {
            speechBubble.Stop();
        }

        ImaginationBubble imaginationBubble = headRoot.Bubble<ImaginationBubble>();

        if (imaginationBubble != null)
        {
            imaginationBubble.Stop();
        }
    }

    public void ShowFoatingEmoji(FloatEmojiType emojiType, float showTime, Vector2 offset, float delay = 0, bool loop = true)
    {
        if (headRoot == null)
        {
            MTDebug.LogError(name + " head node is null! ");
            return;
        }

        // Reuses the existing emoji unless it is absent or hidden, in which case a new one is
        // attached.
        if (_floatingEmoji == null || _floatingEmoji.IsHided())
        {
            _floatingEmoji = FloatingEmoji.AddToActor(this);
        }

        floatintEmojiOffset = new Vector3(offset.x, offset.y, 0);
        _floatingEmoji.Show(emojiType, showTime, floatintEmojiOffset, delay, loop);
    }

    public void CloseFloatingEmoji()
    {
        if (_floatingEmoji != null && !_floatingEmoji.IsHided())
        {
            _floatingEmoji.Hide();
        }
    }

    #region Move
    /// <summary>
    /// The previous move, or its closing turn, is finished as interrupted and its callback runs
    /// before the new target is stored.
    /// </summary>
    public void MoveTo(Vector3 position, Quaternion rotation, OnActionFinish onMoveFinish)
    {
        MoveFinish(true);
        _moveTarget = new MoveTarget(position, rotation);
        _onMoveFinish = onMoveFinish;
    }

    public void MoveTo(Transform pos, OnActionFinish onMoveFinish = null)
    {
        MoveFinish(true);
        // A null Transform only cancels the current move.
        _moveTarget = pos == null ? null : MoveTarget.FromTransfrom(pos);
        _onMoveFinish = onMoveFinish;
    }

    public void StopMoving()
    {
        // The callback is cleared first, so cancelling notifies no one.
        _onMoveFinish = null;
        MoveTo(null, null);
    }

    /// <summary>
    /// During the closing turn, RotateFinish calls OnMoveRotateFinished, which calls MoveFinish
    /// again. By then the turn is over, so the second call clears the move state and fires the move
    /// callback once.
    /// </summary>
    private void MoveFinish(bool interrupt)
    {
        if (IsMoveRoate())
        {
            RotateFinish(interrupt);
        }
        else
        {


            // Clearing the config makes the next move load the default walk animation again.
            _currCharactorMoveAnimConfigItem = null;
            Animator.speed = 1;
            _moveTarget = null;
            NavMeshAgent.enabled = false;

            // The callback is taken and cleared before it is invoked, so a callback that starts a
            // new move is not overwritten or called twice.
            OnActionFinish onMoveFinish = _onMoveFinish;
            _onMoveFinish = null;
            if (onMoveFinish != null)
            {
                onMoveFinish(this, interrupt);
            }
        }
    }

    public void OnMoveRotateFinished(MapCharactorObject mco, bool interrupt)
    {
        MoveFinish(interrupt);
    }
    #endregion

    #region Rotate

    /// <summary>
    /// Turn time is the angle divided by 360, so a 90° turn takes 0.25 s; a turn of 0° still takes
    /// 0.01 s, so the callback always runs from Step.
    /// </summary>
    public void RotateTo(Quaternion rotation, OnActionFinish onRotateFinish)
    {
        RotateFinish(true);
        _rotateTimeLength = Mathf.Max(Quaternion.Angle(transform.rotation, rotation) / 360, 0.01f);
        _rotateTarget = rotation;
        _onRotateFinishAction = onRotateFinish;
    }

    private void RotateFinish(bool interrupt)
    {
        // A length of -1 marks no turn in progress; both IsMoveRoate and Step test for a length
        // above 0.
        _rotateTimeLength = -1;
        _rotateTimeCount = 0;
        OnActionFinish onRotateFinish = _onRotateFinishAction;
        _onRotateFinishAction = null;

        if (onRotateFinish != null)
        {
            onRotateFinish(this, interrupt);
        }
    }
    #endregion

    #region Cutscene
    /// <summary>
    /// Stops the current point's action. The last point becomes the current one, except that with
    /// check set and no current point the previous last point is kept. Example: last A, current
    /// none, check true: last stays A.
    /// </summary>
    public void SetCurrMapPoint(MapPoint mapPoint, bool check)
    {
        if (_currMapPoint != null)
        {
            _currMapPoint.StopAction();
        }

        _lastMapPoint = check && _currMapPoint == null ? _lastMapPoint : _currMapPoint;
        _currMapPoint = mapPoint;
    }

    /// <summary>
    /// A cutscene being replaced is skipped, not left running.
    /// </summary>
    public void SetCurrCutscene(Cutscene cutscene)
    {
        if (_currCutscene != null)
        {
            _currCutscene.Skip();
        }

        _currCutscene = cutscene;
    }
    #endregion

    public bool IsMovingStatus()
    {
        return _moveTarget != null || IsMoveRoate();
    }

    public bool IsMovingDone()
    {
        // A character off the NavMesh is treated as arrived, so Step snaps it to the target rather
        // than waiting.
        if (!NavMeshAgent.isOnNavMesh)
        {
            MTDebug.LogError("不知道为何，反正老子不在Navmesh上，id ：" + this.name);
            return true;
        }
        return !NavMeshAgent.pathPending && NavMeshAgent.remainingDistance <= NavMeshAgent.stoppingDistance;
    }

    protected override void Awake()
    {
        gameObject.tag = "Player";
        // Both components must be cached before SetSpeed and ResetAnim below, which read them.
        NavMeshAgent = gameObject.GetComponent<NavMeshAgent>();
        Animator = gameObject.GetComponent<Animator>();

        base.Awake();

        // Runs the inspector speed through SetSpeed, which raises it to at least the walk speed.
        SetSpeed(NavMeshAgent.speed);

        ResetAnim();

        if (shadow == null)
        {
            shadow = transform.Find("Hop_shadow");
        }
        SetWaterEffectVisiable(false);

        // Paired with the unregister in OnDestroy, so a destroyed character gets no task events.
        EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskFinished);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        EventManager.UnregisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskFinished);
    }

    void Start()
    {
        gameObject.AddComponent<SetSortingOrder>();
    }


    float _moveAnimatorSpeed = 1;

    /// <summary>
    /// Seconds the current turn should take; -1 means no turn.
    /// </summary>
    float _rotateTimeLength = -1;
    float _rotateTimeCount = -1;

    /// <summary>
    /// Main and child Animator state hashes saved by PauseOrResume and replayed on resume.
    /// </summary>
    int _currAnimationHashCode;
    Dictionary<Animator, int> _currAnimatorHashCodes;

    MoveTarget _moveTarget;
    OnActionFinish _onMoveFinish;

    Quaternion _rotateTarget;
    OnActionFinish _onRotateFinishAction;

    CharactorMoveAnimConfigItem _currCharactorMoveAnimConfigItem;
    /// <summary>
    /// Move clip name that IsMoveReturnAnim writes when a move state is playing; RefixWalkAnim and
    /// SetCurrCharactorMoveAnimConfigItem use it.
    /// </summary>
    string _currMoveAnim;

    MapPoint _currMapPoint;
    MapPoint _lastMapPoint;

    Cutscene _currCutscene;

    FloatingEmoji _floatingEmoji;
    Vector3 floatintEmojiOffset = new Vector3(0, 0, 0);

    public override void Step()
    {
        if (_pause)
        {
            return;
        }

        AnimatorStateInfo animatorStateInfo;
        if (!_justChangeAnim)
        {

            animatorStateInfo = Animator.GetEffectiveAnimatorStateInfo(0);
            // Sit and Stand are turned into a move by playing StandUp or the walk/run clip; the
            // actual steering only happens once a move clip is playing.
            if (animatorStateInfo.IsName(SitAction))
            {
                if (_moveTarget != null)
                {
                    PlayAnim(StandUpAction);
                }
            }
            else if (animatorStateInfo.IsName(StandAction))
            {
                if (_moveTarget != null)
                {
                    // Passes checkAnim false so the walk or run clip starts even though the
                    // current state is Stand.
                    SetSpeed(NavMeshAgent.speed, false);
                }
            }
            else if (CharactorMoveAnimConfig.Current.IsMoveReturnAnim(id, animatorStateInfo, out _currMoveAnim))
            {
                RefixWalkAnim();

                if (_moveTarget != null)
                {
                    bool isMovingDone = false;

                    // The agent is disabled between moves, so the first move frame enables it and
                    // sets the destination.
                    if (!NavMeshAgent.enabled)
                    {
                        NavMeshAgent.enabled = true;
                        if (!NavMeshAgent.isOnNavMesh)
                        {
                            Vector3 bestPos = _moveTarget.Position;
                            Vector3 fromPos = NavMeshAgent.transform.position;
                            // Up to 10 tries at random spots within 2 units, each snapped to the
                            // NavMesh within 1 unit. If every try fails, the character is placed
                            // directly at the target.
                            for (int i = 0; i < 10; ++i)
                            {
                                Vector3 newPos = fromPos + UnityEngine.Random.insideUnitSphere * 2;
                                NavMeshHit tmpHit;
                                if (NavMesh.SamplePosition(newPos, out tmpHit, 1, -1))
                                {
                                    bestPos = tmpHit.position;
                                    break;
                                }
                            }

                            NavMeshAgent.transform.position = bestPos;
                            // Disabling and re-enabling the agent after the teleport makes it
                            // attach to the NavMesh at the new position.
                            NavMeshAgent.enabled = false;//Toggle
                            NavMeshAgent.enabled = true;


                        }
                        NavMeshAgent.SetDestination(_moveTarget.Position);


                    }
                    else if (IsMovingDone())
                    {
                        isMovingDone = true;
                    }
                    else
                    {
                        SetCurrCharactorMoveAnimConfigItem(_currMoveAnim);

                        float velocity = NavMeshAgent.velocity.magnitude;
                        // While below full speed, the character is faced along the agent's
                        // horizontal desired direction, so it does not keep its old heading as it
                        // turns a corner.
                        if (velocity < NavMeshAgent.speed)
                        {
                            Vector3 orgin = NavMeshAgent.desiredVelocity;
                            orgin.y = 0;
                            transform.LookAt(transform.position + orgin);
                        }

                        // Velocity is forced to full speed along the desired direction, and the
                        // clip is scaled to match the speed factor SetSpeed chose.
                        NavMeshAgent.velocity = (NavMeshAgent.desiredVelocity.normalized * NavMeshAgent.speed);
                        Animator.speed = _moveAnimatorSpeed;
                    }
                    
                    if (isMovingDone)
                    {
                        // On arrival the character snaps to the exact target and turns to its
                        // rotation. The move callback waits for OnMoveRotateFinished, so
                        // IsMovingStatus stays true during the turn.
                        gameObject.transform.position = _moveTarget.Position;

                        RotateTo(_moveTarget.Rotation, OnMoveRotateFinished);
                        _moveTarget = null;
                        NavMeshAgent.enabled = false;

                        PlayAnim(StandAction);
                    }
                }
                else
                {
                    // A move clip with no target is ended as interrupted and returned to Stand.
                    MoveFinish(true);
                    PlayAnim(StandAction);
                }
            }
        }
        else
        {
            // The skipped pass clears the flag, so checks resume on the next Step; this also runs
            // while a clip changes during pause.
            _justChangeAnim = false;
        }

        // The turn runs even on the frame the checks were skipped.
        if (_rotateTimeLength > 0)
        {
            _rotateTimeCount += Time.deltaTime;

            if (_rotateTimeCount > _rotateTimeLength)
            {
                transform.rotation = _rotateTarget;
                RotateFinish(false);
            }
            else
            {
                // Each frame slerps from the current rotation with t = elapsed / length, so the
                // turn eases out. When elapsed passes length, the rotation is set exactly and the
                // callback runs.
                transform.rotation = Quaternion.Slerp(transform.rotation, _rotateTarget, _rotateTimeCount / _rotateTimeLength);
            }
        }
    }

    /// <summary>
    /// 根据情况移动速度是变化的，修正移动的动作
    /// 1. 跑步的时候 某些情况要变化成走路
    /// 2. 自动寻路是可能发生的调整
    /// </summary>
    void RefixWalkAnim()
    {
        // A running character keeps its run clip; only walking is swapped for stair clips.
        if (!string.IsNullOrEmpty(CurrCharactorMoveAnimConfigItem.runAnim) && _currMoveAnim == CurrCharactorMoveAnimConfigItem.runAnim)
        {
            return;
        }

        // Going down or up, and off the facing direction by 30° or more, selects the stair clip
        // when one is configured; any other case uses the walk clip.
        float angle = Vector3.Angle(NavMeshAgent.velocity.normalized, transform.forward);

        string refixAnim = string.Empty;
        if (NavMeshAgent.velocity.y < 0 && angle >= 30 && !string.IsNullOrEmpty(CurrCharactorMoveAnimConfigItem.DecenStairsAnim))
        {//不知道移动方向的问题
            refixAnim = CurrCharactorMoveAnimConfigItem.DecenStairsAnim;
        }
        else if (NavMeshAgent.velocity.y > 0 && angle >= 30 && !string.IsNullOrEmpty(CurrCharactorMoveAnimConfigItem.ClimbStairsAnim))
        {//不知道移动方向的问题
            refixAnim = CurrCharactorMoveAnimConfigItem.ClimbStairsAnim;
        }
        else
        {
            refixAnim = CurrCharactorMoveAnimConfigItem.walkAnim;
        }

        // The 0.2 s cross-fade starts only when a different clip is needed, so a clip that is
        // already playing is not restarted each frame.
        if (!Animator.GetEffectiveAnimatorStateInfo(0).IsName(refixAnim))
        {
            HopEnvController.CrossFadeCharactorAnim(Animator, refixAnim, 0.2f);
        }
    }

    void LateUpdate()
    {
        FixShadowDir();
    }
    void FixShadowDir()
    {
        if (shadow != null)
        {
            shadow.up = FindNavMeshNormal();
        }
    }
    /// <summary>
    /// Estimates the ground normal from NavMesh samples 0.1 units either side along x and z. Any
    /// sample that misses falls back to the centre point projected to the mesh height.
    /// </summary>
    Vector3 FindNavMeshNormal()
    {
        NavMeshHit hitTest = new NavMeshHit();
        Vector3 position = transform.position;
        float checkDistance = 0.1f;
        bool isVad = NavMesh.SamplePosition(position, out hitTest, checkDistance, -1);//指定最大法向搜索距离


        // When there is no NavMesh within 0.1 units, the shadow simply points up.
        if (!isVad)
            return new Vector3(0.0f, 1.0f, 0.0f);

        position = new Vector3(position.x, hitTest.position.y, position.z);

        Vector3 pos1 = new Vector3(transform.position.x - checkDistance, transform.position.y, transform.position.z);
        Vector3 pos2 = new Vector3(transform.position.x + checkDistance, transform.position.y, transform.position.z);
        Vector3 pos3 = new Vector3(transform.position.x, transform.position.y, transform.position.z + checkDistance);
        Vector3 pos4 = new Vector3(transform.position.x, transform.position.y, transform.position.z - checkDistance);


        if (NavMesh.SamplePosition(pos1, out hitTest, checkDistance, -1))
            pos1 = hitTest.position;
        else
            pos1 = position;

        if (NavMesh.SamplePosition(pos2, out hitTest, checkDistance, -1))
            pos2 = hitTest.position;
        else
            pos2 = position;

        if (NavMesh.SamplePosition(pos3, out hitTest, checkDistance, -1))
            pos3 = hitTest.position;
        else
            pos3 = position;

        if (NavMesh.SamplePosition(pos4, out hitTest, checkDistance, -1))
            pos4 = hitTest.position;
        else
            pos4 = position;

        // On flat ground, pos1 - pos2 ≈ (-0.2, 0, 0) and pos3 - pos4 ≈ (0, 0, 0.2), whose cross
        // product points along +y, so the normal faces up.
        Vector3 newNormal = Vector3.Cross(pos1 - pos2, pos3 - pos4).normalized;

        float angle = Vector3.Angle(newNormal, Vector3.up);

        // Slopes under 30° are flattened to straight up, so the shadow does not tilt on small
        // bumps.
        if (angle < 30)
        {
            return Vector3.up;
        }
        return newNormal;
    }

    /// <summary>
    /// When any task finishes, an action at a map point that is no longer active is stopped; the
    /// character stays assigned to that point.
    /// </summary>
    void OnTaskFinished(string task)
    {
        if (_currMapPoint == null)
        {
            return;
        }

        if (_currMapPoint.IsActive())
        {
            return;
        }

        _currMapPoint.StopAction();
    }
}
