/*
 * Filters repeated hits on items during one elimination pass. Sources that Has finds in the common
 * mask map to track 0, where each item passes once until Refresh clears the sets, and a ranged
 * item passes once per hit position. Other sources map to TrackUnlimit and are never filtered. A
 * living element that allows multi-side elimination always passes a Side hit, and that hit is not
 * recorded.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class ElimChecker
{
	public const int TrackUnlimit = -1;
	public const int TrackCommon = 0;
	/// <summary>
	/// Number of tracked slots. The constructor creates one hit set per slot, so track 0 is the
	/// only index the sets hold.
	/// </summary>
	const int TrackMax = 1;
	
	List<HashSet<ItemModel>> _itemChecker;
	Dictionary<ItemModel, HashSet<GridPosition>> _largeRangeChecker;

	ElimSource _trackCommonSource;
	
	public ElimChecker()
	{
		_trackCommonSource = ElimSource.Match | ElimSource.Side | ElimSource.Bomb | ElimSource.ColorBomb;
		_itemChecker = new List<HashSet<ItemModel>>();
		_largeRangeChecker = new Dictionary<ItemModel, HashSet<GridPosition>>();
		for(int i = 0; i < TrackMax; i++)
		{
			_itemChecker.Add(new HashSet<ItemModel>());
		}
	}

	public int GetElimTrack(ElimSource source)
	{
		return _trackCommonSource.Has(source) ? TrackCommon : TrackUnlimit;
	}
	
	//需要保证item非正在消除中
	public bool PassMultipleHit(ElimSource source, ItemModel item, GridPosition hitPos)
	{
		//多向必爆，不受任何影响
		if(source.Has(ElimSource.Side) && item != null && !item.isDead && item is ElementModel && (item as ElementModel).allowMultiSideElim)
			return true;

		int track = GetElimTrack(source);
		if(track > TrackUnlimit)
		{
			if(_itemChecker[track].Contains(item))
			{
                // A ranged item seen before still passes when hit at a new cell. Its position set
                // exists because it was created when the item was first recorded.
                if (item.isRanged)
                {
					if (_largeRangeChecker[item].Contains(hitPos))
						return false;
					_largeRangeChecker[item].Add(hitPos);
                }
				else
					return false;
			}
			else
			{
				_itemChecker[track].Add(item);
				if(item.isRanged)
				{
					HashSet<GridPosition> posSet = new HashSet<GridPosition>();
					posSet.Add(hitPos);
					_largeRangeChecker.Add(item, posSet);
				}
			}
		}

		return true;
	}

	public void Refresh()
	{
		for(int i = 0; i < _itemChecker.Count; i++)
		{
			_itemChecker[i].Clear();
		}
		_largeRangeChecker.Clear();
	}
}
