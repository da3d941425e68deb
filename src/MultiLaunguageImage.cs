/*
 * Sets this object's Image sprite at Start from a per-language sprite named by _spriteName. It
 * tries the current language code first and "en" second. An empty name or a missing Image
 * component is logged as an error. If neither language has the sprite, the image keeps whatever
 * sprite it already had.
 */
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

//这个脚本要放在Image上
public class MultiLaunguageImage : MonoBehaviour {
    [SerializeField]
    private string _spriteName = string.Empty;
	
	void Start () {
        if(string.IsNullOrEmpty(_spriteName))
        {
            MTDebug.LogError("多语言UI图片配置name为空...." + "GameObject:" + name);
            return;
        }

        Image image = GetComponent<Image>();
        if(image == null)
        {
            MTDebug.LogError("多语言UI图片找不到图片组件...." + "GameObject:" + name);
            return;
        }

        if(TrySetSprite(image, LangConfig.Current.CurLangCode))
        {
            return;
        }

        //如果找不到,就显示英语版
        if(TrySetSprite(image, "en"))
        {
            return;
        }       
	}

    bool TrySetSprite(Image image, string lang)
    {
        // The language code appears twice; e.g. name "title" with lang "fr" gives
        // "MultiLanguage/fr/ui/title_fr".
        var path = string.Format("MultiLanguage/{0}/ui/{1}_{2}", lang, _spriteName, lang);
        Sprite sp = AssetUtility.CreateMultiLangSprite(path);

        if(sp != null)
        {
            // The image is resized to the sprite's native size, so each language's artwork keeps
            // its own dimensions.
            image.SetImageWithSpriteNativeSize(sp);
            return true;
        }
        return false;
    }
}
