using UnityEngine;


/// 1x1 规格的网格坐标（M*N）
public struct GridPosition {
	/// 网格行（0 - M）
	public int row;
	/// 网格列（0 - N）
	public int col;

	public GridPosition(int r, int c) {
		this.row = r;
		this.col = c;
	}

	/// <summary>
	/// Row -1 and column -1 are outside every board, so this marks "no position".
	/// </summary>
	public static GridPosition invalid {
		get {
			return new GridPosition(-1, -1);
		}
	}

	public GridPosition Add(int deltaR, int deltaC) {
		return new GridPosition(this.row + deltaR, this.col + deltaC);
	}

	/// <summary>
	/// Manhattan distance: from (1,1) to (3,4) it is 2 + 3 = 5.
	/// </summary>
	public int DistanceTo(int r, int c) {
		return Mathf.Abs(this.row - r) + Mathf.Abs(this.col - c);
	}

	public override string ToString() {
		return string.Format("[GridPosition:({0},{1})]", row, col);
	}
	public override bool Equals(object obj) {
        return obj is GridPosition && this == (GridPosition)obj;
	}
	public override int GetHashCode() {
        // Equal positions always hash alike; distinct ones may collide, which Equals then settles.
        return row.GetHashCode() ^ (col.GetHashCode() << 2);
	}
	public static bool operator ==(GridPosition a, GridPosition b) {
		return a.row == b.row && a.col == b.col;
    }
	public static bool operator !=(GridPosition a, GridPosition b) {
        return a.row != b.row || a.col != b.col;
    }
}

/// 1x1 规格的网格尺寸（M*N）
public struct GridSize {
	/// M
	public int rowSpan;
	/// N
	public int colSpan;
	public GridSize(int rows, int cols) {
		this.rowSpan = rows;
		this.colSpan = cols;
	}
	public override string ToString() {
        return string.Format("[GridSize:({0},{1})]", rowSpan, colSpan);
	}
	public override bool Equals(object obj) {
        return obj is GridSize && this == (GridSize)obj;
    }
	public override int GetHashCode() {
        return rowSpan.GetHashCode() ^ (colSpan.GetHashCode() << 2);
    }
	public static bool operator ==(GridSize a, GridSize b) {
		return a.rowSpan == b.rowSpan && a.colSpan == b.colSpan;
    }
	public static bool operator !=(GridSize a, GridSize b) {
        return a.rowSpan != b.rowSpan || a.colSpan != b.colSpan;
    }
	public static GridSize zero {
		get {
			return new GridSize(0, 0);
		}
	}
	public static GridSize foursquare {
		// A 2 by 2 footprint.
		get {
			return new GridSize(2, 2);
		}
	}
}

/// 1x1 规格的多格范围（桌面的一个区域）
public struct GridRange {
	public int minRow;
	public int minCol;
	public int rowSpan;
	public int colSpan;

	public GridRange(int minR, int minC, int rSpan, int cSpan) {
		this.minRow = minR;
		this.minCol = minC;
		this.rowSpan = rSpan;
		this.colSpan = cSpan;
	}

	public int maxRow {
		get {
			// Inclusive end: minRow 2 with rowSpan 3 gives maxRow 4.
			return minRow + rowSpan - 1;
		}
		set {
			// Setting the end keeps minRow fixed and changes rowSpan, e.g. minRow 2 with maxRow 5
			// gives rowSpan 4.
			rowSpan = value + 1 - minRow;
		}
	}
	public int maxCol {
		get {
			return minCol + colSpan - 1;
		}
		set {
			colSpan = value + 1 - minCol;
		}
	}
	public override string ToString() {
		return string.Format("[GridRange:({0},{1}), ({2},{3})]", minRow, minCol, maxRow, maxCol);
	}
	public bool Contains(int row, int col) {
		return row >= minRow && row <= maxRow && col >= minCol && col <= maxCol;
	}
	public bool Contains(GridPosition pos) {
		return Contains(pos.row, pos.col);
	}
	/// <summary>
	/// True when other lies fully inside, edges included.
	/// </summary>
	public bool Contains(GridRange other) {
		return minRow <= other.minRow && maxRow >= other.maxRow && minCol <= other.minCol && maxCol >= other.maxCol;
	}
	public GridRange intersection(GridRange other) {
		int r1 = Mathf.Max(this.minRow , other.minRow);
		int c1 = Mathf.Max(this.minCol , other.minCol);
		int r2 = Mathf.Min(this.maxRow , other.maxRow);
		int c2 = Mathf.Min(this.maxCol , other.maxCol);
		// An empty overlap returns invalid instead of a range with zero or negative span.
		if (r1 <= r2 && c1 <= c2) {
			return Get(r1, c1, r2, c2);
		}
		return invalid;
	}
	public bool isValid() {
		return this != invalid;
	}
	public static GridRange invalid {
		get {
			// From (-1,-1) to (0,0), i.e. spans of 2; isValid compares against this exact value,
			// so another range with negative bounds still counts as valid.
			return Get(-1, -1, 0, 0);
		}
	}
	public static GridRange Get(int minR, int minC, GridSize size) {
		return new GridRange(minR, minC, size.rowSpan, size.colSpan);
	}
	public static GridRange Get(int minR, int minC, int maxR, int maxC) {
		return new GridRange(minR, minC, maxR - minR + 1, maxC - minC + 1);
	}
	public static GridRange Get(GridPosition pos1, GridPosition pos2) {
		int r = Mathf.Min(pos1.row, pos2.row);
		int c = Mathf.Min(pos1.col, pos2.col);
		// Either corner order gives the same range: (3,1) and (1,4) give min (1,1), spans 3 by 4.
		int rSpan = Mathf.Abs(pos2.row - pos1.row) + 1;
		int cSpan = Mathf.Abs(pos2.col - pos1.col) + 1;
		return new GridRange(r, c, rSpan, cSpan);
	}
	public override bool Equals(object obj) {
		return obj is GridRange && this == (GridRange)obj;
	}
	public override int GetHashCode() {
        return this.minRow.GetHashCode() ^ this.rowSpan.GetHashCode() << 2 ^ this.minCol.GetHashCode() >> 2 ^ this.colSpan >> 1;
	}
	public static bool operator ==(GridRange a, GridRange b) {
		return a.minRow == b.minRow && a.minCol == b.minCol && a.rowSpan == b.rowSpan && a.colSpan == b.colSpan;
    }
	public static bool operator !=(GridRange a, GridRange b) {
		return a.minRow != b.minRow || a.minCol != b.minCol || a.rowSpan != b.rowSpan || a.colSpan != b.colSpan;
    }
}
