using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One award on screen: its icon and its count (none for a skin) inside content. A skin's picture
/// stands under skinRoot, which an opening box takes out of content while content animates and
/// puts back before it hides.
/// </summary>
public class SystemAwardItemView : MonoBehaviour
{
    public Transform content;
    [SerializeField]
    protected Image _icon;
    [SerializeField]
    protected Text _num;
    [SerializeField]
    protected Transform _skinRoot;
    [SerializeField]
    protected GameObject _bgEffect;

    public SystemAwardItem AwardItem { get; private set; }

    public virtual void UpdateView(SystemAwardItem awardItem)
    {
        AwardItem = awardItem;
        if (_icon != null)
        {
            _icon.sprite = AssetUtility.CreateSystemItem(awardItem.type, awardItem.subType);
        }
        if (_num != null)
        {
            _num.text = awardItem.type == SysteItemType.Skin ? string.Empty : awardItem.numToString();
        }
        if (_skinRoot != null)
        {
            _skinRoot.gameObject.SetActive(awardItem.type == SysteItemType.Skin);
        }
    }

    /// <summary>
    /// The award leaves the screen.
    /// </summary>
    public virtual void HideAnim()
    {
        if (content != null)
        {
            content.gameObject.SetActive(false);
        }
    }

    public void HideBgEffect()
    {
        if (_bgEffect != null)
        {
            _bgEffect.SetActive(false);
        }
    }

    public void SetSkinRootParentOutContent()
    {
        if (_skinRoot != null)
        {
            _skinRoot.SetParent(transform, true);
        }
    }

    public void SetSkinRootParentToContent()
    {
        if (_skinRoot != null && content != null)
        {
            _skinRoot.SetParent(content, true);
        }
    }
}
