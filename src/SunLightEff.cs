/*
 * Renders an effect camera into an offscreen texture sized to a fraction of the screen and feeds
 * that texture to a sprite's material. Each LateUpdate it copies the map camera's orthographic
 * size and position onto itself.
 */
using UnityEngine;

public class SunLightEff : MonoBehaviour
{
    /// <summary>
    /// Read only in Awake and applied to both dimensions, with truncation, so 1920x1080 at 0.6
    /// gives a 1152x648 texture. Later changes do not resize an existing texture.
    /// </summary>
    public static float renderTexScale = 0.6f;

    private RenderTexture rt;

    [SerializeField]
    private Camera _effCamera;

    [SerializeField]
    private SpriteRenderer _sunLightEffImage;

    private void Awake()
    {
        rt = new RenderTexture((int)(Screen.width * renderTexScale), (int)(Screen.height * renderTexScale), 16);
        rt.autoGenerateMips = false;
        rt.format = RenderTextureFormat.ARGB32;
        rt.useMipMap = false;
        _effCamera.targetTexture = rt;
        _sunLightEffImage.material.SetTexture("_TexContent", rt);
    }

    void OnDestroy()
    {
        rt.Release();
    }

    void LateUpdate()
    {
        if (MapManager.Current == null || MapManager.Current.mapCamera == null)
            return;

        Camera targetCamera = MapManager.Current.mapCamera.camera;
        if (targetCamera == null)
            return;

        _effCamera.orthographicSize = targetCamera.orthographicSize;
        transform.position = targetCamera.transform.position;
    }
}
