/*
 * Drives one ambient butterfly: when no action runs, Step chooses between a flight to another
 * MapButterflyPoint and an idle loop that ends on its Spine Complete event. A flight parks the
 * root at the origin and moves the Spine child along a CurveTemplate in camera space at depth
 * FlyZ. Each frame, Step turns the child toward its motion and switches between quick and normal
 * flight animations. Each animation comes in a V or H variant, chosen by the dominant axis of
 * motion. Init must be called before Step.
 */
using UnityEngine;
using Spine.Unity;
using QuabeRex.Actions;
using UnityEngine.Rendering;

public class MapButterfly : MapSortingOrderItem
{
    public static  string[] Skins = new string[] { "hudie_1", "hudie_2", "hudie_3", "hudie_4" };

    public static  string IdelAnimV = "moren_0";
    public static  string IdelAnimH = "moren_90";
    public static  string QuicklyFlyAnimV = "qiluo_0";
    public static  string QuicklyFlyAnimH = "qiluo_90";
    public static  string FlyAnimV = "fei_0";
    public static  string FlyAnimH = "fei_90";

    public static float FlyZ = -70;
    public static float SpineScale = 0.9f;
    public static Vector3 SpinePosition = new Vector3(0, 0.1f, 0);

    public static string[] FlyPathes = new string[] { "Butterfly_Glide_2d" };
    public static float[] FlyTimeRates = new float[] { 0.5f };
    public static float[] FlyPathMinRates = new float[] { 0.3f };
    public static float[] FlyPathMaxRates = new float[] { 1.2f };

    /// <summary>
    /// Shared by all butterflies: the first read picks a random skin, and later reads step through
    /// Skins and wrap, so a start of 3 yields 3, 0, 1.
    /// </summary>
    private static int _generateSkinIndex = -1;

    private SortingGroup _sortingGroup;
    private SkeletonAnimation _skeletonAnimation;

    private CurveTemplate _currCurveTemplate;
    private MapButterflyPoint _currPoint;
    private Vector3 _groudPosition;

    private Vector3 _flyPosition;

    private bool _isInAir;
    private float _takeoffTimeCount;
    private float _fallTimeCount;
    /// <summary>
    /// Whether the V variants play; it starts random and then follows the flight's dominant axis.
    /// </summary>
    private bool _isV;

    private MapAnimalArea _mapAnimalArea;

    private bool _isAction;

    /// <summary>
    /// Each read advances the shared counter, so consecutive reads return different skins.
    /// </summary>
    public int GenerateSkinIndex
    {
        get
        {
            if (_generateSkinIndex == -1)
            {
                _generateSkinIndex = Random.Range(0, Skins.Length);
            }
            else
            {
                _generateSkinIndex = (_generateSkinIndex + 1) % Skins.Length;
            }

            return _generateSkinIndex;
        }
    }

    public override Vector3 CheckPositon()
    {
        // Reports the ground position, because transform.position sits at the origin during
        // flight.
        return _groudPosition;
    }

    public override void SetOrder(int order)
    {
        _sortingGroup.sortingOrder = order;
    }

    public void Init(MapAnimalArea mapAnimalArea)
    {
        _mapAnimalArea = mapAnimalArea;

        _sortingGroup = gameObject.AddComponent<SortingGroup>();
        _skeletonAnimation = gameObject.GetComponentInChildren<SkeletonAnimation>();

        _skeletonAnimation.Skeleton.SetSkin(Skins[GenerateSkinIndex]);
        _skeletonAnimation.AnimationState.Complete += OnComplete;

        EventTriggerListener etl = EventTriggerListener.Get(gameObject);
        etl.onDown += OnPointerDown;

        _isV = Random.Range(0, 100) % 2 == 0;
        _currPoint = _mapAnimalArea.GetRandomMapButterflyPoint(_currPoint);
        _groudPosition = _currPoint.GetRandomPosition();
        transform.position = _groudPosition;
    }

    public void Step()
    {
        if (_isAction)
        {
            if (_isInAir && _currCurveTemplate != null)
            {
                Vector3 distanceVector = _skeletonAnimation.transform.localPosition - _flyPosition;
                // Same heading rotation as MapBird, but applied for the whole flight rather than
                // only between take-off and landing.
                float angle = Mathf.Abs(Vector2.Angle(Vector2.up, new Vector2(distanceVector.x, distanceVector.y)));
                if (distanceVector.x > 0)
                {
                    angle = 360.0f - angle;
                }
                _skeletonAnimation.transform.localRotation = Quaternion.Euler(0, 0, angle);
                _flyPosition = _skeletonAnimation.transform.localPosition;


                // Mostly vertical motion selects V; a step of (0.1, 0.3) is V.
                bool setV = Mathf.Abs(distanceVector.y) > Mathf.Abs(distanceVector.x);
                // Quick-flight animations play during the take-off and fall spans and normal
                // flight in between; a V/H change also replays the animation.
                if (_currCurveTemplate.TimeCount(false) < _takeoffTimeCount ||
                    (_currCurveTemplate.TimeCount(false) > _fallTimeCount))
                {
                    if (setV != _isV || !IsQuicklyFly(_skeletonAnimation.AnimationName))
                    {
                        PlayQuicklyFlyAnim();
                    }
                }
                else
                {
                    if (setV != _isV || !IsFly(_skeletonAnimation.AnimationName))
                    {
                        PlayFlyAnim();
                    }       
                }

                _isV = setV;
            }
        }
        else
        {
            RandomAction();
        }
    }

    public bool IsIdel(string anim)
    {
        return IdelAnimV.CompareTo(anim) == 0 || IdelAnimH.CompareTo(anim) == 0;
    }

    public void PlayIdelAnim()
    {
        if (_isV)
        {
            PlayAnim(IdelAnimV);
        }
        else
        {
            PlayAnim(IdelAnimH);
        }
    }

    public bool IsQuicklyFly(string anim)
    {
        return QuicklyFlyAnimV.CompareTo(anim) == 0 || QuicklyFlyAnimH.CompareTo(anim) == 0;
    }

    public void PlayQuicklyFlyAnim()
    {
        if (_isV)
        {
            PlayAnim(QuicklyFlyAnimV);
        }
        else
        {
            PlayAnim(QuicklyFlyAnimH);
        }
    }

    public bool IsFly(string anim)
    {
        return FlyAnimV.CompareTo(anim) == 0 || FlyAnimH.CompareTo(anim) == 0;
    }

    public void PlayFlyAnim()
    {
        if (_isV)
        {
            PlayAnim(FlyAnimV);
        }
        else
        {
            PlayAnim(FlyAnimH);
        }
    }

    private void OnPointerDown(GameObject obj)
    {
        if (_isAction && !_isInAir)
        {
            Fly();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_isAction && !_isInAir)
        {
            if (other.tag.CompareTo("Player") == 0)
            {
                Fly();
            }
        }
    }

    private void OnComplete(Spine.TrackEntry trackEntry)
    {
        // Idle animations loop, so each loop end stops the action and lets Step roll again.
        if (IsIdel(trackEntry.Animation.Name))
        {
            StopAction();
        }
    }

    private void StartAction()
    {
        _isAction = true;
    }

    /// <summary>
    /// Halts and forgets the current curve so it stops driving the Spine child.
    /// </summary>
    private void StopAction()
    {
        _isAction = false;
        if (_currCurveTemplate != null)
        {
            _currCurveTemplate.isExecute = false;
        }

        _currCurveTemplate = null;
    }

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
        _skeletonAnimation.AnimationState.SetAnimation(0, anim, true);
    }

    private void Fly()
    {
        StartAction();
        _currPoint = _mapAnimalArea.GetRandomMapButterflyPoint(_currPoint);
        _groudPosition = _currPoint.GetRandomPosition();

        Vector3 from = MapManager.Current.mapCamera.WorldToCameraPoint(transform.position);
        Vector3 to = MapManager.Current.mapCamera.WorldToCameraPoint(_groudPosition);

        Vector3 pos = to - from;

        _flyPosition = from + SpinePosition * SpineScale;
        // Raised for the flight; FlyFinish calls UpdateOrder to restore ground ordering.
        _sortingGroup.sortingOrder = 10000;
        _flyPosition.z = FlyZ;

        transform.position = Vector3.zero;
        _skeletonAnimation.transform.localPosition = _flyPosition;

        CurveTemplate curve;
        float distanceY = pos.magnitude;

        int index = UnityEngine.Random.Range(0, FlyPathes.Length);
        curve = CreateCurveTemplate(FlyPathes[index], pos, _skeletonAnimation.transform);
        // Take-off and fall spans of 0.2 to 0.5 are added to half the distance. For distance 6
        // with spans 0.3 and 0.4, duration is 3 + 0.7 = 3.7, and quick flight resumes at 3.3.
        _takeoffTimeCount = UnityEngine.Random.Range(0.2f, 0.5f);
        _fallTimeCount = UnityEngine.Random.Range(0.2f, 0.5f);
        curve.info.duration = distanceY * FlyTimeRates[index];
        curve.info.duration += _takeoffTimeCount + _fallTimeCount;
        _fallTimeCount = curve.info.duration - _fallTimeCount;

        PlayQuicklyFlyAnim();

        curve.info.path = 0;
        curve.info.pathRate = UnityEngine.Random.Range(FlyPathMinRates[index], FlyPathMaxRates[index]);
        if (UnityEngine.Random.Range(0, 100) % 2 == 0)
        {
            curve.info.pathRate *= -1;
        }

        curve.endCallBack = FlyFinish;
        _isInAir = true;
        curve.isExecute = true;
    }

    void FlyFinish()
    {
        transform.position = _groudPosition;
        _skeletonAnimation.transform.localPosition = SpinePosition * SpineScale;
        _isInAir = false;
        UpdateOrder();
        StopAction();
    }

    void Idel()
    {
        StartAction();
        PlayIdelAnim();
    }

    void RandomAction()
    {
        // Range(0, 50) yields 0 to 49, so a flight is chosen for half the values.
        int value = Random.Range(0, 50);
        if (value < 25 && !_isInAir)
        {
            Fly();
        }
        else
        {
            UpdateOrder();
            Idel();
        }
    }
}
