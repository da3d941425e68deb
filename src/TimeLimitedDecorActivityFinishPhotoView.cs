/*
 * Plays a timed reveal of an activity photo. Show loads the sprite by name and resets the
 * material's "_Distance" to 0. It then spawns a particle effect and enables the component. Update
 * drives "_Distance" and the particle upward along the curve over animTime, then hides everything
 * once duration has passed since Show. Only the most recently awakened instance is exposed through
 * Current.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeLimitedDecorActivityFinishPhotoView : MonoBehaviour
{
    /// <summary>
    /// The {0} placeholder is filled with the photoName passed to Show.
    /// </summary>
    public const string photpParentPath = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/moodtexture/{0}.png";
    [SerializeField]
    private Image _content;
    [SerializeField]
    private AnimationCurve _effectCurve = AnimationCurve.Linear(0, 0, 1, 1);
    [SerializeField]
    private Transform _effectBottomPos;
    [SerializeField]
    private Transform _effectTopPos;
    public Material MyMaterial;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Current is null whenever no view exists.
    /// </summary>
    static TimeLimitedDecorActivityFinishPhotoView _instnace = null;
    public static TimeLimitedDecorActivityFinishPhotoView Current
    {
        get { return _instnace; }
    }

    private bool _isBegin;
    private float _elapseTime;
    private bool _playAnim;
    private float _animTime;
    private float _duration;
    private string houseMoodTextureAssetTag = string.Empty;
    private GameObject _particle;

    void Awake()
    {
        _instnace = this;
        // Update stays off until Show turns the component on.
        enabled = false;
    }

    void OnDestroy()
    {
        _instnace = null;
    }

    public void Show(string photoName,float animTime,float duration)
    {
        if (_content == null)
        {
            MTDebug.LogError("TimeLimitedDecorActivityFinishPhotoView's content is null!");
            return;
        }
        _animTime = animTime;
        _duration = duration;
        _content.gameObject.SetActive(true);

        // dynamic load background image
        houseMoodTextureAssetTag = "TimeLimitedDecorActivityHouseItemUI_" + photoName;
        Sprite spr = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(
            string.Format(photpParentPath, photoName), houseMoodTextureAssetTag);
        _content.sprite = spr;
        MyMaterial.SetFloat("_Distance",0);
        _isBegin = true;
        _playAnim = true;
        _elapseTime = 0;
        enabled = true;
        // Any particle left from a previous Show is destroyed before a new one is spawned, so only
        // one effect exists per view.
        if (_particle != null)
        {
            GameObject.Destroy(_particle);
        }
        _particle = AssetUtility.InstantiatePrefab("Effects/Particle/activity_end_photos/activity_end_photos", true, true, true);
        _particle.transform.position = _effectBottomPos.position;
        _particle.transform.rotation = Quaternion.Euler(new Vector3(36.667f, 45.0f, 0.0f));
        EffectController.TrailRendererBugFix(_particle);
    }

    private void Update()
    {
        if (!_isBegin)
        {
            enabled = false;
            return;
        }

        _elapseTime += Time.deltaTime;
        // Progress is the elapsed time over animTime. For example, with animTime 2 and 1 second
        // elapsed, percent is 0.5; the default linear curve keeps it at 0.5, which places the
        // particle halfway between the bottom and top anchors.
        float percent = _elapseTime/ _animTime;
        if(_playAnim)
        {
            percent = Mathf.Clamp01(percent);
            percent = _effectCurve.Evaluate(percent);
            MyMaterial.SetFloat("_Distance",percent);
            _particle.transform.position = Vector3.Lerp(_effectBottomPos.position, _effectTopPos.position, percent);
            // The animation stops only when the curve value is exactly 1. The clamped input
            // reaches 1 once elapsed time passes animTime, and only then is the particle returned
            // to the pool.
            if (percent == 1.0f)
            {
                _playAnim = false;
                if (_particle != null)
                {
                    ObjectPool.PoolDestroy(_particle, 0.0f);
                    _particle = null;
                }
            }
        }
        // This check runs independently of _playAnim. If duration is shorter than animTime, the
        // view hides before the curve completes.
        if (_elapseTime >= _duration)
        {
            _isBegin = false;
            enabled = false;
            Hide();
        }
    }
    
    public void Hide()
    {
        _isBegin = false;

        if (_content != null)
        {
            _content.gameObject.SetActive(false);
        }

        _content.sprite = null;

        // unload asset
        if (!string.IsNullOrEmpty(houseMoodTextureAssetTag))
        {
            QuabeRex.Singleton<AssetBundleManager>.Instance.UnloadAssetsByTag(houseMoodTextureAssetTag);
        }
    }
}
