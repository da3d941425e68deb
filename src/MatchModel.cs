/*
 * Holds one match result: its type, color and matched cells, exposed through read-only getters.
 * The cell list is kept by reference, so later changes to it show up in count and range.
 */
using System.Collections.Generic;

public class MatchModel {
	private MatchType _type;
	private ElementColor _color;
	private List<CellModel> _cells;

	public MatchModel(MatchType type, ElementColor color, List<CellModel> cells) {
		_type = type;
		_color = color;
		_cells = cells;
	}

	public MatchType type {
		get {
			return _type;
		}
	}

	public ElementColor color {
		get {
			return _color;
		}
	}

	public List<CellModel> cells {
		get {
			return _cells;
		}
	}

	public int count {
		get {
			return _cells != null ? _cells.Count : 0;
		}
	}

	public GridRange range {
		get {
			// Uses the first and last cell positions as corners, so cell order matters; an empty
			// list gives GridRange.invalid.
			int count = _cells.Count;
			if (count > 0) {
				return GridRange.Get(_cells[0].pos, _cells[count - 1].pos);
			}
			return GridRange.invalid;
		}
	}

	public override string ToString() {
		return string.Format("[MatchModel: type={0}, color={1}, count={2}, range={3}]", type, color, count, range);
	}
}
