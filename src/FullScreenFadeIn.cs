/*
 * Fades a full-screen image by driving its alpha with a curve, only when arriving from the
 * launcher scene; otherwise the object is destroyed at once.
 */
using QuabeRex;
using UnityEngine;

public class FullScreenFadeIn : MonoBehaviour {
    UnityEngine.UI.Image _image;

    [SerializeField]
    float changeTime = 0.8f;
    [SerializeField]
    AnimationCurve _curve;

    float passedTime;
    Color _initColor;

    void Awake()
    {
        //start from launch scene
        if (QuabeRex.Singleton<GameManager>.Instance.LastSceneType != SceneType.LauncherScene)
        {
            Destroy(gameObject);
            return;
        }

        _image = GetComponent<UnityEngine.UI.Image>();
        _initColor = _image.color;
    }

	void Update()
    {
        passedTime += Time.deltaTime;

        // The curve is sampled in seconds, and the object is destroyed once passedTime reaches
        // changeTime (0.8 s by default).
        _initColor.a = _curve.Evaluate(passedTime);

        _image.color = _initColor;
        if (passedTime >= changeTime)
        {
            Destroy(gameObject);
        }
    }
}
