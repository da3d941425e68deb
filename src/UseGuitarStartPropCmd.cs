using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// The guitar streak's level-start boosters: the guitar view's prop group for that many boosters
/// flies each one to its board cell, where it turns the element into a bomb; the group calls Over
/// when the last has landed.
/// </summary>
public class UseGuitarStartPropCmd : BaseCommand
{
    public CellModel[] availableCells;
    public List<AutoStartPropType> gsActivityAward;

    private GameObject _view;

    public UseGuitarStartPropCmd(CellModel[] availableCells, List<AutoStartPropType> gsActivityAward)
    {
        this.availableCells = availableCells;
        this.gsActivityAward = gsActivityAward;
    }

    public override void Start()
    {
        base.Start();
        int count = Mathf.Min(availableCells.Length, gsActivityAward.Count);
        _view = count > 0 ? AssetUtility.InstantiatePrefab(GuitarStreakActivityController.LEVEL_START_PROP_GUITAR_PREFAB, true, true, true) : null;
        GuitarStreakActivityLevelStartPropGuitar guitar = _view != null ? _view.GetComponent<GuitarStreakActivityLevelStartPropGuitar>() : null;
        if (guitar == null)
        {
            Over();
            return;
        }
        LevelController.Current.uiEffectContainer.transform.AddChild(_view.transform, false);
        GuitarStreakActivityLevelStartPropGuitar.PropGroup group = guitar.GetGroup(count);
        group.guitarCmd = this;
        group.Fly();
    }

    /// <summary>The last booster has landed: the awards are spent and the view goes.</summary>
    public void Over()
    {
        gsActivityAward.Clear();
        if (_view != null)
        {
            Object.Destroy(_view);
            _view = null;
        }
        Done();
    }

    public override string ToString()
    {
        return "UseGuitarStartPropCmd";
    }
}
