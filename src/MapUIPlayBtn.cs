/*
 * Switches a map play button between a normal and a hard-level look by changing its shadow and
 * outline colours and its background sprite. The look is recalculated in Awake, each time the
 * button is enabled, and after the map-entry animation event. The normal look restores the sprite
 * that was captured in Awake. Bonus buttons always keep the normal look.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class MapUIPlayBtn : MonoBehaviour
{
    private const string HardLevelPlayBgPath = "Assets/Art/AbResources/HardLevelLabel/HardButtonPlay.png";
    [SerializeField] private Text _playText;
    [SerializeField] private Image _bgImage;
    [SerializeField] private Outline _playOutLine;
    [SerializeField] private Shadow _playShadow;
    [SerializeField] private Color _normalColor;
    [SerializeField] private Color _hardColor;
    [SerializeField] private bool _isBonusBtn;
    private Sprite _normalSprite;

    void Awake()
    {
        // Captured before the first update, because later updates may replace the sprite with the
        // hard-level one, and this is the only copy used to restore it.
        _normalSprite = _bgImage.sprite;
        UpdateHardLevelDisplay();
        EventManager.RegisterEvent<bool>(HopEnvController.AfterEnterMapAnimEvent, OnEnterMap);
    }

    private void OnDestroy()
    {
        // Mirrors the registration in Awake, so the event no longer calls back into a destroyed
        // button.
        EventManager.UnregisterEvent<bool>(HopEnvController.AfterEnterMapAnimEvent, OnEnterMap);
    }

    private void OnEnable()
    {
        UpdateHardLevelDisplay();
    }

    private void OnEnterMap(bool changeScene)
    {
        UpdateHardLevelDisplay();
    }

    private void UpdateHardLevelDisplay()
    {
        HardLevelController.Instance.UpdateCurLevel();
        // Outside a hard level the normal colour and the original background are applied.
        if (HardLevelController.Instance.ShouldShowHardLevel() && !_isBonusBtn)
        {
            _playShadow.effectColor = _hardColor;
            _playOutLine.effectColor = _hardColor;
            
            // The hard-level sprite is loaded through the asset bundle manager on every update
            // that chooses the hard look.
            _bgImage.sprite =Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(HardLevelPlayBgPath, null);
        }
        else
        {
            _playShadow.effectColor = _normalColor;
            _playOutLine.effectColor = _normalColor;
            _bgImage.sprite = _normalSprite;
        }
    }
}
