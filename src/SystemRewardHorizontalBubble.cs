using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bubble that lists awards side by side (what the next goal of an activity gives): Init fills
/// one item view per award from the template, Show and Hide turn it on and off.
/// </summary>
public class SystemRewardHorizontalBubble : MonoBehaviour
{
    [SerializeField]
    private SystemAwardItemView _itemTemplate;
    [SerializeField]
    private Transform _itemsRoot;

    private readonly List<SystemAwardItemView> _views = new List<SystemAwardItemView>();

    public void Init(List<SystemAwardItem> awards)
    {
        int count = awards == null ? 0 : awards.Count;
        while (_views.Count < count)
        {
            _views.Add(Instantiate(_itemTemplate, _itemsRoot));
        }
        for (int i = 0; i < _views.Count; i++)
        {
            bool used = i < count;
            _views[i].gameObject.SetActive(used);
            if (used)
            {
                _views[i].UpdateView(awards[i]);
            }
        }
        _itemTemplate.gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
