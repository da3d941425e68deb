/*
 * Shows one character head, either hidden as "???" or named from config. On click, an unlocked
 * character has its new-info flag cleared, and the info popup opens with its id.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfoHeadIcon : MonoBehaviour
{

	[SerializeField]
	Image head;
    [SerializeField]
    UITextLanguage name;
    [SerializeField]
    GameObject notiIcon;
    string characterId;
    
    public void Display(string cid, bool highLight, bool hide, Sprite headIcon, Material silhouetteMat)
    {
        // Cleared first so a hidden icon keeps no id, and OnClick then returns early.
        characterId = null;
        notiIcon.SetActive(highLight);
        if (hide)
        {
            name.textStr = "???";
            // Hidden heads get the silhouette material only for a real sprite; null, "Hide"-named
            // or unknown icons keep the default material.
            if (null == headIcon || headIcon.name.Contains("Hide") || headIcon.name == "HeadIcon_Unkown")
            {
                head.material = head.defaultMaterial;
            }
            else
            {
                head.material = silhouetteMat;
            }
        } else {
            characterId = cid;
            CharacterInfoItem item = CharacterInfoConfig.Current.characterInfos[cid];
            name.langKey = item.name;
            name.Refresh();
            head.material = head.defaultMaterial;
        }

        Sprite overideSprite = headIcon;
        // A null sprite becomes the unknown placeholder with the default material, overriding the
        // silhouette choice above.
        if (null == overideSprite)
        {
            overideSprite = Resources.Load<Sprite>("CharacterInfoHead/HeadIcon_Unkown");
            head.material = head.defaultMaterial;
        }
        head.sprite = overideSprite;
	}

    public void OnClick()
    {
        if (string.IsNullOrEmpty(characterId)) return;

        CharacterInfoUserModel.CharacterItemModel itemModel;
        if (QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<CharacterInfoUserModel>().unlockedCharacters.TryGetValue(characterId, out itemModel)) {
            itemModel.NewInfoToCheck = false;
            notiIcon.SetActive(false);
        }

        PopupPanelManager.Current.ShowCharacterInfoBox(new CharacterInfoBoxData(characterId, notiIcon.activeSelf));
    }
}
