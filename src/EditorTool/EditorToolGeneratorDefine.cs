/*
 * Editor ids for level generators, their spawn direction and the camera direction. Element ids
 * fall into three groups: 1–9, 99–106, and 10000 upward, where the last group splits Bomb into
 * specific kinds. Each enum uses 0 for None.
 */
using UnityEngine;

namespace EditorTool
{
	// 生成器类型
	public enum GeneratorElementType
	{
		None = 0,
		Jelly = 1,
		Bomb = 2,
		CupCake = 3,
		Waffle = 4,
		HoneyJar = 5,
		MusicNote = 6,
		JamJar = 7,
		PopcornBucket = 8,
		BubbleNozzle = 9,
		
        FireWork = 99,
        Gift = 101,
        Fish = 102,
        Bottle = 103,
		BearBobble = 104,
		FlyMob = 105,
		Mob = 106,
        
		// 将炸弹拆分为具体的定义,用于编辑器的使用
		Bomb_Horizontal = 10000,
		Bomb_Vertical = 10001,
		Bomb_Square = 10002,
		Bomb_Color = 10003,
		Bomb_Dye = 10004,
		Bomb_Cross = 10005,
	}

	// 生成器方向
	public enum GeneratorDirection
	{
		None = 0,
		Up = 1,
		Down = 2,
		Left = 3,
		Right = 4
	}
	
	// 镜头方向
	public enum CameraDirection
	{
		None = 0,
		Up = 1,
		Down = 2,
		Left = 3,
		Right = 4,
		LeftUp = 5,
		RightUp = 6,
		LeftDown = 7,
		RightDown = 8,
	}
}
