/*
 * Places the level's UI panels, scales the board and moves the main camera to suit the device
 * aspect ratio. Each method computes width over height, turns it into a 0–1 blend with
 * Mathf.InverseLerp between the 16:9 design ratio and a narrow or wide limit, then lerps between
 * fixed endpoint values. One instance is created lazily through Instance. The methods share only
 * the constants, so they can be called in any order.
 */
using UnityEngine;

public class LevelUIAdapter
{

    private static LevelUIAdapter _instance = null;

    public static LevelUIAdapter Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelUIAdapter();
            }
            return _instance;
        }
    }
    /// <summary>
    /// InverseLerp clamps to 0–1, so ratios narrower than 4:3 or wider than the longest ratio get
    /// the endpoint values.
    /// </summary>
    private const float DESIGN_SCREEN_RATIO = 1.7777778f;
    private const float LONGEST_SCREEN_RATIO = 2.1653333f;
    private const float SHORTEST_SCREEN_RATION = 1.3333334f;
    /// <summary>刘海屏左侧UI缩放倍数</summary>
    private const float leftScale_IphoneX = 1f;
    /// <summary>刘海屏右侧UI缩放倍数</summary>
    private const float rightScale_IphoneX = 1f;

    /// <summary>Ipad 右侧UI缩放倍数（缩小，避免UI超出屏幕）</summary>
    private const float rightScale_Ipad = 0.94f;

    /// <summary>
    /// All four panels have their positions written without null checks, so each must be non-null.
    /// Only the scale step at the end checks for null.
    /// </summary>
    public void InitPanelScaleAndPos(RectTransform leftPanel,RectTransform rightPanel, RectTransform propsPanel, RectTransform highLightPropsPanel)
    {
        float currentScreenRatio = Screen.width * 1.0f / Screen.height;

        if (currentScreenRatio < DESIGN_SCREEN_RATIO)
        {
            // At 4:3 the blend is 1, giving a left panel at (135, 50). At about 1.5556 the blend
            // is 0.5, giving (138.5, 36).
            float ratio = Mathf.InverseLerp(DESIGN_SCREEN_RATIO, SHORTEST_SCREEN_RATION, currentScreenRatio);

            //左侧panel
            float left_anchoredPos_x = Mathf.Lerp(142, 135, ratio);
            float left_anchoredPos_y = Mathf.Lerp(22, 50, ratio);

            leftPanel.anchoredPosition = new Vector2(left_anchoredPos_x, left_anchoredPos_y);

            //右侧panel
            float right_anchoredPos_x = -144;       //设计比例的stage参考
            float right_anchoredPos_y = Mathf.Lerp(0, 36, ratio);
            rightPanel.anchoredPosition = new Vector2(right_anchoredPos_x, right_anchoredPos_y);


            //道具panel
            float propsPanel_pos_x = -8;
            float propsPanel_pos_y = -651;
            //propsPanel
            propsPanel.anchoredPosition = new Vector2(propsPanel_pos_x, propsPanel_pos_y);
            highLightPropsPanel.anchoredPosition = new Vector2(propsPanel_pos_x, propsPanel_pos_y);
        }
        else
        {
            float ratio = Mathf.InverseLerp(DESIGN_SCREEN_RATIO, LONGEST_SCREEN_RATIO, currentScreenRatio);

            // At the longest ratio the blend is 1, so the left panel x is 128 before the pixel
            // offset below is added.
            if (currentScreenRatio > 2f)
            {
                //左侧panel
                float left_anchoredPos_x = Mathf.Lerp(142, 128, ratio);
                float left_anchoredPos_y = Mathf.Lerp(22, 48.6f, ratio);

                leftPanel.anchoredPosition = new Vector2(left_anchoredPos_x, left_anchoredPos_y);

                //右侧panel
                float right_anchoredPos_x = Mathf.Lerp(-144, -259, ratio);       //设计比例的stage参考
                float right_anchoredPos_y = Mathf.Lerp(0, 30, ratio);
                rightPanel.anchoredPosition = new Vector2(right_anchoredPos_x, right_anchoredPos_y);

                
                //道具panel
                float propsPanel_pos_x = 54;
                float propsPanel_pos_y = -651;
                //propsPanel
                propsPanel.anchoredPosition = new Vector2(propsPanel_pos_x, propsPanel_pos_y);
                highLightPropsPanel.anchoredPosition = new Vector2(propsPanel_pos_x, propsPanel_pos_y);

                // The offset grows with screen width in pixels and pushes both side panels inward.
                // For example, 2436 px wide at a blend of 1 gives about 73.
                float offsetPos = 0.03f * ratio * Screen.width;
    
                leftPanel.anchoredPosition = new Vector2(leftPanel.anchoredPosition.x + offsetPos, leftPanel.anchoredPosition.y);

                rightPanel.anchoredPosition = new Vector2(rightPanel.anchoredPosition.x - offsetPos, rightPanel.anchoredPosition.y);
                
            }
            else
            {
                // Re-based on 2 so the endpoints (200, -290, 54) are reached exactly at a 2:1
                // ratio rather than at the longest ratio.
                ratio = Mathf.InverseLerp(DESIGN_SCREEN_RATIO, 2, currentScreenRatio);

                //左侧panel
                float left_anchoredPos_x = Mathf.Lerp(142, 200, ratio);
                float left_anchoredPos_y = Mathf.Lerp(22, 48.6f, ratio);

                leftPanel.anchoredPosition = new Vector2(left_anchoredPos_x, left_anchoredPos_y);

                //右侧panel
                float right_anchoredPos_x = Mathf.Lerp(-144, -290, ratio);       //设计比例的stage参考
                float right_anchoredPos_y = Mathf.Lerp(0, 30, ratio);
                rightPanel.anchoredPosition = new Vector2(right_anchoredPos_x, right_anchoredPos_y);

                //道具panel
                float propsPanel_pos_x = Mathf.Lerp(-8, 54, ratio);
                float propsPanel_pos_y = -651;
                //propsPanel
                propsPanel.anchoredPosition = new Vector2(propsPanel_pos_x, propsPanel_pos_y);
                highLightPropsPanel.anchoredPosition = new Vector2(propsPanel_pos_x, propsPanel_pos_y);
            }
        }




        // Scale is only ever set here, never reset. Between about 4:3 and 2:1 the panels keep
        // whatever scale they already had.
        if (currentScreenRatio > 2.0f)
        {
            if (leftPanel != null)
            {
                leftPanel.localScale = Vector3.one * leftScale_IphoneX;
            }

            if (rightPanel != null)
            {
                rightPanel.localScale = Vector3.one * rightScale_IphoneX;
            }
        }
        else if (currentScreenRatio < 1.3339844f)
        {
            if (rightPanel != null)
            {
                rightPanel.localScale = Vector3.one * rightScale_Ipad;
            }
        }
    }

    public void InitBoardScale(Transform board)
    {
        float currentScreenRatio = Screen.width * 1.0f / Screen.height;

        // Screens at 16:9 or wider keep 1.14. Narrower screens shrink toward 1.06 at 4:3.
        float boardScaleMultiple = 1.14f;
        board.localScale = Vector3.one * boardScaleMultiple;
        if (currentScreenRatio < DESIGN_SCREEN_RATIO)
        {
            float ratio = Mathf.InverseLerp(DESIGN_SCREEN_RATIO, SHORTEST_SCREEN_RATION, currentScreenRatio);
            float scaleMultiple = Mathf.Lerp(boardScaleMultiple, 1.06f, ratio);
            board.localScale = Vector3.one * scaleMultiple;
        }
    }

    /// <summary>
    /// Requires a camera tagged MainCamera and keeps its z. On wide screens y is reset to 0.
    /// </summary>
    public void InitCameraPos()
    {
        Vector3 pos = Camera.main.transform.localPosition;
        float currentScreenRatio = Screen.width * 1.0f / Screen.height;
        if (currentScreenRatio < DESIGN_SCREEN_RATIO)
        {
            float ratio = Mathf.InverseLerp(DESIGN_SCREEN_RATIO, SHORTEST_SCREEN_RATION, currentScreenRatio);
            
            float x = Mathf.Lerp(-0.4f, -0.35f, ratio);
            float y = Mathf.Lerp(0f, -0.21f, ratio);

            Camera.main.transform.localPosition = new Vector3(x, y, pos.z);
        }
        else
        {
            float ratio = Mathf.InverseLerp(DESIGN_SCREEN_RATIO, LONGEST_SCREEN_RATIO, currentScreenRatio);
            
            float x = Mathf.Lerp(-0.4f, 0.07f, ratio);
            float y = 0;

            Camera.main.transform.localPosition = new Vector3(x, y, pos.z);

            
        }
        
        
    }
}
