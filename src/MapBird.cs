/*
 * Drives one ambient bird on the map: when no action runs, Step starts a flight to another
 * MapBirdPoint, a hop within the current point, or a perched loop. Flights and hops run on a
 * CurveTemplate created as a child, started with isExecute and ended by its endCallBack. Perched
 * loops end through the Spine Complete event. In every case SetAction(false) clears _isAction so
 * the next Step picks again. During flight the root sits at the origin and the Spine child moves
 * in map-camera space. Init must run before Step, because it creates the SortingGroup and hooks
 * the events.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.Rendering;
using QuabeRex.Utils;
using QuabeRex.Actions;

public class MapBird : MapSortingOrderItem
{
    /// <summary>
    /// Animation names compared with the skeleton's current animation by IsTakeOff, IsFalling and
    /// IsGliding; being static, every bird shares them.
    /// </summary>
    public static string FallAnim = "luo";
    public static string TakeOffAnim = "qifei";
    public static string GlideAnim = "fei";

    /// <summary>
    /// Camera-space distance below which Fly may, on a coin flip, use path 0 as a single phase;
    /// FlyZOffset is added to the camera's cameraZ to set the flying Spine child's depth.
    /// </summary>
    public static float IgnoreGlideLength = 5.0f;
    public static float FlyZOffset = 20.0f;

    /// <summary>
    /// Idel plays one of these at random, and any of them completing on the ground ends the idle
    /// action through OnComplete.
    /// </summary>
    public string[] perchedAnims = new string[] { "di_1", "di_2", "di_3" };
    /// <summary>
    /// The four glide arrays are indexed in parallel by the chosen path, so they must keep the same
    /// length: glideTimeRates turns distance into duration (path 1 over distance 4 gives 4 * 2.0 =
    /// 8 before take-off and fall spans) and the min/max arrays bound the random pathRate.
    /// </summary>
    public string[] glidePathes = new string[] { "Bird_Glide_2d", "Bird_Glide_2d_8", "Bird_Glide_2d_o", "Bird_Glide_2d_c" };
    public float[] glideTimeRates = new float[] { 0.25f, 2.0f, 1.5f, 0.5f };
    public float[] glidePathMinRates = new float[] { 0.3f, 0.9f, 0.8f, 0.3f };
    public float[] glidePathMaxRates = new float[] { 1.2f, 1.1f, 1.2f, 1.2f };
    /// <summary>
    /// movePathes and moveScale share Move's index; moveAnims is picked separately and also lets
    /// Step recognise a hop in progress.
    /// </summary>
    public string[] moveAnims = new string[] { "di_yidong" };
    public string[] movePathes = new string[] { "Bird_Jump" };
    public float[] moveScale = new float[] { 1.0f };

    /// <summary>
    /// Multiplies every facing flip and spinePosition, the Spine child's resting local offset
    /// restored by FlyFinish.
    /// </summary>
    public float spineScale = 0.9f;
    public Vector3 spinePosition = new Vector3(0, 0.1f, 0);

    /// <summary>
    /// Bands for RandomAction's roll: below _flyRate flies, below _flyRate + _moveRate hops,
    /// otherwise perches; with 0.25 each, a roll of 0.4 hops and 0.7 perches.
    /// </summary>
    public float _flyRate = 0.25f;
    public float _moveRate = 0.25f;

    private SortingGroup _sortingGroup;
    private SkeletonAnimation _skeletonAnimation;

    private CurveTemplate _currCurveTemplate;
    private MapBirdPoint _currPoint;
    /// <summary>
    /// World position the bird stands at or is heading to; while hopping, Step also reuses it to
    /// hold the previous frame's root position.
    /// </summary>
    private Vector3 _groudPosition;

    /// <summary>
    /// Spine child's local position on the previous flying frame, used to derive the heading.
    /// </summary>
    private Vector3 _flyPosition;

    private bool _isInAir;
    /// <summary>
    /// Curve times: before _takeoffTimeCount the take-off animation plays, after _fallTimeCount the
    /// fall animation, and in between the glide.
    /// </summary>
    private float _takeoffTimeCount;
    private float _fallTimeCount;

    private BirdType _birdType;
    private MapAnimalArea _mapAnimalArea;
    private MapAnimalGenerateSource _generateSouce;
    /// <summary>
    /// True while a flight, hop or perched loop runs; Step starts a new action only when it is
    /// false.
    /// </summary>
    private bool _isAction;
    /// <summary>
    /// When set, the next idle Step flies here instead of rolling a random action, and Fly clears
    /// it once used.
    /// </summary>
    private MapBirdPoint _nextMapBirdPoint;

    public override Vector3 CheckPositon()
    {
        // While flying, the root is parked at the origin, so this reports zero then.
        return transform.position;
    }

    public override void SetOrder(int order)
    {
        _sortingGroup.sortingOrder = order;
    }

    public MapBirdPoint NextMapBirdPoint
    {
        set
        {
            _nextMapBirdPoint = value;
        }
    }

    public MapAnimalGenerateSource MapAnimalGenerateSource
    {
        get
        {
            return _generateSouce;
        }
    }

    /// <summary>
    /// If Init runs again, the previously held point is released before a new one is picked; when
    /// the area returns null, the bird keeps its current position.
    /// </summary>
    public void Init(MapAnimalArea mapAnimalArea, BirdType birdType, MapAnimalGenerateSource generateSouce)
    {
        _mapAnimalArea = mapAnimalArea;
        _birdType = birdType;
        _generateSouce = generateSouce;

        name = birdType.ToString();

        _sortingGroup = gameObject.AddComponent<SortingGroup>();
        _skeletonAnimation = gameObject.GetComponentInChildren<SkeletonAnimation>();

        // Only perched actions end here; flights and hops end through curve callbacks.
        _skeletonAnimation.AnimationState.Complete += OnComplete;

        EventTriggerListener etl = EventTriggerListener.Get(gameObject);
        etl.onDown += OnPointerDown;

        if (_currPoint != null)
        {
            _currPoint.SetUsedStatus(false);
        }

        _currPoint = _mapAnimalArea.GetRandomMapBirdPoint(_currPoint, _birdType);

        if (_currPoint != null)
        {
            _currPoint.SetUsedStatus(true);

            _groudPosition = _currPoint.GetRandomPosition();
            transform.position = _groudPosition;
        }
    }

    public void Step(bool puase)
    {
        // While paused, no action is chosen or advanced here, and active birds only refresh their
        // sorting order.
        if (puase)
        {
            if (gameObject.activeSelf)
            {
                UpdateOrder();
            }
            return;
        }

        if (_isAction)
        {
            if (_isInAir && _currCurveTemplate != null)
            {
                // Motion since last frame, current minus previous local position of the Spine
                // child; it drives both facing and rotation.
                Vector3 distanceVector = _skeletonAnimation.transform.localPosition - _flyPosition;

                // For short path 0 flights both thresholds are equal: upward ones use duration +
                // 1, so this take-off branch covers the whole curve; downward ones use -1, so the
                // fall branch does.
                if (_currCurveTemplate.TimeCount(false) < _takeoffTimeCount)
                {
                    if (!IsTakeOff(_skeletonAnimation.AnimationName))
                    {
                        PlayAnim(TakeOffAnim);
                        _skeletonAnimation.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    }

                    // Motion to the right mirrors the skeleton with a negative x scale.
                    if (distanceVector.x > 0)
                    {
                        _skeletonAnimation.transform.localScale = new Vector3(-1, 1, 1) * spineScale;
                    }
                    else
                    {
                        _skeletonAnimation.transform.localScale = new Vector3(1, 1, 1) * spineScale;
                    }
                }
                else if (_currCurveTemplate.TimeCount(false) > _fallTimeCount)
                {
                    if (!IsFalling(_skeletonAnimation.AnimationName))
                    {
                        PlayAnim(FallAnim);
                        _skeletonAnimation.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    }

                    if (distanceVector.x > 0)
                    {
                        _skeletonAnimation.transform.localScale = new Vector3(-1, 1, 1) * spineScale;
                    }
                    else
                    {
                        _skeletonAnimation.transform.localScale = new Vector3(1, 1, 1) * spineScale;
                    }
                }
                else//Gliding
                {
                    if (!IsGliding(_skeletonAnimation.AnimationName))
                    {
                        PlayAnim(GlideAnim);
                    }

                    // Vector2.Angle returns 0 to 180 from straight up on either side, so rightward
                    // motion becomes 360 - angle; level motion to the right gives 90, turned into
                    // 270, which points the skeleton's up axis to the right.
                    float angle = Vector2.Angle(Vector2.up, new Vector2(distanceVector.x, distanceVector.y));
                    if (distanceVector.x > 0)
                    {
                        angle = 360.0f - angle;
                    }

                    _skeletonAnimation.transform.localRotation = Quaternion.Euler(0, 0, angle);
                }

                // Saved after use so the next frame's distanceVector covers one frame of motion.
                _flyPosition = _skeletonAnimation.transform.localPosition;

                // Fixed high order keeps the flier above ground items; once landed, the ground
                // branch returns to UpdateOrder.
                _sortingGroup.sortingOrder = 10000;
            }
            else
            {
                UpdateOrder();

                if (IsMoving(_skeletonAnimation.AnimationName))
                {
                    // Hop direction comes from the camera-space change between the last frame's
                    // root position, held in _groudPosition, and the current one; this overwrites
                    // _groudPosition with the live position on each hopping frame.
                    Vector3 init = MapManager.Current.mapCamera.WorldToCameraPoint(_groudPosition);
                    _groudPosition = transform.position;
                    Vector3 target = MapManager.Current.mapCamera.WorldToCameraPoint(_groudPosition);

                    if ((target - init).x > 0)
                    {
                        _skeletonAnimation.transform.localScale = new Vector3(-1, 1, 1) * spineScale;
                    }
                    else
                    {
                        _skeletonAnimation.transform.localScale = new Vector3(1, 1, 1) * spineScale;
                    }
                }
            }
        }
        else
        {
            // An assigned next point takes priority over a random action.
            if (_nextMapBirdPoint != null)
            {
                Fly();
            }
            else
            {
                RandomAction();
            }
        }
    }

    public bool IsPerched(string anim)
    {
        foreach (string perchedAnim in perchedAnims)
        {
            if (perchedAnim.CompareTo(anim) == 0)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsMoving(string anim)
    {
        foreach (string moveAnim in moveAnims)
        {
            if (moveAnim.CompareTo(anim) == 0)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsTakeOff(string anim)
    {
        return TakeOffAnim.CompareTo(anim) == 0;
    }

    public bool IsFalling(string anim)
    {
        return FallAnim.CompareTo(anim) == 0;
    }

    public bool IsGliding(string anim)
    {
        return GlideAnim.CompareTo(anim) == 0;
    }

    private void OnPointerDown(GameObject obj)
    {
        // Only a bird busy on the ground reacts; taps while airborne, or between actions, are
        // ignored.
        if (_isAction && !_isInAir)
        {
            Fly();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_isAction && !_isInAir)
        {
            // Player- or Duck-tagged colliders entering the trigger flush the bird just like a
            // tap.
            if (other.tag.CompareTo("Player") == 0 || other.tag.CompareTo("Duck") == 0)
            {
                Fly();
            }
        }
    }

    private void OnComplete(Spine.TrackEntry trackEntry)
    {
        // Perched loops repeat, so each loop end clears the action and lets Step roll again; a hop
        // animation completing does not end the hop, which waits for MoveFinish.
        if (!_isInAir)
        {
            if (IsPerched(trackEntry.Animation.Name))
            {
                SetAction(false);
            }
        }
    }

    /// <summary>
    /// Starting or ending an action stops and drops the current curve, so a new action halts
    /// whatever curve the previous one left running.
    /// </summary>
    private void SetAction(bool value)
    {
        _isAction = value;

        if (_currCurveTemplate != null)
        {
            _currCurveTemplate.isExecute = false;
        }

        _currCurveTemplate = null;
    }

    /// <summary>
    /// Fills the named curve asset with the displacement to cover and the transform it moves,
    /// records it as current, and parents it under the bird.
    /// </summary>
    private CurveTemplate CreateCurveTemplate(string name, Vector3 disPos, Transform target)
    {
        CurveTemplate curveTemplate = AssetUtility.CreateCurveTemplate(name);
        curveTemplate.info.distanceX = disPos.x;
        curveTemplate.info.distanceY = disPos.y;
        curveTemplate.info.distanceZ = disPos.z;
        curveTemplate.target = target;

        _currCurveTemplate = curveTemplate;
        curveTemplate.transform.SetParent(transform);
        return curveTemplate;
    }

    private void PlayAnim(string anim)
    {
        // Track 0, looping; Step checks the current name before calling this so the animation does
        // not restart every frame.
        _skeletonAnimation.AnimationState.SetAnimation(0, anim, true);
    }

    /// <summary>
    /// Picks a destination, moves the root to the origin and the Spine child to its camera-space
    /// start, then builds a glide curve whose duration scales with distance.
    /// </summary>
    void Fly()
    {
        SetAction(true);

        // A preassigned point is taken as is, without releasing the old point or marking the new
        // one used; otherwise the old point is freed and a random one is reserved.
        if (_nextMapBirdPoint != null)
        {
            _currPoint = _nextMapBirdPoint;
            _nextMapBirdPoint = null;
        }
        else
        {
            if (_currPoint != null)
            {
                _currPoint.SetUsedStatus(false);
            }

            _currPoint = _mapAnimalArea.GetRandomMapBirdPoint(_currPoint, _birdType);

            if (_currPoint != null)
            {
                _currPoint.SetUsedStatus(true);
            }
        }

        // With no point, _groudPosition keeps its previous value as the destination.
        if (_currPoint != null)
        {
            _groudPosition = _currPoint.GetRandomPosition();
        }

        // The flight is computed in map-camera space, so the curve displacement pos is a
        // camera-space vector.
        Vector3 from = MapManager.Current.mapCamera.WorldToCameraPoint(transform.position);
        Vector3 to = MapManager.Current.mapCamera.WorldToCameraPoint(_groudPosition);

        Vector3 pos = to - from;

        _flyPosition = from + spinePosition * spineScale;
        // Depth is tied to the camera rather than to either end of the flight.
        _flyPosition.z = MapManager.Current.mapCamera.viewSize.cameraZ + MapBird.FlyZOffset;

        // With the root at the origin, the Spine child's local position is measured from the
        // origin.
        transform.position = Vector3.zero;
        _skeletonAnimation.transform.localPosition = _flyPosition;

        CurveTemplate curve;
        float distanceY = pos.magnitude;
        int mapBirdPath;

        // Range(0, 100) % 2 is even for 50 of its 100 values, so short flights take path 0 half
        // the time; a distance of 4 lasts 4 * 0.25 = 1.
        if (distanceY < IgnoreGlideLength && UnityEngine.Random.Range(0, 100) % 2 == 0)
        {
            mapBirdPath = 0;
            if (pos.y < 0)
            {
                curve = CreateCurveTemplate(glidePathes[mapBirdPath], pos, _skeletonAnimation.transform);
                curve.info.duration = distanceY * glideTimeRates[mapBirdPath];
                _takeoffTimeCount = -1;
                _fallTimeCount = -1;

                PlayAnim(FallAnim);
            }
            else
            {
                curve = CreateCurveTemplate(glidePathes[mapBirdPath], pos, _skeletonAnimation.transform);
                curve.info.duration = distanceY * glideTimeRates[mapBirdPath];
                _takeoffTimeCount = curve.info.duration + 1;
                _fallTimeCount = curve.info.duration + 1;

                PlayAnim(TakeOffAnim);
            }
        }
        else
        {
            // Longer flights pick any path and add random take-off and fall spans to the
            // distance-based duration, and _fallTimeCount becomes the fall's start. For example,
            // distance 10 on path 0 with spans 0.6 and 0.8 gives 2.5 + 1.4 = 3.9, with the fall
            // starting at 3.1.
            mapBirdPath = UnityEngine.Random.Range(0, glidePathes.Length);
            curve = CreateCurveTemplate(glidePathes[mapBirdPath], pos, _skeletonAnimation.transform);
            _takeoffTimeCount = UnityEngine.Random.Range(0.5f, 1f);
            _fallTimeCount = UnityEngine.Random.Range(0.5f, 1f);
            curve.info.duration = distanceY * glideTimeRates[mapBirdPath];
            curve.info.duration += _takeoffTimeCount + _fallTimeCount;
            _fallTimeCount = curve.info.duration - _fallTimeCount;

            PlayAnim(TakeOffAnim);
        }

        curve.info.path = 0;
        // pathRate is drawn within the chosen path's bounds and negated on a coin flip.
        curve.info.pathRate = UnityEngine.Random.Range(glidePathMinRates[mapBirdPath], glidePathMaxRates[mapBirdPath]);
        if (UnityEngine.Random.Range(0, 100) % 2 == 0)
        {
            curve.info.pathRate *= -1;
        }

        curve.endCallBack = FlyFinish;
        // Set before the curve starts so the following Step enters the flight branch.
        _isInAir = true;
        curve.isExecute = true;
    }

    /// <summary>
    /// Puts the root at the destination, restores the Spine child's rest offset and rotation, and
    /// ends the action; a bird landing on the area's southPoint is passed to RemoveMapBird.
    /// </summary>
    void FlyFinish()
    {
        transform.position = _groudPosition;
        _skeletonAnimation.transform.localPosition = spinePosition * spineScale;
        _skeletonAnimation.transform.localRotation = Quaternion.Euler(0, 0, 0);
        _isInAir = false;

        SetAction(false);

        if (_mapAnimalArea.southPoint == _currPoint)
        {
            _mapAnimalArea.RemoveMapBird(this);
        }
    }

    /// <summary>
    /// The hop curve moves the root itself rather than the Spine child; its duration is 1 to 1.2
    /// times the distance, so a 2-unit hop lasts 2 to 2.4.
    /// </summary>
    void Move()
    {
        SetAction(true);
        PlayAnim(StringUtil.GetRandomValue(moveAnims));

        Vector3 pos = Vector3.zero;

        if (_currPoint != null)
        {
            pos = _currPoint.GetRandomPosition() - transform.position;
        }
        
        int index = UnityEngine.Random.Range(0, movePathes.Length);
        CurveTemplate curve = CreateCurveTemplate(movePathes[index], pos, transform);
        curve.info.scale = moveScale[index];
        curve.info.duration = pos.magnitude * UnityEngine.Random.Range(1f, 1.2f);
        
        curve.endCallBack = MoveFinish;
        curve.isExecute = true;
    }

    void MoveFinish()
    {
        SetAction(false);
    }

    void Idel()
    {
        SetAction(true);
        PlayAnim(StringUtil.GetRandomValue(perchedAnims));
        // Facing flips only when the roll is exactly 2, one chance in 100.
        _skeletonAnimation.transform.localScale = (UnityEngine.Random.Range(0, 100) % 100 == 2 ? new Vector3(-1, 1, 1) : new Vector3(1, 1, 1)) * spineScale;
    }

    void RandomAction()
    {
        // Birds from BonusLevel never fly from here, and a hop roll on a point that is not
        // Jumpable falls through to perching.
        float value = MTRandom.GetRandomFloat(0f, 1f);

        if (value < _flyRate && !_isInAir && _generateSouce != MapAnimalGenerateSource.BonusLevel)
        {
            Fly();
        }
        else if (value < _flyRate + _moveRate && _currPoint != null && _currPoint.Jumpable())
        {
            Move();
        }
        else
        {
            Idel();
        }
    }
}
