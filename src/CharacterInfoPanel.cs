/*
 * Fills the character info popup from the CharacterInfoBoxData passed on show. Config supplies the
 * name, relation, biography and large head. The user's unlocked fun facts fill copies of one
 * template row. Config and user lookups are separate, so either block is skipped when its id is
 * missing. Close and escape both hide the box through the panel manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfoPanel : PopupPanel
{
    [SerializeField]
    UITextLanguage fullName;
    [SerializeField]
    Text relation;
    [SerializeField]
    Text biography;
    [SerializeField]
    Image headIcon;
    [SerializeField]
    GameObject funFact;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        // Requires the show data to be a CharacterInfoBoxData; the cast gives null otherwise.
        var param = _popupPanelAnimInfo.data as CharacterInfoBoxData;
        var lang = LangConfig.Current;
        CharacterInfoItem itemConfig;
        var currConfig = CharacterInfoConfig.Current;
        if (currConfig.characterInfos.TryGetValue(param.cid, out itemConfig))
        {
            fullName.langKey = itemConfig.fullName;
            fullName.Refresh();
            relation.text = lang.GetLangByKey(itemConfig.relationship);
            biography.text = lang.GetLangByKey(itemConfig.biography);
            headIcon.sprite = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/HopUI/Character/{0}/LargeHeadIcon.png", param.cid));
        }
        CharacterInfoUserModel.CharacterItemModel itemModel;
        if (QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<CharacterInfoUserModel>().unlockedCharacters.TryGetValue(param.cid, out itemModel))
        {
            if (itemModel.unlockedFunFacts.Count > 0)
            {
                // The first fact reuses the funFact template itself, and each later one is a clone
                // under the same parent; three facts fill the template plus two clones.
                for (int i = 0; i < itemModel.unlockedFunFacts.Count; i++)
                {
                    FunFactItem funfact = null;
                    currConfig.funfacts.TryGetValue(itemModel.unlockedFunFacts[i], out funfact);
                    if (funfact == null)
                    {
                        MTDebug.LogError("Can't get fun fact config:" + itemModel.unlockedFunFacts[i]);
                        // A missing config entry is logged and skipped; at index 0 the template
                        // keeps its existing text, while later facts still clone it.
                        continue;
                    }
                    string content = funfact.text;
                    string sentence = lang.GetLangByKey(content);
                    GameObject factObj = funFact;
                    if (i > 0)
                    {
                        var clone = GameObject.Instantiate(funFact);
                        clone.transform.SetParent(funFact.transform.parent);
                        clone.transform.localPosition = new Vector3(clone.transform.localPosition.x, clone.transform.localPosition.y, 0);
                        clone.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        clone.transform.localScale = Vector3.one;
                        factObj = clone;
                    }
                    factObj.GetComponentInChildren<Text>().text = sentence;
                }
            } else
            {
                // Hides the template only when the character is unlocked with no facts; a locked
                // character leaves it untouched.
                funFact.SetActive(false);
            }
        }
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideCharacterInfoBox(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        OnClose();
        return true;
    }
}
