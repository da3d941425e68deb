/*
 * Pins four background corner objects to the edges of an orthographic camera's view, then nudges
 * each one by an offset blended according to the screen's aspect ratio. Adapt runs once in Awake
 * against the main camera. It runs again whenever the "CAMERA_ADAPTOR_SIZE_CHANGED" event delivers
 * a camera, and OnDestroy removes that handler. The corners hold their own per-device offsets;
 * this class only supplies the 0..1 blend factor and picks which set of offsets to blend toward.
 */
using QuabeRex;
using UnityEngine;

public class LevelBgAdapter : MonoBehaviour {
    private const float DESIGN_SCREEN_RATIO = 16f / 9f;
    /// <summary>
    /// Upper end of the wide-screen blend: at this width-to-height ratio or wider, the corners'
    /// longest-device offsets apply in full.
    /// </summary>
    private const float LONGEST_SCREEN_RATIO = 2.1653333f;
    private const float SHORTEST_SCREEN_RATION = 4f / 3f;

    public LevelBgCorner leftDown;
    public LevelBgCorner rightDown;
    public LevelBgCorner leftTop;
    public LevelBgCorner rightTop;
    public Transform lampeTrans;

	void Awake () {
        if (Camera.main != null)
        {
            Adapt(Camera.main);
        }

        EventManager.RegisterEvent<Camera>("CAMERA_ADAPTOR_SIZE_CHANGED", Adapt);

        // The lamp shift is applied once here, not in Adapt, so later camera-size events do not
        // move it again.
        if (IphoneXAdapterManager.isIphoneX && null != lampeTrans)
        {
            lampeTrans.localPosition += new Vector3(0.9f, 0, 0);
        }
	}

    void OnDestroy()
    {
        EventManager.UnregisterEvent<Camera>("CAMERA_ADAPTOR_SIZE_CHANGED", Adapt);
    }

    public void  Adapt(Camera camera){
        if (camera == null)
            return;

        float v = camera.orthographicSize;
        // Half-width of the view, derived from half-height and aspect; e.g. orthographicSize 5 on
        // 1920x1080 gives h = 5*1920/1080 ≈ 8.89.
        float h = camera.orthographicSize * Screen.width / Screen.height;

        // Corners are first set to absolute edge positions, so the offsets added next start from a
        // clean base and do not pile up across repeated Adapt calls.
        leftDown.transform.localPosition = new Vector3(-h, -v, 0);
        rightDown.transform.localPosition = new Vector3(h, -v, 0);
        leftTop.transform.localPosition = new Vector3(-h, v, 0);
        rightTop.transform.localPosition = new Vector3(h, v, 0);

        // Multiplying by 1f forces float division; two ints would truncate 1920/1080 to 1.
        float ratio = Screen.width * 1f / Screen.height;        
        float percentage = 1;

        if(ratio > DESIGN_SCREEN_RATIO)
        {
            // InverseLerp clamps to 0..1. For example, ratio 2.0 gives (2.0-1.778)/(2.165-1.778) ≈
            // 0.57, and any ratio past the longest constant gives 1.
            percentage = Mathf.InverseLerp(DESIGN_SCREEN_RATIO, LONGEST_SCREEN_RATIO, ratio);

            leftDown.ApplyOffsetBaseLongest(percentage);
            rightDown.ApplyOffsetBaseLongest(percentage);
            leftTop.ApplyOffsetBaseLongest(percentage);
            rightTop.ApplyOffsetBaseLongest(percentage);
        }
        else
        {
            // The range runs backwards from 16:9 down to 4:3, so 16:9 gives 0 and 4:3 or narrower
            // gives 1; e.g. ratio 1.5 gives (1.5-1.778)/(1.333-1.778) ≈ 0.625.
            percentage = Mathf.InverseLerp(DESIGN_SCREEN_RATIO, SHORTEST_SCREEN_RATION, ratio);

            leftDown.ApplyOffsetBaseShortest(percentage);
            rightDown.ApplyOffsetBaseShortest(percentage);
            leftTop.ApplyOffsetBaseShortest(percentage);
            rightTop.ApplyOffsetBaseShortest(percentage);
        }
    }        
}
