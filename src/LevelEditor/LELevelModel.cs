/*
 * Keeps one match-board level in the editor as a JSON tree: the level object, its seeds list, one
 * seed at a time as a working clone, and that seed's first grid parsed into an LEGridModel. Init
 * loads default or given data and calls EditSeed, which clones the chosen seed entry and feeds its
 * first grid to the grid model between the GridInitStart and GridInitEnd events. Accessors then
 * read and write level-wide keys on _data and seed-wide keys on the clone. Save writes the grid
 * back, raises GridSaved, rebuilds random-collection presets when they no longer fit, copies the
 * clone into the seeds list and then rewrites the first target from the grid's collections. Static
 * helpers read raw level data without an instance, to derive the play pattern, tags, color counts
 * and the error texts for editing and testing.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

namespace LevelEditor
{
	// 编辑关卡数据模型
	public class LELevelModel
	{
		#region 常量

		// 默认新关卡数据
		public const string DEFAULT_NEW_LEVEL_DATA =
		@"{
		    ""id"": 0,
		    ""moves"": 20,
		    ""starScores"": [1000, 2000, 3000],
		    ""targets"": [
		        {""type"": 3, ""subType"": 1, ""color"": 1, ""num"": 20}
		    ],
		    ""seeds"": [
		        {
		            ""id"": 0,
		            ""grids"": [
		                {
		                    ""id"": 1,
		                    ""startRow"": 0,
		                    ""startCol"": 0,
		                    ""rowSpan"": 9,
		                    ""colSpan"": 12,
		                    ""cells"": [
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1}
		                    ]
		                }
		            ],
		            ""itemGeneratorManager"": {
		                ""UseNewMethod"": true,
		                ""itemGenerators"": [{""generatorID"": 1, ""geneConditionDefault"": []}],
		                ""weightedItems"": [
		                    {""element"": {""type"": 1, ""color"": 1}, ""weight"": 1000},
		                    {""element"": {""type"": 1, ""color"": 2}, ""weight"": 1000},
							{""element"": {""type"": 1, ""color"": 3}, ""weight"": 1000},
							{""element"": {""type"": 1, ""color"": 4}, ""weight"": 1000},
							{""element"": {""type"": 1, ""color"": 5}, ""weight"": 1000},
							{""element"": {""type"": 1, ""color"": 6}, ""weight"": 1000}
		                ]
		            }
		        }
		    ]
		}";

		// 基础色子颜色
		public static readonly ElementColor[] COLOR_TABLE_BASE = new ElementColor[]
		{
			ElementColor.Red, ElementColor.Blue, ElementColor.Green, ElementColor.Yellow, ElementColor.Purple, ElementColor.Brown, ElementColor.Pink
		};

		// 可用的色子
		public static readonly ElementColor[] COLOR_TABLE = new ElementColor[]
		{
			ElementColor.Red, ElementColor.Blue, ElementColor.Green, ElementColor.Yellow, ElementColor.Purple, ElementColor.Brown, ElementColor.Pink, ElementColor.MagicMirror
		};

		#endregion

		#region 委托

		/// <summary>
		/// Signature shared by the three grid events; GridInitStart is raised with null, while
		/// GridInitEnd and GridSaved receive the current grid model.
		/// </summary>
		public delegate void OnGridAction(LEGridModel gridModel);

		/// <summary>
		/// Raised in EditSeed after the seed clone is taken and before the grid model re-reads its
		/// data.
		/// </summary>
		public event OnGridAction GridInitStart;
		/// <summary>
		/// Raised in EditSeed once the grid model has finished reading the new seed's first grid.
		/// </summary>
		public event OnGridAction GridInitEnd;
		/// <summary>
		/// Raised in SaveSeed after the grid model saves, and before the collection check and
		/// before the seed clone is copied back into the seeds list.
		/// </summary>
		public event OnGridAction GridSaved;

		#endregion

		#region 成员变量

		// 关卡id
		private int _id;
		// 数据
		private MTJSONObject _data;
		/// <summary>
		/// Taken from the seeds entry of _data at Init; DeleteSeed, AsSeed and SaveSeed add,
		/// replace and remove seed entries only through this list.
		/// </summary>
		private List<MTJSONObject> _seedDataList;

		// 种子id
		private int _seedId;
		// 种子数据
		private MTJSONObject _seedData;

		// 棋盘数据
		private LEGridModel _grid;

		#endregion

		#region 属性

		// 关卡id
		public int id
		{
			get { return _id; }
		}

		// 关卡数据
		public MTJSONObject data
		{
			get { return _data; }
		}

		// 玩法模式
		public LELevelPattern pattern
		{
			// Recomputed from the targets on every read and never cached, so SetTargets can
			// compare the value before and after its edit.
			get { return GetLevelPattern(_data); }
		}

		/// <summary>
		/// Level-wide free text stored under the diff key; reading a level without that key gives
		/// an empty string.
		/// </summary>
		public string diffContent
		{
			get
			{
				return _data.GetString("diff", string.Empty);
			}

			set
			{
				// Null or empty text removes the key, so a later read gives the empty-string
				// default.
				if (!string.IsNullOrEmpty(value))
				{
					_data.Set("diff", value, true);
				}
				else
				{
					_data.Remove("diff");
				}
			}
		}

		// 种子id
		public int seedId
		{
			get { return _seedId; }
		}

		// 种子数据
		public MTJSONObject seedData
		{
			get { return _seedData; }
		}

		// 棋盘数据
		public MTJSONObject gridData
		{
			// Goes through the grid model, so reading it before Init, or after Reset, dereferences
			// a null _grid.
			get { return _grid.data; }
		}

		public LEGridModel grid
		{
			get { return _grid; }
		}

		// 数据是否有效
		public bool isValid
		{
			// Reset sets the id to 0, so a fresh or cleared model is invalid; Init with an id of 0
			// or below also leaves it invalid, and EditSeed then refuses every seed.
			get { return _id > 0; }
		}

		// 种子数据是否有效
		public bool isValidSeed
		{
			// Reset sets -1, which no seed id can equal, so the next EditSeed always reloads.
			get { return _seedId >= 0; }
		}

		#endregion

		#region 静态公有函数

		// 组装Json数组字符串
		public static string JoinMTJSONList(MTJSONObject list, string separator = ",", string def = "")
		{
			// A null list or separator gives the fallback; a value that is not a list is returned
			// as its own text.
			if (list == null || separator == null)
			{
				return def;
			}

			if (!list.isList)
			{
				return list.ToString();
			}

			// An empty list also gives the fallback, so a missing and an empty list read the same.
			if (list.count == 0)
			{
				return def;
			}

			// Example: the list [3, 5, 8] with the default separator gives "3,5,8"; no separator
			// follows the last item.
			var sb = new StringBuilder();
			for (int i = 0, c = list.count; i < c; ++i)
			{
				sb.Append(list[i].ToString());
				if (i < c - 1)
				{
					sb.Append(separator);
				}
			}
			return sb.ToString();
		}

		// 分解整数字符串到Json数组
		public static MTJSONObject SplitIntsStringToMTJSONList(string intsStr, string separator = ",", MTJSONObject list = null)
		{
			// A passed list is cleared and filled in place so the caller's object keeps its
			// identity; anything else gets a new list.
			if (list == null || !list.isList)
			{
				list = MTJSONObject.CreateList();
			}
			else
			{
				list.list.Clear();
			}

			if (!string.IsNullOrEmpty(intsStr))
			{
				string[] ss = null;
				// One-character separators use the char overload; longer ones split on the whole
				// string.
				if (separator.Length == 1)
				{
					ss = intsStr.Split(separator[0]);
				}
				else
				{
					ss = intsStr.Split(new string[1]{ separator }, StringSplitOptions.None);
				}

				for (int i = 0, c = ss.Length; i < c; ++i)
				{
					int n = 0;
					// TryParse leaves 0 on failure, so each token that does not parse becomes 0:
					// "3, x,5" gives [3, 0, 5] and "1,,2" gives [1, 0, 2].
					int.TryParse(ss[i].Trim(), out n);
					list.Add(n);
				}
			}
			return list;
		}

		public static void UpdateLevelData(MTJSONObject levelData)
		{
			// A level without dataVersion counts as version 1, and each pass of the loop handles
			// one step up from version i to version i+1.
			int dataVersion = levelData.GetInt("dataVersion", 1);
			for (int i = dataVersion; i < GameConfig.CONF_DATA_VERSION; ++i)
			{
				switch (i)
				{
					case 2: 
					break;
				case 1:
					break;
				}
			}
			// The version is stamped even when the stored one was higher, so CanEdit has to see
			// the data before Init(data) calls this.
			levelData.Set("dataVersion", GameConfig.CONF_DATA_VERSION, true);
		}

		// 更新预设标签
		public static string UpdatePredefTags(MTJSONObject levelData, MTJSONObject metaData)
		{
			// Tag order is author, lower-case pattern, color count, the optional seed tag, then
			// item names; a single-seed Paint level with six drop colors and walls gives
			// "author,paint,6color,wall" with the real author name first.
			var tags = new List<string>();

			// 作者
			tags.Add(metaData["currAuthor"].s);

			// 关卡玩法
			tags.Add(GetLevelPattern(levelData).ToString().ToLower());

			// 色子数
			tags.Add(GetDropColorCount(levelData) + "color");

			// 单/多种子
			if (HasMultiSeed(levelData))
			{
				tags.Add("seed");
			}

			// 物品类型
			tags.AddRange(GetUsedItemNames(levelData));

			// 解析tags
			var result = string.Join(",", tags.ToArray());
			// The joined text is written into the meta data and also returned to the caller.
			metaData.Set("predefTags", result, true);
			return result;
		}

		// 目标是否在指定物品
		public static bool HasTargetAt(MTJSONObject targetsData, int index, ItemType type, int subtype = -1, int color = -1)
		{
			// A missing entry at the index gives false; a subtype or color of -1 matches anything,
			// and a missing subType or color key counts as 0.
			MTJSONObject data = targetsData[index];
			if (data != null)
			{
				// Example: the entry {type 3, subType 1, color 1} asked with color 2 fails here on
				// color, even when type and subtype match.
				if (type != (ItemType)data["type"].i)
				{
					return false;
				}

				if (subtype != -1 && subtype != data.GetInt("subType", 0))
				{
					return false;
				}

				if (color != -1 && color != data.GetInt("color", 0))
				{
					return false;
				}

				return true;
			}
			return false;
		}

		// 目标是否含有指定物品
		public static bool HasTarget(MTJSONObject targetsData, ItemType type, int subtype = -1, int color = -1)
		{
			// Stops at the first entry that matches.
			for (int i = 0, length = targetsData.count; i < length; ++i)
			{
				if (HasTargetAt(targetsData, i, type, subtype, color))
				{
					return true;
				}
			}
			return false;
		}

		// 统计目标中含有的指定物品数量
		public static int CountTarget(MTJSONObject targetsData, ItemType type, int subtype = -1, int color = -1)
		{
			// Counts every matching entry, so two targets of the same kind give 2.
			int result = 0;
			for (int i = 0, length = targetsData.count; i < length; ++i)
			{
				if (HasTargetAt(targetsData, i, type, subtype, color))
				{
					++result;
				}
			}
			return result;
		}

		// 获取玩法
		public static LELevelPattern GetLevelPattern(MTJSONObject levelData)
		{
			// Only the first target decides the pattern; with no targets or no first entry the
			// type stays None and the result is Paint.
			var t = ItemType.None;
			int st = 0;

			if (levelData["targets"] != null)
			{
				MTJSONObject target = levelData["targets"][0];
				if (target != null)
				{
					t = (ItemType)target["type"].i;
					st = target.GetInt("subType", 0);
				}
			}

			switch (t)
			{
				// 收集
				case ItemType.Collection:
					// The specific book patterns apply only when exactly one target is a
					// collection; two collection targets, or an unlisted subtype, give plain Book.
					if (CountTarget(levelData["targets"], ItemType.Collection) == 1)
					{
						switch ((CollectionType)st)
						{
							case CollectionType.Antique: return LELevelPattern.Book_Antique;
							case CollectionType.Mice: return LELevelPattern.Book_Mice;
							case CollectionType.ToyUnicorn: return LELevelPattern.Book_ToyUnicorn;
						}
					}
					return LELevelPattern.Book;

					// 元素
				case ItemType.Element:
					// Element targets other than AntiqueBox and Lampe leave the switch and fall
					// through to Paint.
					switch ((ElementType)st)
					{
						case ElementType.AntiqueBox: return LELevelPattern.Teddy;
						case ElementType.Lampe: return LELevelPattern.Lights;
					}
					break;
			}
			return LELevelPattern.Paint;
		}

		// 获取玩法对应的绘画颜色
		public static Color GetLevelPatternColor(LELevelPattern levelPattern)
		{
			// Fixed editor color for each pattern; Paint and any pattern not listed share the last
			// color.
			switch (levelPattern)
			{
				case LELevelPattern.Book:
					return new Color32(252, 40, 2, 255);
				case LELevelPattern.Book_Antique:
					return new Color32(246, 157, 102, 255);
				case LELevelPattern.Book_Mice:
					return new Color32(227, 230, 223, 255);
				case LELevelPattern.Book_ToyUnicorn:
					return new Color32(59, 218, 176, 255);
				case LELevelPattern.Teddy:
					return new Color32(255, 204, 255, 255);
				case LELevelPattern.Lights:
					return new Color32(102, 255, 0, 255);
				case LELevelPattern.Paint:
				default:
					return new Color32(153, 204, 255, 255);
			}
		}

		// 统计色子数
		public static int GetDropColorCount(MTJSONObject levelData)
		{
			// Counts only the first seed's weighted items that are Jelly and neither Popcorn nor
			// MagicMirror; each qualifying entry counts once, so two entries of the same color
			// count as two.
			int result = 0;
			MTJSONObject weightedItems = levelData["seeds"][0]["itemGeneratorManager"]["weightedItems"];
			if (weightedItems != null)
			{
				for (int i = 0, c = weightedItems.count; i < c; ++i)
				{
					MTJSONObject item = weightedItems[i];
					if (item["element"] != null)
					{
						var et = (ElementType)item["element"]["type"].i;
						var ec = (ElementColor)item["element"].GetInt("color", 0);
						if (et == ElementType.Jelly && ec != ElementColor.Popcorn && ec != ElementColor.MagicMirror)
						{
							++result;
						}
					}
				}
			}
			return result;
		}

		// 是否含有多个种子配置
		public static bool HasMultiSeed(MTJSONObject levelData)
		{
			// More than one entry in the seeds list gives true.
			return levelData["seeds"].count > 1;
		}

		// 统计使用的物品
		public static string[] GetUsedItemNames(MTJSONObject levelData)
		{
			// flags is a bit set with one bit per name, so each name is added once, in the order
			// it is first met; only the first grid of the first seed is scanned.
			var result = new List<string>();
			int flags = 0;
			int t = -1;

			MTJSONObject gridData = levelData["seeds"][0]["grids"][0];
			// Bit 0 marks walls, taken from a non-empty borders list on the grid rather than from
			// the cells.
			if (gridData["borders"] != null && gridData["borders"].count > 0)
			{
				t = 0;
				if ((1 << t & flags) == 0)
				{
					result.Add("wall");
					flags |= (1 << t);
				}
			}

			List<MTJSONObject> cellsData = gridData["cells"].list;
			for (int i = 0, c = cellsData.Count; i < c; ++i)
			{
				MTJSONObject cellData = cellsData[i];
				// Null cells are holes in the board and are skipped.
				if (cellData == null)
				{
					continue;
				}

				MTJSONObject obstacleData = cellData["obstacle"];
				if (obstacleData != null)
				{
					var ot = (ObstacleType)obstacleData["type"].i;
					string s = null;
					// Pretzel uses bit 1 and chain bit 2; other obstacle types leave s null and
					// add nothing.
					switch (ot)
					{
						case ObstacleType.Pretzel: s = "pretzel"; t = 1; break;
						case ObstacleType.Chain: s = "chain"; t = 2; break;
					}
					if (s != null && ((1 << t) & flags) == 0)
					{
						result.Add(s);
						flags |= (1 << t);
					}
				}

				MTJSONObject elementData = cellData["element"];
				if (elementData != null)
				{
					var et = (ElementType)elementData["type"].i;
					string s = null;
					switch (et)
					{
						// Jelly is named only when its color is MagicMirror, on bit 3; ordinary
						// colored jellies add nothing.
						case ElementType.Jelly:
							var ec = (ElementColor)elementData.GetInt("color", 0);
							if (ec == ElementColor.MagicMirror)
							{
								s = "magic mirror"; t = 3;
							}
							break;
						case ElementType.Waffle: s = "waffle"; t = 4; break;
						case ElementType.CupCake: s = "cupcake"; t = 5; break;
						case ElementType.Button: s = "flower"; t = 6; break;
						case ElementType.CottonCandy: s = "cotton candy"; t = 7; break;
						case ElementType.PopcornBucket: s = "popcorn bucket"; t = 8; break;
						case ElementType.FireWork: s = "pp-bird"; t = 9; break;
						case ElementType.MiceBox: t = 10; break;
					}
					// The name is added only when its bit is still clear, and the bit is then set
					// to block repeats.
					if (s != null && ((1 << t) & flags) == 0)
					{
						result.Add(s);
						flags |= (1 << t);
					}
				}

				// Conveyor, teleporter and dye rug use bits 10, 11 and 12 and are detected by the
				// mere presence of their key on the cell.
				if (cellData["conveyor"] != null)
				{
					t = 10;
					if ((1 << t & flags) == 0)
					{
						result.Add("conveyor");
						flags |= (1 << t);
					}
				}

				if (cellData["teleId"] != null)
				{
					t = 11;
					if ((1 << t & flags) == 0)
					{
						result.Add("teleporter");
						flags |= (1 << t);
					}
				}

				if (cellData["dyeRug"] != null)
				{
					t = 12;
					if ((1 << t & flags) == 0)
					{
						result.Add("dye rug");
						flags |= (1 << t);
					}
				}
			}
			return result.ToArray();
		}

		// 获取关卡id
		public static int GetLevelId(MTJSONObject levelData)
		{
			// Null data reads as id 0, which isValid treats as no level.
			if (levelData != null)
			{
				return levelData.GetInt("id", 0);
			}
			return 0;
		}

		// 设置关卡id
		public static void SetLevelId(MTJSONObject levelData, int levelId)
		{
			if (levelData != null)
			{
				levelData.Set("id", levelId, true);
			}
		}

		// 获取移动次数
		public static int GetLevelMoves(MTJSONObject levelData)
		{
			if (levelData != null)
			{
				return levelData.GetInt("moves", 0);
			}
			return 0;
		}

		// 设置移动次数
		public static void SetLevelMoves(MTJSONObject levelData, int levelMoves)
		{
			if (levelData != null)
			{
				levelData.Set("moves", levelMoves, true);
			}
		}

		// 获取所有种子id
		public static int[] GetAllSeedIds(MTJSONObject levelData)
		{
			// Gives null when there is no data or no seeds list, unlike the instance method, which
			// gives an empty array.
			int[] result = null;
			if (levelData != null && levelData["seeds"] != null)
			{
				List<MTJSONObject> seedsData = levelData["seeds"].list;
				result = new int[seedsData.Count];
				for (int i = 0, c = seedsData.Count; i < c; ++i)
				{
					result[i] = seedsData[i]["id"].i;
				}
			}
			return result;
		}

		// 获取差异化内容
		public static string GetDiffContent(MTJSONObject levelData)
		{
			// Null data reads the same as a level with no diff text.
			if (levelData != null)
			{
				return levelData.GetString("diff", string.Empty);
			}
			return string.Empty;
		}

		// 是否能编辑
		public static string CanEdit(MTJSONObject levelData)
		{
			// Gives null when the level can be edited, otherwise numbered lines; a data version of
			// 5 with an editor version of 3 gives "1. Data version(5) > Editor version(3)" plus a
			// line break.
			var errors = new List<string>();

			int dataVersion = levelData.GetInt("dataVersion", 1);
			if (dataVersion > GameConfig.CONF_DATA_VERSION)
			{
				errors.Add(string.Format("Data version({0}) > Editor version({1})", dataVersion, GameConfig.CONF_DATA_VERSION));
			}

			if (errors.Count > 0)
			{
				var sb = new StringBuilder();
				for (int i = 0, l = errors.Count; i < l; ++i)
				{
					sb.Append((i + 1) + ". " + errors[i] + "\n");
				}
				return sb.ToString();
			}
			return null;
		}

		// 是否能测试
		public static string CanTest(MTJSONObject levelData, int seedId = 0)
		{
			// Collects every problem instead of stopping at the first; null means the seed passes
			// and any text is the numbered list of errors.
			var errors = new List<string>();

			// 步数为0
			if (levelData.GetInt("moves", 0) <= 0)
			{
				errors.Add("The moves must be greater than 0.");
			}

			MTJSONObject targetsData = levelData["targets"];
			if (targetsData == null || targetsData.count <= 0)
			{
				errors.Add("The target list should not be empty.");
			}

			// 如果没有找到种子，则退出
			List<MTJSONObject> seedsData = levelData["seeds"].list;
			MTJSONObject seedData = null;
			// The seed is found by its id field, not by its position in the list.
			for (int i = 0, length = seedsData.Count; i < length; ++i)
			{
				if (seedId == seedsData[i]["id"].i)
				{
					seedData = seedsData[i];
					break;
				}
			}
			if (seedData == null)
			{
				errors.Add(string.Format("Seed({0}) data is missing.", seedId));
			}
			else
			{
				// Only the first grid is checked; cells are stored row by row, so with colSpan 12
				// the cell at index 30 is row 2, column 6.
				MTJSONObject gridData = seedData["grids"][0];
				var colSpan = gridData["colSpan"].i;

				List<MTJSONObject> cellsData = gridData["cells"].list;
				// Stays null when the seed has no generator list, so any cell naming a generator
				// then reports it as undefined.
				List<int> generatorIds = null;
				var conveyorInIds = new HashSet<int>();
				var conveyorOutIds = new HashSet<int>();
				var camerIds = new HashSet<int>();
				var moveToCamerIds = new List<int>();

				// A missing UseNewMethod means the old layout: ids come from seed.generators[].id,
				// otherwise from itemGeneratorManager.itemGenerators[].generatorID.
				bool oldGen = !seedData["itemGeneratorManager"].GetBool("UseNewMethod", false);
				if (oldGen)
				{
					MTJSONObject generatorsData = seedData["generators"];
					if (generatorsData != null)
					{
						generatorIds = new List<int>(generatorsData.count);
						for (int i = 0, length = generatorsData.count; i < length; ++i)
						{
							generatorIds.Add(generatorsData[i]["id"].i);
						}
					}
				}
				else
				{
					MTJSONObject generatorsData = seedData["itemGeneratorManager"]["itemGenerators"];
					if (generatorsData != null)
					{
						generatorIds = new List<int>(generatorsData.count);
						for (int i = 0, length = generatorsData.count; i < length; ++i)
						{
							generatorIds.Add(generatorsData[i]["generatorID"].i);
						}
					}
				}

				for (int i = 0, length = cellsData.Count; i < length; ++i)
				{
					MTJSONObject cellData = cellsData[i];
					if (cellData == null)
					{
						continue;
					}

					var r = i / colSpan;
					var c = i % colSpan;

					// Camera target ids must be above 0 and are gathered for the reference checks
					// after the loop.
					if (cellData["cameraTarget"] != null)
					{
						var ct = cellData["cameraTarget"].i;
						if(ct > 0)
						{
							camerIds.Add(ct);
						}
						else
						{
							errors.Add(string.Format("Invalid camera ID({0}) at cell({1}, {2}). It must be greater than 0.", ct, r, c));
						}
					}

					// Move-to ids are kept and checked after the loop, because the camera they
					// name may sit in a later cell.
					if (cellData["cameraMoveToId"] != null)
					{
						moveToCamerIds.Add(cellData["cameraMoveToId"].i);
					}

					if (cellData["generatorId"] != null)
					{
						int gid = cellData["generatorId"].i;
						if (generatorIds == null || !generatorIds.Contains(gid))
						{
							errors.Add(string.Format("Undefined generator ID({0}) at cell({1}, {2}).", gid, r, c));
						}
					}

					// A conveyor cell with teleInId above 0 starts at a teleport entry whose id
					// must be unique; otherwise it must hand off to the neighbour in its
					// outDirection.
					if (cellData["conveyor"] != null)
					{
						MTJSONObject conveyorData = cellData["conveyor"];
						int teleInId = conveyorData.GetInt("teleInId", 0);
						if (teleInId > 0)
						{
							if (conveyorInIds.Contains(teleInId))
							{
								errors.Add(string.Format("Duplicate conveyor In ID({0}) at cell({1}, {2}).", teleInId, r, c));
							}
							else
							{
								conveyorInIds.Add(teleInId);
							}
						}
						else
						{
							// The offset's x is a column step and y a row step; at row 2, column 3
							// with offset (1, 0) the neighbour is row 2, column 4, flat index
							// 2*12+4 = 28 when colSpan is 12.
							var offset = DirectionUtil.dirToV2((Direction)conveyorData.GetInt("outDirection", 0));
							var r1 = r + (int)offset.y;
							var c1 = c + (int)offset.x;
							var index1 = r1 * colSpan + c1;
							MTJSONObject cellData1 = null;
							if (index1 >= 0 && index1 < cellsData.Count)
							{
								cellData1 = cellsData[index1];
							}

							// Rejects a diagonal step, a zero step that points back at the same
							// cell, a missing or non-conveyor neighbour, a neighbour that is
							// itself a teleport exit, and a neighbour whose inDirection differs
							// from this outDirection.
							if ((r1 != r && c1 != c) || cellData1 == cellData || cellData1 == null || cellData1["conveyor"] == null ||
								cellData1["conveyor"].GetInt("teleOutId", 0) > 0 || cellData1["conveyor"].GetInt("inDirection", 0) != conveyorData.GetInt("outDirection", 0))
							{
								errors.Add(string.Format("Invalid conveyor node at cell({0}, {1}).", r, c));
							}
						}

						// The mirror of the check above: with no unique teleOutId the cell must be
						// fed by the neighbour behind its inDirection, so the offset is subtracted
						// here.
						int teleOutId = conveyorData.GetInt("teleOutId", 0);
						if (teleOutId > 0)
						{
							if (conveyorOutIds.Contains(teleOutId))
							{
								errors.Add(string.Format("Duplicate conveyor Out ID({0}) at cell({1}, {2}).", teleOutId, r, c));
							}
							else
							{
								conveyorOutIds.Add(teleOutId);
							}
						}
						else
						{
							var offset = DirectionUtil.dirToV2((Direction)conveyorData.GetInt("inDirection", 0));
							var r1 = r - (int)offset.y;
							var c1 = c - (int)offset.x;
							var index1 = r1 * colSpan + c1;
							MTJSONObject cellData1 = null;
							if (index1 >= 0 && index1 < cellsData.Count)
							{
								cellData1 = cellsData[index1];
							}
							// The feeding neighbour must not be a teleport entry and its
							// outDirection must equal this cell's inDirection.
							if ((r1 != r && c1 != c) || cellData1 == cellData || cellData1 == null || cellData1["conveyor"] == null ||
								cellData1["conveyor"].GetInt("teleInId", 0) > 0 || cellData1["conveyor"].GetInt("outDirection", 0) != conveyorData.GetInt("inDirection", 0))
							{
								errors.Add(string.Format("Invalid conveyor node at cell({0}, {1}).", r, c));
							}
						}
					}

					// An Antique collection needs an AntiqueBox element in the same cell.
					if (cellData["collection"] != null)
					{
						MTJSONObject collectionData = cellData["collection"];
						var ct = collectionData.GetInt("type", 0);
						if (ct == (int)CollectionType.Antique)
						{
							if (cellData["element"] == null || cellData["element"].GetInt("type", 0) != (int)ElementType.AntiqueBox)
							{
								errors.Add(string.Format("Antique has no box at cell({0}, {1}).", r, c));
							}
						}
					}
				}

				// Every move-to id must name a camera target found on the board.
				for (int i = 0, length = moveToCamerIds.Count; i < length; ++i)
				{
					if (!camerIds.Contains(moveToCamerIds[i]))
					{
						errors.Add(string.Format("The camera id({0}) that move to does not exsit.", moveToCamerIds[i]));
					}
				}

				// The preview path is a list of ids joined with '|', and the sign is ignored; with
				// cameras {3, 5} the path "3|-5|7" reports "7", and a token that does not parse
				// becomes 0, which is never a valid id.
				if (gridData["cameraMoveSequenceLevelBegin"] != null)
				{
					var keys = gridData["cameraMoveSequenceLevelBegin"].s.Split('|');
					var keys1 = new StringBuilder();
					for (int i = 0, length = keys.Length; i < length; ++i)
					{
						int k = 0;
						int.TryParse(keys[i], out k);
						if (!camerIds.Contains(Mathf.Abs(k)))
						{
							keys1.Append(k + "|");
						}
					}
					if (keys1.Length > 0)
					{
						// Drops the trailing separator before the ids go into the message.
						keys1.Remove(keys1.Length - 1, 1);
						errors.Add(string.Format("The camera preview path has some invalid ids({0}).", keys1.ToString()));
					}
				}

				// 检查最终的联系计数
				foreach (int inId in conveyorInIds)
				{
					// Teleport entry and exit ids must pair up: every entry id needs an exit with
					// the same id, and the loop below checks the reverse.
					if (!conveyorOutIds.Contains(inId))
					{
						errors.Add(string.Format("Can not find conveyor with out id({0}).", inId));
					}
				}

				foreach (int outId in conveyorOutIds)
				{
					if (!conveyorInIds.Contains(outId))
					{
						errors.Add(string.Format("Can not find conveyor with in id({0}).", outId));
					}
				}

				// 随机collection
				if (seedData["collR"] != null)
				{
					// The counts in collR are summed and presetCollR must hold one row and one
					// column per collection; collR {A:2, B:1} needs 3 placements, so presetCollR
					// must have 6 entries.
					var collNum = 0;
					foreach (var item in seedData["collR"].dict)
					{
						collNum += item.Value.i;
					}

					if (seedData["presetCollR"] == null || seedData["presetCollR"].count != collNum*2)
					{
						errors.Add("Random collections failed.");
					}
				}
			}

			// Same numbered, line-per-error format as CanEdit.
			if (errors.Count > 0)
			{
				var sb = new StringBuilder();
				for (int i = 0, l = errors.Count; i < l; ++i)
				{
					sb.Append((i + 1) + ". " + errors[i] + "\n");
				}
				return sb.ToString();
			}
			return null;
		}
		#endregion

		#region 成员函数

		// 保存数据
		public void Save()
		{
			// The seed is saved first so that CheckTargetsOnSave reads the presetCollR just
			// rebuilt on the working clone.
			SaveSeed();
			CheckTargetsOnSave();
		}

		// 重置数据
		public void Reset()
		{
			// Clears all state; afterwards isValid and isValidSeed are false and grid-based
			// accessors cannot be used until Init.
			_id = 0;
			_data = null;

			_seedId = -1;
			_seedData = null;

			_grid = null;
		}

		// 初始化
		public void Init(int id)
		{
			// Reset leaves the seed id at -1, so the EditSeed(0) below is never skipped by its
			// same-seed shortcut.
			Reset();

			_id = id;
			_grid = new LEGridModel();

			// Each new level starts from the default JSON, stamped with the editor's data version
			// and the given id.
			_data = MTJSON.Deserialize(DEFAULT_NEW_LEVEL_DATA, true);
			_data.Set("dataVersion", GameConfig.CONF_DATA_VERSION, true);
			_data.Set("id", _id, true);
			_seedDataList = _data["seeds"].list;

			EditSeed(0);
		}

		// 以某个数据初始化
		public void Init(MTJSONObject data, int seed = -1)
		{
			// The passed object itself becomes _data, so edits made through this model change the
			// caller's tree; UpdateLevelData overwrites its version stamp straight away.
			Reset();

			_data = data;
			UpdateLevelData(_data);
			// An id of 0 or below leaves the model invalid, and the EditSeed call below then
			// fails.
			_id = _data["id"].i;
			_grid = new LEGridModel();
			_seedDataList = _data["seeds"].list;

			// A negative seed argument falls back to seed 0.
			EditSeed(seed >= 0 ? seed : 0);
		}

		// 获取种子id
		public int[] GetAllSeedIds()
		{
			// An invalid model gives an empty array rather than null.
			if (!isValid)
			{
				return new int[0];
			}

			var result = new int[_seedDataList.Count];
			for (int i = 0, l = _seedDataList.Count; i < l; ++i)
			{
				result[i] = _seedDataList[i]["id"].i;
			}
			return result;
		}

		// 获取新的种子id
		public int GetDefaultNewSeedId()
		{
			// Returns one past the id of the last list entry; AsSeed keeps the list in ascending
			// order, so ids [0, 2, 5] give 6 and an empty list gives 0.
			if (!isValid)
			{
				return -1;
			}

			if (_seedDataList != null && _seedDataList.Count > 0)
			{
				return _seedDataList[_seedDataList.Count - 1]["id"].i + 1;
			}
			return 0;
		}

		// 检查指定种子id是否存在
		public bool HasSeed(int seedId)
		{
			return FindSeedIndex(seedId) != -1;
		}

		// 删除种子
		public bool DeleteSeed(int seedId)
		{
			// Seed 0 can never be deleted; an id not found in the list still returns true.
			if (!isValid || seedId == 0)
			{
				return false;
			}

			int index = FindSeedIndex(seedId);
			if (index != -1)
			{
				_seedDataList.RemoveAt(index);
			}

			// When the seed being edited is deleted, editing falls back to seed 0, and the working
			// clone's unsaved changes are dropped.
			if (seedId == _seedId)
			{
				EditSeed(0);
			}
			return true;
		}

		// 编辑指定种子
		public bool EditSeed(int seedId)
		{
			// Switching does not save the current clone, so unsaved edits are lost unless Save
			// runs first, as AsSeed and AsLevel do.
			if (seedId < 0 || !isValid)
			{
				return false;
			}

			// Asking for the seed already open returns true without reloading, so this call cannot
			// be used to discard edits.
			if (_seedId == seedId)
			{
				return true;
			}

			int index = FindSeedIndex(seedId);
			if (index != -1)
			{
				_seedId = seedId;
				// Edits go to this clone and reach the seeds list only when SaveSeed copies it
				// back.
				_seedData = _seedDataList[index].Clone();

				//以下重新解析数据
				MTJSONObject gridData = _seedData["grids"][0];
				if (GridInitStart != null)
				{
					// Handlers get null here because the grid model is about to be re-initialised.
					GridInitStart(null);
				}

				_grid.Init(gridData);

				if (GridInitEnd != null)
				{
					GridInitEnd(_grid);
				}
				return true;
			}
			// An unknown id leaves the current seed and grid as they were.
			return false;
		}

		// 以新的关卡id
		public void AsLevel(int level)
		{
			// Works as save-as: the current data is saved first, then only the id inside _data
			// changes; storing the level under its new id is left to the caller.
			if (!isValid || level == id)
			{
				return;
			}

			Save();

			_id = level;
			_data.Set("id", _id, true);
		}

		// 以新的种子id
		public void AsSeed(int seed)
		{
			// Works as save-as for seeds: the current seed is saved under its old id, then the
			// clone is relabelled and a copy is stored under the new id, which also becomes the
			// seed being edited.
			if (seed < 0 || !isValid || seed == _seedId)
			{
				return;
			}

			Save();

			_seedId = seed;
			_seedData.Set("id", seed, true);
			// A separate copy goes into the list so that later edits to the working clone do not
			// reach the list before the next save.
			MTJSONObject seedData = _seedData.Clone();
			int index = FindSeedIndex(seed);
			if (index == -1)
			{
				//添加要根据小到大插入
				int insertIndex = 0;
				// seedId already equals the new id here; scanning from the end, the entry goes
				// after the last id that is smaller, so ids [0, 2, 5] with new id 3 give [0, 2, 3,
				// 5], and no smaller id means index 0.
				for (int i = _seedDataList.Count - 1; i >= 0; --i)
				{
					if (_seedDataList[i]["id"].i < seedId)
					{
						insertIndex = i + 1;
						break;
					}
				}

				// An insert position equal to the count appends instead.
				if (insertIndex < _seedDataList.Count)
				{
					_seedDataList.Insert(insertIndex, seedData);
				}
				else
				{
					_seedDataList.Add(seedData);
				}
			}
			else
			{
				// An existing seed with the new id is overwritten.
				_seedDataList[index] = seedData;
			}
		}

		// 获取星级对应的分值
		public int GetStarScore(int starNum)
		{
			// Star numbers start at 1; with scores [1000, 2000, 3000], star 2 gives 2000 and star
			// 4 gives 0.
			List<MTJSONObject> starScores = _data["starScores"].list;
			if (starNum >= 1 && starNum <= starScores.Count)
			{
				return starScores[starNum - 1].i;
			}
			return 0;
		}

		// 设置星级对应的分值
		public void SetStarScore(int starNum, int score)
		{
			List<MTJSONObject> starScores = _data["starScores"].list;
			// Only existing star slots can be changed; an out-of-range star or a score of 0 or
			// below is ignored.
			if (starNum >= 1 && starNum <= starScores.Count && score > 0)
			{
				starScores[starNum - 1] = new MTJSONObject(score);
			}
		}

		// 获取目标
		public void GetTarget(int targetNum, LELevelTarget target)
		{
			// Target numbers start at 1; an out-of-range number resets the passed target, and a
			// missing subType or color reads as 0.
			List<MTJSONObject> targetsData = _data["targets"].list;
			if (targetNum >= 1 && targetNum <= targetsData.Count)
			{
				MTJSONObject targetData = targetsData[targetNum - 1];
				target.type = (ItemType)targetData["type"].i;
				target.subtype = targetData.GetInt("subType", 0);
				target.color = (ElementColor)targetData.GetInt("color", 0);
				target.amount = targetData["num"].i;
			}
			else
			{
				target.Reset();
			}
		}

		// 设置目标
		public void SetTargets(LELevelTarget[] targets)
		{
			// The pattern before the edit is kept so the grid is told only when the edit changes
			// it.
			var pt = pattern;

			List<MTJSONObject> targetsData = _data["targets"].list;
			for (int i = 0, l = targets.Length; i < l; ++i)
			{
				MTJSONObject item = null;
				// Existing target entries are rewritten in place and new dictionaries are appended
				// when the array is longer.
				if (i < targetsData.Count)
				{
					item = targetsData[i];
				}
				else
				{
					item = MTJSONObject.CreateDict();
					targetsData.Add(item);
				}

				LELevelTarget lt = targets[i];
				item.Set("type", (int)lt.type, true);
				// A subtype of 0 or below and a color of ANY are stored by removing the key, which
				// readers then see as 0.
				if (lt.subtype > 0)
				{
					item.Set("subType", lt.subtype, true);
				}
				else
				{
					item.Remove("subType");
				}

				if (lt.color != ElementColor.ANY)
				{
					item.Set("color", (int)lt.color, true);
				}
				else
				{
					item.Remove("color");
				}
				item.Set("num", lt.amount, true);
			}

			// Entries past the new array's length are removed, so the stored list ends up the same
			// length as the array.
			if (targetsData.Count > targets.Length)
			{
				targetsData.RemoveRange(targets.Length, targetsData.Count - targets.Length);
			}

			var npt = pattern;
			if (npt != pt)
			{
				_grid.OnLevelPatternChanged(npt);
			}
		}

		// 检查指定开局道具是否可用
		public bool IsStartPropEnabled(StartPropType type)
		{
			// Entries are compared with the enum's name; this needs a startProps list in the data.
			string typeStr = type.ToString();
			List<MTJSONObject> propsData = _data["startProps"].list;
			for (int i = 0, l = propsData.Count; i < l; ++i)
			{
				if (propsData[i].s == typeStr)
				{
					return true;
				}
			}
			return false;
		}

		// 开启或禁用指定开局道具
		public void SetStartPropEnabled(StartPropType type, bool enabled)
		{
			string typeStr = type.ToString();
			List<MTJSONObject> propsData = _data["startProps"].list;

			MTJSONObject propData = null;
			for (int i = 0, l = propsData.Count; i < l; ++i)
			{
				if (propsData[i].s == typeStr)
				{
					propData = propsData[i];
					// A matching entry is first taken out; enabling adds it back at the end and
					// disabling leaves it out, so enabling moves it to the end of the list.
					propsData.RemoveAt(i);
					break;
				}
			}

			if (enabled)
			{
				if (propData == null)
				{
					propData = new MTJSONObject(typeStr);
				}
				propsData.Add(propData);
			}
		}

		// 检查指定道具是否可用
		public bool IsPropEnabled(PropsType type)
		{
			// Same name matching as for start props, against the props list.
			string typeStr = type.ToString();
			List<MTJSONObject> propsData = _data["props"].list;
			for (int i = 0, l = propsData.Count; i < l; ++i)
			{
				if (propsData[i].s == typeStr)
				{
					return true;
				}
			}
			return false;
		}

		// 开启或禁用指定道具
		public void SetPropEnabled(PropsType type, bool enabled)
		{
			string typeStr = type.ToString();
			List<MTJSONObject> propsData = _data["props"].list;

			// Same remove-then-append scheme as SetStartPropEnabled.
			MTJSONObject propData = null;
			for (int i = 0, l = propsData.Count; i < l; ++i)
			{
				if (propsData[i].s == typeStr)
				{
					propData = propsData[i];
					propsData.RemoveAt(i);
					break;
				}
			}

			if (enabled)
			{
				if (propData == null)
				{
					propData = new MTJSONObject(typeStr);
				}
				propsData.Add(propData);
			}
		}

		// 获取可操作次数
		public int GetMoves()
		{
			return _data.GetInt("moves", 0);
		}

		// 设置可操作次数
		public void SetMoves(int n)
		{
			_data.Set("moves", n, true);
		}

		// 是否显示方向
		public bool IsShowDirection()
		{
			return _data.GetBool("isShowDirection", false);
		}

		// 设置显示方向
		public void SetShowDirection(bool b)
		{
			// false is stored by removing the key, which reads back as false.
			if (b)
			{
				_data.Set("isShowDirection", true, true);
			}
			else
			{
				_data.Remove("isShowDirection");
			}
		}

		// 获取最大值
		public int GetMaxElement(ElementType type)
		{
			// Only FlyMob has a stored maximum, kept on the grid data; every other type reads 0
			// and its setter does nothing.
			if (type == ElementType.FlyMob) return gridData.GetInt("maxActiveFlyMobNum", 0);
			return 0;
		}

		// 保存最大值
		public void SetMaxElement(ElementType type, int n)
		{
			if (type == ElementType.FlyMob)
			{
				// A value of 0 or below removes the key, so it reads back as 0.
				if (n > 0)
				{
					gridData.Set("maxActiveFlyMobNum", n, true);
				}
				else
				{
					gridData.Remove("maxActiveFlyMobNum");
				}
			}
		}

		// 获取最大值
		public int GetMaxObstacle(ObstacleType type)
		{
			// Only Bubble has a stored maximum; other obstacle types read 0.
			if (type == ObstacleType.Bubble) return gridData.GetInt("maxActiveBubbleNum", 0);
			return 0;
		}

		// 保存最大值
		public void SetMaxObstacle(ObstacleType type, int n)
		{
			if (type == ObstacleType.Bubble)
			{
				if (n > 0)
				{
					gridData.Set("maxActiveBubbleNum", n, true);
				}
				else
				{
					gridData.Remove("maxActiveBubbleNum");
				}
			}
		}

		// 获取最大值
		public int GetMaxAddition(AdditionType type)
		{
			// Only Honey has a stored maximum; other addition types read 0.
			if (type == AdditionType.Honey) return gridData.GetInt("maxHoneyNum", 0);
			return 0;
		}

		// 保存最大值
		public void SetMaxAddition(AdditionType type, int n)
		{
			if (type == AdditionType.Honey)
			{
				if (n > 0)
				{
					gridData.Set("maxHoneyNum", n, true);
				}
				else
				{
					gridData.Remove("maxHoneyNum");
				}
			}
		}

		// 是否启用蛋糕炸弹
		public bool IsCakeBombEnabled()
		{
			return _data.GetBool("hasCakeBomb", false);
		}

		// 附加蛋糕炸弹数据
		public string GetCakeBombData()
		{
			// Gives the bomb list as comma-joined text, or an empty string when the list is
			// missing or empty.
			return JoinMTJSONList(_data["cakeBombData"], ",", string.Empty);
		}

		// 创建或删除蛋糕炸弹数据
		public void SetCakeBombEnabled(bool enabled, string data)
		{
			if (enabled)
			{
				_data.Set("hasCakeBomb", true, true);
				// The existing list object is cleared and refilled when there is one; "3,5"
				// becomes [3, 5].
				_data.Set("cakeBombData", SplitIntsStringToMTJSONList(data, ",", _data["cakeBombData"]), true);
			}
			else
			{
				// Disabling drops both the flag and the list, so the numbers are not kept for a
				// later enable.
				_data.Remove("hasCakeBomb");
				_data.Remove("cakeBombData");
			}
		}

		// 是否启用了蝴蝶目标策略
		public bool IsButterflyTargetEnabled()
		{
			// The feature is on when the fishTargetFinder dictionary exists; the getters and
			// setters below index into it and so need it present.
			return _seedData["fishTargetFinder"] != null;
		}

		// 切换蝴蝶目标策略
		public void SetButterflyTargetEnabled(bool enabled)
		{
			if (enabled)
			{
				// An existing dictionary is left alone, so enabling again keeps its earlier
				// settings.
				if (_seedData["fishTargetFinder"] == null)
				{
					_seedData.Add("fishTargetFinder", MTJSONObject.CreateDict());
				}
			}
			else
			{
				_seedData.Remove("fishTargetFinder");
			}
		}

		// 是否优先依据剩余收集物数量
		public bool IsButterflyTargetPriorityBasedOnRemainNum()
		{
			return _seedData["fishTargetFinder"].GetBool("priorityBasedOnRemainNum", false);
		}

		// 设置优先依据剩余收集物数量
		public void SetButterflyTargetPriorityBasedOnRemainNum(bool b)
		{
			_seedData["fishTargetFinder"].Set("priorityBasedOnRemainNum", b, true);
		}

		// 获取蝴蝶强制锁定的障碍目标
		public ObstacleType GetButterflyForcedObstacleTarget()
		{
			// A missing key gives type 0.
			return (ObstacleType)_seedData["fishTargetFinder"].GetInt("forcedObstacleType", 0);
		}

		// 设置蝴蝶强制锁定的障碍目标
		public void SetButterflyForcedObstacleTarget(ObstacleType type)
		{
			_seedData["fishTargetFinder"].Set("forcedObstacleType", (int)type, true);
		}

		// 获取蝴蝶强制锁定的元素目标
		public ElementType GetButterflyForcedElementTarget()
		{
			return (ElementType)_seedData["fishTargetFinder"].GetInt("forcedElementType", 0);
		}

		// 设置蝴蝶强制锁定的元素目标
		public void SetButterflyForcedElementTarget(ElementType type)
		{
			_seedData["fishTargetFinder"].Set("forcedElementType", (int)type, true);
		}

		// 获取是否包含multiDrop配置
		public bool IsMultipleDropEnabled()
		{
			// Multiple drop is on when a multiDrop dictionary exists under the item generator
			// manager; the accessors below need it present.
			return _seedData["itemGeneratorManager"]["multiDrop"] != null;
		}

		// 设置是否包含multiDrop配置
		public void SetMultipleDropEnabled(bool enabled)
		{
			if (enabled)
			{
				if (_seedData["itemGeneratorManager"]["multiDrop"] == null)
				{
					_seedData["itemGeneratorManager"].Add("multiDrop", MTJSONObject.CreateDict());
				}
			}
			else
			{
				_seedData["itemGeneratorManager"].Remove("multiDrop");
			}
		}

		/// <summary>
		/// initCount may be a single number or a list; a single number comes back as a one-element
		/// array, and a missing key gives null.
		/// </summary>
		public int[] GetMultiDropInitCounts()
		{
			MTJSONObject valuesData = _seedData["itemGeneratorManager"]["multiDrop"]["initCount"];
			if (valuesData != null)
			{
				int[] result;
				if (valuesData.isList)
				{
					var list = valuesData.list;
					result = new int[list.Count];
					for (int i = 0, l = list.Count; i < l; ++i)
					{
						result[i] = list[i].i;
					}
				}
				else
				{
					result = new int[1];
					result[0] = valuesData.i;
				}
				return result;
			}
			return null;
		}

		public void SetMultiDropInitCount(int[] values)
		{
			// One value is stored as a plain number and more as a list: [4] stores 4 and [2, 3]
			// stores [2, 3]; null or empty removes the key.
			if (values != null && values.Length > 0)
			{
				if (values.Length == 1)
				{
					_seedData["itemGeneratorManager"]["multiDrop"].Set("initCount", values[0], true);
				}
				else
				{
					var data = MTJSONObject.CreateList();
					for (int i = 0, l = values.Length; i < l; ++i)
					{
						data.Add(values[i]);
					}
					_seedData["itemGeneratorManager"]["multiDrop"].Set("initCount", data, true);
				}
			}
			else
			{
				_seedData["itemGeneratorManager"]["multiDrop"].Remove("initCount");
			}
		}

		public int GetMultiDropMinInterval()
		{
			// The interval and per-round settings read 0 when absent and are written as given,
			// including 0.
			return _seedData["itemGeneratorManager"]["multiDrop"].GetInt("minInterval", 0);
		}

		public void SetMultiDropMinInterval(int value)
		{
			_seedData["itemGeneratorManager"]["multiDrop"].Set("minInterval", value, true);
		}

		public int GetMultiDropMaxInterval()
		{
			return _seedData["itemGeneratorManager"]["multiDrop"].GetInt("maxInterval", 0);
		}

		public void SetMultiDropMaxInterval(int value)
		{
			_seedData["itemGeneratorManager"]["multiDrop"].Set("maxInterval", value, true);
		}

		public int GetMultiDropMaxSpawnPerRound()
		{
			return _seedData["itemGeneratorManager"]["multiDrop"].GetInt("maxSpawnPerRound", 0);
		}

		public void SetMultiDropMaxSpawnPerRound(int value)
		{
			_seedData["itemGeneratorManager"]["multiDrop"].Set("maxSpawnPerRound", value, true);
		}

		// 获取随机收集
		public Dictionary<string, int> GetRandomCollections(Dictionary<string, int> collections = null)
		{
			// Besides returning the limits, this rewrites collR: every collection found on the
			// grid gets an entry capped at its count, and keys no longer on the grid are dropped.
			if (collections == null)
			{
				collections = _grid.GetCollectionInfo(true, false);
			}

			// 没有收集物
			if (collections == null || collections.Count == 0)
			{
				// With no collections, both the limits and the preset placements are removed.
				_seedData.Remove("collR");
				_seedData.Remove("presetCollR");
				return null;
			}

			// Works on a copy so the caller's dictionary is not changed by the capping.
			var result = new Dictionary<string, int>(collections);

			var dataLimit = _seedData["collR"];
			if (dataLimit == null)
			{
				dataLimit = MTJSONObject.CreateDict();
				_seedData.Add("collR", dataLimit);
			}

			// 先应用可选择的限制
			var iter = dataLimit.dict.GetEnumerator();
			// Example: grid counts {A:3, B:2} with stored limits {A:1, C:4} give {A:1, B:2}, and
			// that result is written back as the new collR.
			while (iter.MoveNext())
			{
				var key = iter.Current.Key;
				if (result.ContainsKey(key))
				{
					var value = iter.Current.Value.i;
					result[key] = Mathf.Min(value, result[key]);
				}
			}
			dataLimit.dict.Clear();

			var iter1 = result.GetEnumerator();
			while (iter1.MoveNext())
			{
				var key = iter1.Current.Key;
				var value = iter1.Current.Value;
				dataLimit.Add(key, value);
			}

			return result;
		}

		// 设置随机收集
		public void SetRandomCollections(Dictionary<string, int> randColls)
		{
			// Replaces collR wholesale; presetCollR is left as it is, and the next save rebuilds
			// it if it no longer matches.
			if (randColls == null || randColls.Count == 0)
			{
				_seedData.Remove("collR");
				_seedData.Remove("presetCollR");
				return;
			}

			// 先store取到的数据
			var dataLimit = _seedData["collR"];
			if (dataLimit == null)
			{
				dataLimit = MTJSONObject.CreateDict();
				_seedData.Add("collR", dataLimit);
			}
			else
			{
				dataLimit.dict.Clear();
			}

			var iter = randColls.GetEnumerator();
			while (iter.MoveNext())
			{
				dataLimit.Add(iter.Current.Key, iter.Current.Value);
			}
		}

		// 获取是否开启随机色彩权重
		public bool IsRandomColorWeightsEnabled()
		{
			// Random color weights are on when the initUnmatch dictionary exists.
			return _seedData["initUnmatch"] != null;
		}

		// 启用或关闭随机色彩权重
		public void SetRandomColorWeightsEnabled(bool enabled)
		{
			if (enabled)
			{
				if (_seedData["initUnmatch"] == null)
				{
					_seedData.Add("initUnmatch", MTJSONObject.CreateDict());
				}
			}
			else
			{
				_seedData.Remove("initUnmatch");
			}
		}

		/// <summary>
		/// Returns a copy of the stored weights keyed by name; this needs the feature enabled,
		/// otherwise initUnmatch is null.
		/// </summary>
		public Dictionary<string, int> GetRandomColorWeights()
		{
			var dict = _seedData["initUnmatch"].dict;
			var map = new Dictionary<string, int>(dict.Count);

			var iter = dict.GetEnumerator();
			while (iter.MoveNext())
			{
				var key = iter.Current.Key;
				var value = iter.Current.Value.i;
				map.Add(key, value);
			}

			return map;
		}

		/// <summary>
		/// Replaces all stored weights with the given ones; it also needs the dictionary to exist.
		/// </summary>
		public void SetRandomColorWeights(Dictionary<string, int> randColorWeights)
		{
			var data = _seedData["initUnmatch"];
			data.dict.Clear();

			var iter = randColorWeights.GetEnumerator();
			while (iter.MoveNext())
			{
				data.Add(iter.Current.Key, iter.Current.Value);
			}
		}

		// 获取色子的权重数目
		public int GetElementWeightCount()
		{
			MTJSONObject weightedItemsData = _seedData["itemGeneratorManager"]["weightedItems"];
			if (weightedItemsData != null)
			{
				return weightedItemsData.count;
			}
			return 0;
		}

		// 获取含实际值的序号（都放在最前面）
		public int[] GetElementWeightOrderedIndexes()
		{
			// The first COLOR_TABLE_BASE.Length slots are held in base-color order and hold a
			// weightedItems index, or -1 when that color has no entry; every other item is
			// appended.
			var orderedIndexes = new List<int>();
			for (int i = 0, length = COLOR_TABLE_BASE.Length; i < length; ++i)
			{
				orderedIndexes.Add(-1);
			}

			List<MTJSONObject> weightedItemsData = _seedData["itemGeneratorManager"]["weightedItems"].list;
			for (int i = 0, length = weightedItemsData.Count; i < length; ++i)
			{
				var et = (ElementType)weightedItemsData[i]["element"]["type"].i;
				var ec = (ElementColor)weightedItemsData[i]["element"].GetInt("color", 0);
				if (et == ElementType.Jelly)
				{
					// Example: items [Blue jelly, Red jelly, a non-jelly] give [1, 0, -1, -1, -1,
					// -1, -1, 2]; a later jelly of the same color takes the slot and the earlier
					// index is not listed.
					int j = Array.IndexOf(COLOR_TABLE_BASE, ec);
					if (j != -1)
					{
						orderedIndexes[j] = i;
						continue;
					}
				}
				orderedIndexes.Add(i);
			}
			return orderedIndexes.ToArray();
		}

		// 获取指定的权重
		public void GetElementWeight(int index, LEElementWeight elementWeight)
		{
			// Missing subType and color read as 0 and a missing hp as 1, matching how
			// SetElementWeights leaves those keys out.
			MTJSONObject dataOri = _seedData["itemGeneratorManager"]["weightedItems"][index];
			elementWeight.type = (ElementType)dataOri["element"]["type"].i;
			elementWeight.subType = dataOri["element"].GetInt("subType", 0);
			elementWeight.color = (ElementColor)dataOri["element"].GetInt("color", 0);
			elementWeight.hp = dataOri["element"].GetInt("hp", 1);
			elementWeight.weight = dataOri["weight"].i;
		}

		// 设置色子权重
		public void SetElementWeights(LEElementWeight[] elementWeights)
		{
			// A null or empty array removes the weighted list entirely rather than leaving it
			// empty.
			if (elementWeights == null || elementWeights.Length == 0)
			{
				_seedData["itemGeneratorManager"].Remove("weightedItems");
				return;
			}

			// 准备权重列表
			MTJSONObject weightedItemsData = _seedData["itemGeneratorManager"]["weightedItems"];
			if (weightedItemsData == null)
			{
				weightedItemsData = MTJSONObject.CreateList();
				_seedData["itemGeneratorManager"].Add("weightedItems", weightedItemsData);
			}

			List<MTJSONObject> weightedItems = weightedItemsData.list;

			// 保存到原始数据
			for (int i = 0, l = elementWeights.Length; i < l; ++i)
			{
				MTJSONObject itemDataOri = null;
				// Existing entries are updated in place, so element keys other than the four
				// written here stay on reused entries.
				if (i < weightedItems.Count)
				{
					itemDataOri = weightedItems[i];
				}
				else
				{
					itemDataOri = MTJSONObject.CreateDict();
					weightedItems.Add(itemDataOri);
				}

				MTJSONObject dataOri = itemDataOri["element"];
				if (dataOri == null)
				{
					dataOri = MTJSONObject.CreateDict();
					itemDataOri.Add("element", dataOri);
				}

				LEElementWeight lew = elementWeights[i];
				dataOri.Set("type", (int)lew.type, true);
				// Defaults are stored by removing the key: subType of 0 or below, color 0 and hp
				// of 1 or below.
				if(lew.subType > 0)
				{
					dataOri.Set("subType", lew.subType, true);
				}
				else
				{
					dataOri.Remove("subType");
				}
				
				if (lew.color != 0)
				{
					dataOri.Set("color", (int)lew.color, true);
				}
				else
				{
					dataOri.Remove("color");
				}
				
				if (lew.hp > 1)
				{
					dataOri.Set("hp", lew.hp, true);
				}
				else
				{
					dataOri.Remove("hp");
				}
				
				itemDataOri.Set("weight", lew.weight, true);
			}

			// 删除多余数据
			if (weightedItems.Count > elementWeights.Length)
			{
				weightedItems.RemoveRange(elementWeights.Length, weightedItems.Count - elementWeights.Length);
			}
		}

		// 检测是否启用了旧版生成器
		public bool IsOldGeneratorsEnabled()
		{
			// A missing UseNewMethod counts as the old generators.
			return !_seedData["itemGeneratorManager"].GetBool("UseNewMethod", false);
		}

		// 禁用旧版生成器
		public void DisableOldGenerators()
		{
			// Switching to the new method also deletes the old generator lists.
			_seedData["itemGeneratorManager"].Set("UseNewMethod", true, true);
			_seedData.Remove("generators");
			_seedData.Remove("levelGenerator");
		}

		public int[] GetOldGeneratorIds()
		{
			// Gives null when the seed has no old generator list.
			int[] result = null;
			MTJSONObject generatorsData = _seedData["generators"];
			if (generatorsData != null)
			{
				result = new int[generatorsData.count];
				for (int i = 0, c = generatorsData.count; i < c; ++i)
				{
					result[i] = generatorsData[i]["id"].i;
				}
			}
			return result;
		}

		public LEGeneratorModel[] GetGenerators()
		{
			// Builds a model for each stored generator config; null when the list is missing.
			MTJSONObject generatorsData = _seedData["itemGeneratorManager"]["itemGenerators"];
			if (generatorsData != null)
			{
				List<MTJSONObject> list = generatorsData.list;
				var result = new LEGeneratorModel[list.Count];
				for (int i = 0, c = list.Count; i < c; ++i)
				{
					var generatorModel = new LEGeneratorModel(0);
					generatorModel.Deserialize(list[i]);
					result[i] = generatorModel;
				}
				return result;
			}
			return null;
		}

		public void SetGenerators(LEGeneratorModel[] generatorModels)
		{
			MTJSONObject generatorsData = _seedData["itemGeneratorManager"]["itemGenerators"];
			if (generatorsData == null)
			{
				generatorsData = MTJSONObject.CreateList();
				_seedData["itemGeneratorManager"].Add("itemGenerators", generatorsData);
			}

			List<MTJSONObject> list = generatorsData.list;
			// Existing JSON entries are re-serialised in place, new ones are appended from
			// Serialize(null), and extra entries are then removed.
			for (int i = 0, c = generatorModels.Length; i < c; ++i)
			{
				if (i < list.Count)
				{
					generatorModels[i].Serialize(list[i]);
				}
				else
				{
					list.Add(generatorModels[i].Serialize(null));
				}
			}

			if (list.Count > generatorModels.Length)
			{
				list.RemoveRange(generatorModels.Length, list.Count - generatorModels.Length);
			}
		}

		public int GetMinRedCarpetOnBoard()
		{
			return _seedData["itemGeneratorManager"].GetInt("minRedCarpetOnBoard", 0);
		}

		public void SetMinRedCarpetOnBoard(int value)
		{
			_seedData["itemGeneratorManager"].Set("minRedCarpetOnBoard", value, true);
		}

		public bool GetContinuesRedCarpetRollsStop()
		{
			return _seedData["itemGeneratorManager"].GetBool("continuesRedCarpetRollsStop", false);
		}

		public void SetContinuesRedCarpetRollsStop(bool value)
		{
			_seedData["itemGeneratorManager"].Set("continuesRedCarpetRollsStop", value, true);
		}

		/// <summary>
		/// Clears both manager-level settings and the per-generator geneRedCarpetRolls key.
		/// </summary>
		public void RemoveRedCarpetSettings()
		{
			_seedData["itemGeneratorManager"].Remove("minRedCarpetOnBoard");
			_seedData["itemGeneratorManager"].Remove("continuesRedCarpetRollsStop");

			MTJSONObject generatorsData = _seedData["itemGeneratorManager"]["itemGenerators"];
			if (generatorsData != null)
			{
				List<MTJSONObject> list = generatorsData.list;
				for (int i = 0, c = list.Count; i < c; ++i)
				{
					var itemGeneratorConfig = list[i];
					itemGeneratorConfig.Remove("geneRedCarpetRolls");
				}
			}
		}

		// 获取可视区域
		public Vector2 GetCameraViewport()
		{
			// x is the column count and y the row count; a missing key means the full 12 by 9
			// view.
			Vector2 v = new Vector2();
			v.x = gridData.GetInt("cameraColCount", 12);
			v.y = gridData.GetInt("cameraRowCount", 9);
			return v;
		}

		// 设置可视区域
		public void SetCameraViewport(int rows, int cols)
		{
			// Clamped to 1–9 rows and 1–12 columns; a value equal to the full size removes its
			// key, so 15 rows becomes 9 and is not stored.
			rows = Mathf.Max(1, Mathf.Min(rows, 9));
			cols = Mathf.Max(1, Mathf.Min(cols, 12));

			if (rows != 9)
			{
				gridData.Set("cameraRowCount", rows, true);
			}
			else
			{
				gridData.Remove("cameraRowCount");
			}

			if (cols != 12)
			{
				gridData.Set("cameraColCount", cols, true);
			}
			else
			{
				gridData.Remove("cameraColCount");
			}
		}

		// 获取预览路径
		public string GetCameraPreviewPath()
		{
			// The text is the '|' separated id path that CanTest checks against camera targets.
			return gridData.GetString("cameraMoveSequenceLevelBegin", string.Empty);
		}

		// 设置预览路径
		public void SetCameraPreviewPath(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				gridData.Set("cameraMoveSequenceLevelBegin", value, true);
			}
			else
			{
				gridData.Remove("cameraMoveSequenceLevelBegin");
			}
		}

		// 获取相机类型
		public CameraTrackType GetCameraTrackType()
		{
			// A missing key gives type 0.
			return (CameraTrackType)gridData.GetInt("cameraTrackType", 0);
		}

		// 设置相机类型
		public void SetCameraTrackType(CameraTrackType value)
		{
			// None is stored by removing the key. Any other type is written.
			if (value != CameraTrackType.None)
			{
				gridData.Set("cameraTrackType", (int)value, true);
			}
			else
			{
				gridData.Remove("cameraTrackType");
			}
		}

		// 获取相机偏移
		public int GetCameraBackLines()
		{
			return gridData.GetInt("backLines", 0);
		}

		// 设置相机偏移
		public void SetCameraBackLines(int value)
		{
			// An offset of 0 or below removes the key, which reads back as 0.
			if (value > 0)
			{
				gridData.Set("backLines", value, true);
			}
			else
			{
				gridData.Remove("backLines");
			}
		}

		#endregion

		#region 私有函数

		// 搜索指定seedId的索引
		private int FindSeedIndex(int seedId)
		{
			// An invalid model or a negative id gives -1; otherwise the first entry with that id
			// field wins.
			if (!isValid)
			{
				return -1;
			}

			if (seedId >= 0)
			{
				for (int i = 0, length = _seedDataList.Count; i < length; ++i)
				{
					if (_seedDataList[i]["id"].i == seedId)
					{
						return i;
					}
				}
			}
			return -1;
		}

		// 保存种子
		private void SaveSeed()
		{
			// Nothing is written when the seed being edited has no entry in the list.
			int seedIndex = FindSeedIndex(_seedId);
			if (seedIndex == -1)
			{
				return;
			}
			

			// The grid save and the GridSaved handlers run before the seed clone is copied, so the
			// copy includes whatever they changed in the working data.
			_grid.Save();
			if (GridSaved != null)
			{
				GridSaved(_grid);
			}

			// Runs before the copy below so that rebuilt preset placements are stored with the
			// seed.
			CheckCollectionsOnSaveSeed();

			// Cloned again so that edits after this save stay out of the list until the next save.
			_seedDataList[seedIndex] = _seedData.Clone();
		}

		private void CheckCollectionsOnSaveSeed()
		{
			// GetRandomCollections also refreshes the stored limits; placements are rebuilt only
			// when the current ones fail the check, so a valid random layout survives later saves.
			Dictionary<string, int> randColls = GetRandomCollections();
			if (randColls != null && randColls.Count > 0 && !ValidatePresetCollections(randColls))
			{
				UpdatePresetCollections(randColls);
			}
		}

		private bool ValidatePresetCollections(Dictionary<string, int> randColls)
		{
			// Valid means: every (row, col) pair points at a collection cell, the counts per key
			// use up the limits exactly, and no two placed collections overlap.
			var tuplesData = _seedData["presetCollR"];
			if (tuplesData == null)
			{
				return false;
			}

			var colSpan = gridData["colSpan"].i;
			List<MTJSONObject> cellsData = gridData["cells"].list;
			var collTemp = new Dictionary<string, int>(randColls);

			var tupleRects = new List<Rect>(tuplesData.count / 2);
			List<MTJSONObject> tuplesDataList = tuplesData.list;
			// An odd trailing entry is ignored because the bound is rounded down to an even count:
			// 7 entries give 6.
			for (int i = 0, l = tuplesDataList.Count / 2 * 2; i < l; i += 2)
			{
				var r = tuplesDataList[i].i;
				var c = tuplesDataList[i + 1].i;
				var index = r * colSpan + c;

				if (index < 0 || index >= cellsData.Count || cellsData[index] == null)
				{
					return false;
				}

				MTJSONObject collectionData = cellsData[index]["collection"];
				if (collectionData == null)
				{
					return false;
				}

				var type = (CollectionType)collectionData["type"].i;
				var rowSpan = collectionData["rowSpan"].i;
				var colSpan1 = collectionData["colSpan"].i;

				string collKey = null;
				// The key puts the larger span first so that both orientations share one key:
				// rowSpan 1 and colSpan 2 give type_2_1.
				if (rowSpan >= colSpan1)
				{
					collKey = type + "_" + rowSpan + "_" + colSpan1;
				}
				else
				{
					collKey = type + "_" + colSpan1 + "_" + rowSpan;
				}

				int leftCount = 0;
				if (!collTemp.TryGetValue(collKey, out leftCount))
				{
					// preset采用的是随机collections里面没有的内容
					return false;
				}
				else
				{
					// A count may go negative when a key is placed too often; the leftover check
					// below catches both too many and too few.
					collTemp[collKey] = (leftCount - 1);
					// Rect takes x as column, y as row, then width as colSpan and height as
					// rowSpan.
					tupleRects.Add(new Rect(c, r, colSpan1, rowSpan));
				}
			}

			// 去除colls后还有剩余的，所以不正确
			var iter = collTemp.GetEnumerator();
			while (iter.MoveNext())
			{
				if (iter.Current.Value != 0)
				{
					return false;
				}
			}

			// 如果有重叠的pos的也是不对的
			for (int i = 0, length = tupleRects.Count - 1; i < length; ++i)
			{
				Rect tmpRect = tupleRects[i];
				for (int j = i + 1, l = tupleRects.Count; j < l; ++j)
				{
					Rect tmpRect1 = tupleRects[j];
					// Unity's Overlaps uses strict comparisons, so collections that only share an
					// edge are not counted as overlapping.
					if (tmpRect.Overlaps(tmpRect1))
					{
						return false;
					}
				}
			}

			// 都符合，数据正确
			return true;
		}

		// 更新数据
		// 数据结构：list[r0,c0,r1,c1...]
		private void UpdatePresetCollections(Dictionary<string, int> randColls)
		{
			// 将指定类型的收集按类型组装
			var classifiedCollections = _grid.GetClassifiedCollections(true, false);

			// 按数量展开的收集类型列表
			var collTuples = new List<string>();

			// 按数量展开收集类型
			var iter2 = randColls.GetEnumerator();
			// Expands the limits into one entry per collection to place: {A:2, B:1} gives [A, A,
			// B].
			while (iter2.MoveNext())
			{
				var key = iter2.Current.Key;
				var value = iter2.Current.Value;

				var count = 0;
				while (count < value)
				{
					collTuples.Add(key);
					++count;
				}
			}

			// Results are written into presetCollR as flat row, column pairs.
			if (_seedData["presetCollR"] == null)
			{
				_seedData.Add("presetCollR", MTJSONObject.CreateList());
			}

			// 取出了所有的collection type *size个，判断现有的collections是否能够刚好匹配上
			var resList = _seedData["presetCollR"].list;
			var tmpVec = new HashSet<MTJSONObject>();
			var toRemove = new List<MTJSONObject>();

			// 最大尝试50次
			int tmpTimes = 0;
			// Up to 50 random attempts; each shuffles the order of placements and the candidates
			// for each key, then places greedily.
			while (tmpTimes < 50)
			{
				++tmpTimes;

				// 数据清零
				resList.Clear();
				// tmpVec holds the candidates still free in this attempt and is refilled from
				// every key's list.
				tmpVec.Clear();

				collTuples.RandomShuffle();

				var iter3 = classifiedCollections.GetEnumerator();
				while (iter3.MoveNext())
				{
					//乱序shuffle vector
					var vec = iter3.Current.Value;
					if (vec.Count > 1)
					{
						vec.RandomShuffle();
					}

					int i = 0, l = vec.Count;
					while (i < l)
					{
						tmpVec.Add(vec[i]);
						++i;
					}
				}

				int i4 = 0, l0 = collTuples.Count;
				while (i4 < l0)
				{
					string itemName = collTuples[i4];

					// 找到相匹配的collection数据
					List<MTJSONObject> data = classifiedCollections[itemName];
					MTJSONObject tmp = null;
					int j = 0, l1 = data.Count;
					while (j < l1)
					{
						// The first candidate of the wanted key that is still free is taken.
						if (tmpVec.Contains(data[j]))
						{
							tmp = data[j];
							break;
						}
						++j;
					}

					if (tmp != null)
					{
						//pos
						resList.Add(new MTJSONObject(tmp["row"].i));
						resList.Add(new MTJSONObject(tmp["col"].i));
						tmpVec.Remove(tmp);

						// 根据pos计算各自的去除pos，因为有的collection占好几个位置
						var rect = new Rect(tmp["col"].i, tmp["row"].i, tmp["colSpan"].i, tmp["rowSpan"].i);

						toRemove.Clear();
						var iter4 = tmpVec.GetEnumerator();
						while (iter4.MoveNext())
						{
							var cellData = iter4.Current;
							var tmpRect = new Rect(cellData["col"].i, cellData["row"].i, cellData["colSpan"].i, cellData["rowSpan"].i);
							// Every free candidate overlapping the chosen one is removed, whatever
							// its key, so placed collections never overlap.
							if (rect.Overlaps(tmpRect))
							{
								toRemove.Add(cellData);
							}
						}

						int k = 0, l2 = toRemove.Count;
						while (k < l2)
						{
							tmpVec.Remove(toRemove[k]);
							++k;
						}
					}
					else
					{
						// When a key has no free candidate left, the attempt stops and the next
						// one starts over.
						break;
					}
					++i4;
				}

				// Success means one row and column pair for every expanded entry.
				if (resList.Count == collTuples.Count*2)
				{
					//success
					return;
				}
			}

			// After 50 failed attempts the placements are left as an empty list, which CanTest
			// then reports as random collections failed.
			resList.Clear();
		}

		private void CheckTargetsOnSave()
		{
			// When the grid holds any collection, the first target is forced to collect that type,
			// with an amount equal to the fixed count plus the number of preset random placements.
			CollectionType ct = _grid.GetFirstCollectionType();
			if (ct != CollectionType.None)
			{
				int num = 0;
				Dictionary<string, int> info = _grid.GetCollectionInfo(false, true);
				var iter = info.GetEnumerator();
				while (iter.MoveNext())
				{
					num += iter.Current.Value;
				}

				// Each placement takes two entries, so 6 entries add 3; with fixed counts summing
				// to 4 the target amount becomes 7.
				if (_seedData["presetCollR"] != null)
				{
					num += _seedData["presetCollR"].count / 2;
				}

				//设置为原版的targets数据
				List<MTJSONObject> targetsData = _data["targets"].list;

				MTJSONObject target;
				// An empty target list gets a new entry so that the collection target always
				// exists.
				if (targetsData.Count > 0)
				{
					target = targetsData[0];
				}
				else
				{
					target = MTJSONObject.CreateDict();
					targetsData.Add(target);
				}

				target.Set("type", (int)ItemType.Collection, true);
				target.Set("subType", (int)ct, true);
				target.Remove("color");
				target.Set("num", num, true);
			}
		}

		#endregion
	}
}
