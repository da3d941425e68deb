/*
 * With ExecuteInEditMode, Awake also runs in the editor: it prepares bubble display and loads each
 * config singleton, so scenes can show config-driven content without entering play mode.
 */
using UnityEngine;
using QuabeRex;

[ExecuteInEditMode]
public class LoadConfigInEditMode : MonoBehaviour
{
    public Canvas bubbleRootCanvas;
    void Awake()
    {
        // Bubbles are parented to the first Canvas found in the scene, together with
        // bubbleRootCanvas.
        BubbleExtension.SetBubbleParent(FindObjectOfType<Canvas>().transform, bubbleRootCanvas);
        BubbleExtension.RegisterBubbleResoucePath<ImaginationBubble>("Bubbles/ImaginationBubble");
        BubbleExtension.RegisterBubbleResoucePath<SpeechBubble>("Bubbles/SpeechBubble");
        LangConfig.Current.InitEditorData();
        TaskConfig.Current.Init(false);
        TalkConfig.Current.Init();
        SkinConfig.Current.Init(false);
        MapPointConfig.Current.Init(false);
        ClickFeedbackConfig.Current.Init();
        CloseupConfig.Current.Init();
        CharactorConfig.Current.Init(false);
        CharactorMoveAnimConfig.Current.Init(false);
        MapObjectConfig.Current.Init(false);
        AreaConfig.Current.Init(false);
        // Passing false makes FeedbackConfig read the scene config rather than editor files.
        FeedbackConfig.Current.Init(false);
        AnimatorTransitionsConfig.Instance.Init(false);
        AnimatorDownloadConfig.Instance.Init(false);
    }
}
