/*
 * Item model whose only setup copies the given cell's position.
 */
using UnityEngine;

public class FanModel : ItemModel {
	public FanModel(CellModel cellModel) {
		this.position = cellModel.pos;
	}
}
