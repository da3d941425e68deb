/*
 * Saves camera captures as PNG files under Application.dataPath/Test, named from the current time
 * with '/', spaces and ':' turned into '-'. Pressing A calls CaptureOrginalPic, which sizes a
 * rectangle from the camera's orthographic size and passes it to CaptrueCamera. CaptrueCamera
 * renders the camera into a temporary RenderTexture, reads the pixels back and writes the PNG. The
 * Capture context menu entry uses Application.CaptureScreenshot with a scale factor instead. Both
 * paths log an error and do nothing unless the camera is 1080 pixels high.
 */
using UnityEngine;

/// <summary>
/// 自定义对象，截取图片
/// </summary>
public class CaptrueTool : MonoBehaviour {
    public string Folder = "CaptureOutput";
    public float ScaleOffset = 1f;

    void Start() {
        Debug.Log("按\"a\"截图");
    }

    void Update() {
        if (Input.GetKeyDown (KeyCode.A)) {
			RestoreAllRoomSprites ();
			CaptureOrginalPic ();
        }
    }

    [ContextMenu("截屏")]
    public void Capture() {
        //从主相机获取
        Camera camera = this.GetComponent<Camera>();
        //获取界面长度
        if (camera.pixelHeight != 1080) {
            Debug.LogError("请设置Game窗口分辨率为1920x1080");
        } else {
            float rate = camera.pixelHeight / 100f / 2f;
            RestoreAllRoomSprites();
            string pictureType = ".png"; //设置保存成图片的类型
            string time = System.DateTime.Now.ToString();
            time = (time.Replace('/', '-').Replace(' ', '-').Replace(':', '-')).ToString();
            //图片名称或者文件名包括输出图片的文件夹、图片名称和图片类型
            string pictureName = null;

			pictureName = Application.dataPath + "/Test/" + time + pictureType;//输出截图

            UnityEngine.Application.CaptureScreenshot(pictureName, Mathf.RoundToInt(camera.orthographicSize / rate));
        }

    }
    public void CaptureOrginalPic() {
        //从主相机获取
        Camera camera = this.GetComponent<Camera>();
        //获取界面长度
        if (camera.pixelHeight != 1080) {
            Debug.LogError("请设置Game窗口分辨率为1920x1080");
        } else {
            // rate is 1080/100/2 = 5.4. An orthographic size of 10.8 gives scale 2, then height
            // 1·2·1080/2 = 1080 and, on a 1920-wide view, width 1920; size 5.4 gives 960x540.
            float rate = camera.pixelHeight / 100f / 2f;
            float scale = camera.orthographicSize /rate;

            float newheight = ScaleOffset * scale * camera.pixelHeight / 2;
            float newWidth = newheight * camera.pixelWidth / camera.pixelHeight;


            Rect captureRect = new Rect(0, 0, newWidth, newheight);
            CaptrueCamera(camera, captureRect);
        }
    }
    public static Texture2D CaptrueCamera(Camera camera, Rect rect) {

        RenderTexture render = new RenderTexture((int)rect.width, (int)rect.height, 0);

        camera.targetTexture = render;
        camera.Render();

        // ReadPixels copies from the active RenderTexture, so the rendered texture must be made
        // active first. Clearing both the camera target and the active texture afterwards returns
        // rendering to the screen.
        RenderTexture.active = render;

        Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);

        tex.ReadPixels(rect, 0, 0);
        tex.Apply();

        camera.targetTexture = null;
        RenderTexture.active = null;

        MonoBehaviour.Destroy(render);


        string pictureType = ".png"; //设置保存成图片的类型
        string time = System.DateTime.Now.ToString();
        time = (time.Replace('/', '-').Replace(' ', '-').Replace(':', '-')).ToString();
        byte[] bytes = tex.EncodeToPNG();
        Debug.Log("editor");
        string pictureName = null;
        pictureName = Application.dataPath + "/Test/" + time + pictureType;//输出截图
        System.IO.File.WriteAllBytes(pictureName, bytes);
        Debug.Log(string.Format("截屏了一张照片: {0}", pictureName));

        return tex;
    }

    void RestoreAllRoomSprites() {
    }
}
