/*
 * One entry in a language list. Setting langKeyCode points the text component at that language and
 * tries to load a per-language name image, falling back to text when none exists. OnSelect marks
 * the entry as checked and disables its button; OnDeselect reverses this. Clicks are passed to the
 * container box.
 */
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSettingBoxItem : MonoBehaviour {
    [HideInInspector]
    public LanguageSettingBox containerBox;
    Button _button;

    public int index;
    public GameObject checkMarkObj;
    [SerializeField]
    GameObject _langNameText;
    [SerializeField]
    Image _langNameImg;
    public UITextLanguage name;

    string _langKeyCode;
    public string langKeyCode
    {
        get
        {
            return _langKeyCode;
        }
        set
        {
            _langKeyCode = value;

            name.langKeyTail = _langKeyCode;

            // For key "en", this gives MultiLanguage/en/ui/LangName_en.
            var langImagePath = string.Format("MultiLanguage/{0}/ui/LangName_{1}", _langKeyCode, _langKeyCode);
            var newLangNameSprite = AssetUtility.CreateMultiLangSprite(langImagePath);
            // A null sprite means there is no image for this language, so the text object is shown
            // instead.
            if (newLangNameSprite != null)
            {
                _langNameImg.gameObject.SetActive(true);
                _langNameText.SetActive(false);
                _langNameImg.sprite = newLangNameSprite;
                ImageUtil.SetSizeAsSpriteNativeSize(_langNameImg);
            }
            else
            {
                _langNameImg.gameObject.SetActive(false);
                _langNameText.SetActive(true);
            }
        }
    }

	void Awake ()
    {
        _button = GetComponent<Button>();
	}
	
	public void OnSelect()
    {
        checkMarkObj.SetActive(true);
        // Disabling the button stops the entry that is already selected from being clicked again.
        _button.interactable = false;
    }

    public void OnDeselect()
    {
        checkMarkObj.SetActive(false);
        _button.interactable = true;
    }

    public void OnClick()
    {
        containerBox.OnLangSelect(this);
    }
}
