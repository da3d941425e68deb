/*
 * Defines shared gameplay enums and two plain data structs: bomb, combo and explosion kinds,
 * element colours, cell and grid layer kinds, comparison operators, and a grid-placed item.
 * Several enums give one value two names. A switch can list only one of them, and ToString may
 * return either.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public enum AccumulateBombType
{
	None = 0,
	Horizon = 1,
	Square = 2,
	Color = 3,
}

[Serializable]
public enum AdditionType
{
	None = 0,
	IceLayer = 1,
	Honey = 2,
	Cloud = 3,
	Tiles = 4,
	RedCarpet = 5,
	// Targets name these additions so: jelly tiles counted by their layers, the carpet that red carpet rolls lay.
	DoubleJelly = Tiles,
	RedCarpetRolls = RedCarpet,
}

public enum BombPriority
{
	Color = 1,
	Cross = 2,
	Straight = 3,
	Square = 4,
}

/// <summary>
/// As a struct it is copied on assignment and on return, so setting a field on a copy taken from a
/// list or dictionary leaves the stored value unchanged.
/// </summary>
public struct CachedTargetInfo
{
	public bool canvasOrGroupIsAdded;
	public bool isUI;
	public bool canvasIOrGroupsActive;
	public GraphicRaycaster graphicsRaycaster;
	public MTGraphicRaycaster graphicsRaycasterAdded;
	public bool graphicsRaycasterEnalble;
	public bool overrideSorting;
	public string sortingLayerName;
	public int sortingOrder;
	public Vector3 posChanged;
}

public enum CellReceiveMode
{
	/// <summary>
	/// Forbidden is -1, so a zeroed field of this type reads as Allowable, not Forbidden.
	/// </summary>
	Forbidden = -1,
	Allowable = 0,
	Waiting = 1,
}

[Serializable]
public struct CollectionItem
{
	public int row;
	public int col;
	public int rowSpan;
	public int colSpan;
	public int type;
}

[Serializable]
public enum CompareType
{
	Equal = 0,
	NotEqual = 1,
	Less = 2,
	LessEqual = 3,
	Greater = 4,
	GreaterEqual = 5,
}

public enum ComplexType
{
	None = 0,
	DyeBomb = 1,
	ColorBomb = 2,
	SquareBomb = 3,
	HorizontalBomb = 4,
	VerticalBomb = 5,
	Fish = 6,
	CrossBomb = 7,
}

[Serializable]
public enum ElementColor
{
	None = 0,
	Red = 1,
	Blue = 2,
	Green = 3,
	Yellow = 4,
	Purple = 5,
	Brown = 6,
	Pink = 7,
	MagicMirror = 8,
	AlternaterColor = 9,
	MushroomColor = 10,
	Popcorn = 11,
	// Bounds: the plain colours are the ones below these.
	Grey = MagicMirror,
	Rainbow = MagicMirror,
	Random = MagicMirror,
	Color8 = MagicMirror,
	/// <summary>
	/// ANY, Waiting and Color continue at 12 after Popcorn's 11, so they fall outside the
	/// MagicMirror aliases above.
	/// </summary>
	ANY = 12,
	Waiting = 13,
	Color = 14,
}

public enum ElementCombo
{
	/// <summary>
	/// Fish shares 2 with Normal, and Dye shares 32 with Color, so neither pair can be told apart
	/// at run time.
	/// </summary>
	None = -1,
	Invalid = 0,
	Bomb = 1,
	Normal = 2,
	Fish = 2,
	Square = 4,
	Striped = 8,
	Cross = 16,
	Color = 32,
	Dye = 32,
}

public enum ElimPianoState
{
	None = 0,
	Stable = 1,
	BoomStart = 2,
	BoomFinish = 3,
	Elim = 4,
}

public enum EliminateResult
{
	None = 0,
	CollectionCollect = 1,
	ObstacleBreak = 2,
	JamSpread = 3,
	CottonCandyCollect = 4,
	FlyMobCollect = 5,
	TargetElementCollect = 6,
	MusicNoteMove = 7,
}

public enum ExplodeType
{
	None = 0,
	Horizontal = 1,
	Vertical = 2,
	Square = 3,
	Color = 4,
	Dye = 6,
	Cross = 7,
	Striped_Striped = 12,
	Square_Striped = 20,
	Square_Square = 24,
	Cross_Cross = 25,
	Cross_Square = 26,
	Color_Striped = 36,
	Color_Square = 40,
	Color_Color = 48,
	Dye_Striped = 68,
	Dye_Square = 72,
	Dye_Color = 80,
	Dye_Dye = 96,
}

public enum GiftType
{
	None = 0,
	Item = 1,
	Bobm = 2,
	Fish = 3,
}

public enum GridHolderType
{
	/// <summary>
	/// Members start at 1, so a zeroed field holds 0, which has no name here.
	/// </summary>
	Tiles = 1,
	Conveyors = 2,
	DyeRug = 3,
	Road = 4,
	Jams = 5,
	Addition = 6,
	RedCarpet = 7,
	Elements = 8,
	Foams = 9,
	Obstacles = 10,
	Locks = 11,
	Borders = 12,
	Guides = 13,
	OutElements = 14,
	Planks = 15,
	GridEffects = 16,
	Curtains = 17,
}

public enum HoneyJarType
{
	None = 0,
	Horizontal = 1,
	Vertical = 2,
}
