/*
 * Caches the screen size in static fields and keeps its object alive across scene loads.
 */
using UnityEngine;

//适配iphoneX
public class IphoneXAdapterManager : MonoBehaviour {

    //设定参数
    public static Rect LANDSCAPE_SAFE_AREA = new Rect(132f, 63f, 2172f, 1062f);
    public static int SCREEN_WIDTH = Screen.width;
    public static int SCREEN_HEIGHT = Screen.height;

    public static bool isIphoneX = false;   //初始化

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The static initializers read the screen size when the class first loads, and Awake reads
        // it again.
        SCREEN_WIDTH = Screen.width;
        SCREEN_HEIGHT = Screen.height;
    }

}
