using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The close-up screen of a cutscene: ShowById shows the close-up step of that id (CloseupConfig)
/// and remembers the characters it has shown; the player's click goes on to the step's next id, or
/// hides the screen after the last. The remembered characters stay until a cutscene that asks for it
/// clears them (ClearCacheCharactorIds).
/// </summary>
public class Closeup : ContentUIBase<Closeup>
{
    private readonly List<string> _cacheCharactorIds = new List<string>();
    private CloseupItem _item;

    public CloseupItem CurrentItem
    {
        get { return _item; }
    }

    public void ShowById(string id)
    {
        _item = CloseupConfig.Current.GetItem(id);
        if (_item == null)
        {
            Hide();
            return;
        }
        for (int i = 0; i < _item.objectId.Count; i++)
        {
            string charactor = _item.objectId[i];
            if (!string.IsNullOrEmpty(charactor) && !_cacheCharactorIds.Contains(charactor))
            {
                _cacheCharactorIds.Add(charactor);
            }
        }
        Show();
    }

    public void OnNextClick()
    {
        if (_item != null && !string.IsNullOrEmpty(_item.nextId))
        {
            ShowById(_item.nextId);
        }
        else
        {
            _item = null;
            Hide();
        }
    }

    public void ClearCacheCharactorIds()
    {
        _cacheCharactorIds.Clear();
    }
}
