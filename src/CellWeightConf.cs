/*
 * Ten consecutive integer weight keys, numbered from zero in order.
 */
using UnityEngine;


public enum CellWeightConf{
	AdditionWeight = 0,
	Obstacle ,
	RequireWeight,
	BombWeight,
	FishWeight,
	BottleWeight,
	WaffleWeight,
	CupCakeWeight,
	GiftWeight,
	BearBobbleDirectionWeight,
}
