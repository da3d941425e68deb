using UnityEngine;

/// <summary>
/// An object of the home map, known by its GameObject's name (id) in MapObjectConfig. The map
/// steps it each frame while it is active, pauses it, and sets its look from the player's data
/// (RecoverSkin: the skin shown, -1 when the object is not open yet). A click reaches OnClick when
/// CanClick, which tells the map (click feedback cutscenes).
/// </summary>
public class MapObject : MonoBehaviour
{
    protected bool _pause;
    private int _skinIndex = -1;

    /// <summary>The object's name, without the "(Clone)" that instantiating adds (a loaded character wakes
    /// before MapManager renames it).</summary>
    public string id
    {
        get { return name.Replace("(Clone)", string.Empty); }
    }

    public MapObjectItem MapObjectItem
    {
        get { return MapObjectConfig.Current.GetItem(id); }
    }

    protected virtual void Awake()
    {
        EventTriggerListener.Get(gameObject).onClick += OnClickGameObject;
    }

    protected virtual void OnDestroy()
    {
        EventTriggerListener.Get(gameObject).onClick -= OnClickGameObject;
    }

    /// <summary>Open to the player of the map shown (see MapObjectItem.IsActive); always, outside the table.</summary>
    public bool IsActive()
    {
        MapObjectItem item = MapObjectItem;
        return item == null || MapManager.Current == null || item.IsActive(MapManager.Current.User);
    }

    public virtual void Step()
    {
    }

    /// <summary>False when the object already was in that state.</summary>
    public virtual bool PauseOrResume(bool pause)
    {
        if (_pause == pause)
        {
            return false;
        }
        _pause = pause;
        return true;
    }

    public bool IsPuase()
    {
        return _pause;
    }

    public virtual bool CanClick()
    {
        return !_pause && gameObject.activeInHierarchy && _skinIndex >= 0;
    }

    public virtual void OnClick()
    {
        if (MapManager.Current != null)
        {
            MapManager.Current.ClickObject(id);
        }
    }

    public virtual void SetSkin(int index)
    {
        _skinIndex = index;
    }

    /// <summary>Shows the skin that the map's player has for this object.</summary>
    public virtual void RecoverSkin()
    {
        MapObjectItem item = MapObjectItem;
        if (item == null || MapManager.Current == null)
        {
            SetSkin(0);
            return;
        }
        SetSkin(PlayersSkin(item, MapManager.Current.User));
    }

    /// <summary>The skin that user has for this object.</summary>
    protected virtual int PlayersSkin(MapObjectItem item, UserModel user)
    {
        return item.Skin(user);
    }

    /// <summary>Plays a code-made or skeleton animation (MapSkinAnim) on the object's look.</summary>
    public virtual void PlayAnim(string animName, bool loop = false, float startTime = 0)
    {
        GameObject target = AnimTarget();
        if (target == null)
        {
            return;
        }
        MapSkinAnim anim = target.GetComponent<MapSkinAnim>();
        if (anim == null)
        {
            anim = target.AddComponent<MapSkinAnim>();
        }
        anim.PlayAnim(animName, loop, startTime);
    }

    protected virtual GameObject AnimTarget()
    {
        return gameObject;
    }

    private void OnClickGameObject(GameObject go)
    {
        if (CanClick())
        {
            OnClick();
        }
    }
}
