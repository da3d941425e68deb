/*
 * Scans the current level grid once per finished round for element types the player has not yet
 * been guided on, and records each type's cell positions in elementDic. For each recorded type it
 * builds a tip with localized text and two callbacks that hide or show a grid mask over those
 * cells. CheckSoftTutorial runs this scan, adds new-booster tips and queues an
 * ElementSoftTutorialCmd. GetSoftGuidePosY later reuses elementDic, together with caller-supplied
 * placement delegates, to pick a Y for the dialog, so it depends on a scan having run first.
 * hasChecked limits the scan to one per round until ResetChecked clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;

public class ElementSoftGuideManager
{
    /// <summary>
    /// Created on the first read of Instance and reused after that; the public constructor can
    /// still make separate instances that do not share elementDic or hasChecked.
    /// </summary>
    private static ElementSoftGuideManager _instance = null;
    /// <summary>
    /// Set by each GetSoftGuidePosY call and left in place afterwards, so IsBefittingPos and
    /// GetBestfitPos can reach the caller's logic without passing it through every branch.
    /// </summary>
    private FuncIsBestfitPos _isBestFitPos;
    private GetBestfitPosFunc _getBestfitPos;

    /// <summary>
    /// Answers whether a dialog anchored at row posY fits, above that row when isTop is true and
    /// below it otherwise; the row may be fractional, as in the curtain and plank branches.
    /// </summary>
    public delegate bool FuncIsBestfitPos(float posY, bool isTop);
    public delegate float GetBestfitPosFunc(float posY, bool isTop);

    /// <summary>
    /// Once true, CheckSoftTutorial returns false at once, so the grid is scanned at most once
    /// between ResetChecked calls.
    /// </summary>
    private bool hasChecked=false;

    //存放所有类型的元素以及相关联的元素格子坐标
    private Dictionary<string, HashSet<GridPosition>> elementDic = new Dictionary<string, HashSet<GridPosition>>();

    public ElementSoftGuideManager()
    {

    }

    public static ElementSoftGuideManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ElementSoftGuideManager();
            }

            return _instance;
        }
    }

    //关卡结束求重置是否检查引导的开关
    public void ResetChecked(){
        // Clearing the flag lets the next CheckSoftTutorial call scan the grid again.
        hasChecked = false;
    }

    //关卡准备前执行软引导弹窗检测
    public bool CheckSoftTutorial(LevelModel level){
        // Tested first so that repeat calls in the same round exit before touching Engine or
        // GameManager.
        if(hasChecked==true){
            return false;
        }
        if (Engine.Instance == null || level == null){
            return false;
        }
        // These guards return before hasChecked is set, so a call blocked by an open box, an
        // unfinished round or an active tutorial can succeed on a later call.
        if (UIBoxOverlay.HasBox() || !Engine.Instance.isRoundEnded || TutorManager.isTutorAct()){
            return false;
        }

        if(QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus == null){
            return false;
        }
        // Only main or bonus levels are scanned, unless the cheat flag is on.
        if(QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus.IsMainOrBonusLevel()==false && CheatPanel.openLevelSoftGuide==false){
            return false;
        }
        // Set before scanning, so a scan that finds nothing still uses up this round's check.
        hasChecked = true;

        List<UsePropTipParam> tipParams = new List<UsePropTipParam>();
        // Element tips are added first, in config order, and booster tips after them, which fixes
        // their order in the command.
        CheckElementSoftTutorial(Engine.Instance.grid, tipParams);
        CheckNewPropSoftTutorial(level, tipParams);
        // The command is queued even when tipParams is empty; the return value reports only
        // whether any tip was found.
        Engine.Instance.AddCommond(new ElementSoftTutorialCmd(tipParams), 0f, false);
        return tipParams.Count > 0;
    }

    /// <summary>
    /// 计算软引导对话框在格子盘中的y坐标值
    /// 若没有需要引导的元素则返回 0
    /// </summary>
    /// <param name="obstacleType"></param>
    /// <param name="isBestFitPos"></param>
    /// <param name="getBestfitPos"></param>
    /// <returns></returns>
    public float GetSoftGuidePosY(string obstacleType, FuncIsBestfitPos isBestFitPos, GetBestfitPosFunc getBestfitPos)
    {
        // Returns 0 for an empty type or for a type the last scan did not record, and in both
        // cases leaves the stored delegates as they were.
        if (string.IsNullOrEmpty(obstacleType))
        {
            return 0f;
        }

        if (!elementDic.ContainsKey(obstacleType))
        {
            return  0f;
        }
        // Either delegate may be null: IsBefittingPos then accepts the first candidate row, and
        // GetBestfitPos returns 0.
        _isBestFitPos = isBestFitPos;
        _getBestfitPos = getBestfitPos;
        return GetGuideDialogPosY(obstacleType, elementDic[obstacleType], Engine.Instance.grid);
    }

    //从地图数据检查软引导元素
    private void CheckElementSoftTutorial(GridModel gridModel,List<UsePropTipParam> tipsParams)
    {
        // Cleared on every scan so positions from an earlier level cannot reach GetSoftGuidePosY
        // or the mask callbacks.
        elementDic.Clear();

        for (int col = 0; col < gridModel.colSpan; col++)
        {
            for (int row = 0; row < gridModel.rowSpan; row++)
            {
                CellModel cell = gridModel.GetCellAt(row, col);
                if (cell == null)
                {
                    continue;
                }
                // Each type string this cell is found to need becomes a key, and the cell's
                // position is added to that key's set.
                HashSet<string> vaildStrList = GetCellModelVaildOnstacleList(cell);
                foreach(string str in vaildStrList)
                {
                    if (!elementDic.ContainsKey(str))
                    {
                        elementDic.Add(str,new HashSet<GridPosition>());
                    }
                    elementDic[str].Add(cell.pos);
                }

                // An exit only needs guiding if its type is not yet completed. The key is created
                // even when the exit cell is covered, because the neighbouring cell is always
                // added.
                if (cell.isExit)
                {
                    if (IsNeedGuide(ElementSoftGuideUtil.ExitObstacleType))
                    {
                        if (!elementDic.ContainsKey(ElementSoftGuideUtil.ExitObstacleType))
                        {
                            elementDic.Add(ElementSoftGuideUtil.ExitObstacleType, new HashSet<GridPosition>());
                        }

                        if (!IsCoverWithCurtainOrPlank(cell.row, cell.col, gridModel))
                        {
                            elementDic[ElementSoftGuideUtil.ExitObstacleType].Add(cell.pos);
                        }

                        // The cell next to the exit in its direction is also marked: up adds
                        // row+1, down row-1, left col-1, and any other direction col+1. For
                        // example, an exit at (3,4) facing up adds (4,4).
                        if (cell.direction == Vector2.up)
                        {
                            elementDic[ElementSoftGuideUtil.ExitObstacleType].Add(new GridPosition(cell.pos.row+1, cell.pos.col));
                        }
                        else if (cell.direction == Vector2.down)
                        {
                            elementDic[ElementSoftGuideUtil.ExitObstacleType].Add(new GridPosition(cell.pos.row - 1, cell.pos.col));
                        }
                        else if (cell.direction == Vector2.left)
                        {
                            elementDic[ElementSoftGuideUtil.ExitObstacleType].Add(new GridPosition(cell.pos.row, cell.pos.col-1));
                        }
                        else
                        {
                            elementDic[ElementSoftGuideUtil.ExitObstacleType].Add(new GridPosition(cell.pos.row, cell.pos.col+1));
                        }
                    }
                }
                //传送门
                if (cell.isTeleporter)
                {
                    // Teleporters follow the same pattern as exits, but the side of the neighbour
                    // depends on teleporterId parity.
                    if (IsNeedGuide(ElementSoftGuideUtil.TeleporterObstacleType))
                    {
                        if (!elementDic.ContainsKey(ElementSoftGuideUtil.TeleporterObstacleType))
                        {
                            elementDic.Add(ElementSoftGuideUtil.TeleporterObstacleType, new HashSet<GridPosition>());
                        }

                        if (!IsCoverWithCurtainOrPlank(cell.row, cell.col, gridModel))
                        {
                            elementDic[ElementSoftGuideUtil.TeleporterObstacleType].Add(new GridPosition(cell.pos.row, cell.pos.col));
                        }

                        // For example, a teleporter at (5,1) facing up adds (4,1) when its id is
                        // even and (6,1) when it is odd; left and right invert the same way on
                        // columns.
                        if (cell.direction == Vector2.up)
                        {
                            elementDic[ElementSoftGuideUtil.TeleporterObstacleType].Add(new GridPosition(cell.pos.row + ((cell.teleporterId % 2 == 0) ? -1 : 1), cell.pos.col));
                        }
                        else if (cell.direction == Vector2.down)
                        {
                            elementDic[ElementSoftGuideUtil.TeleporterObstacleType].Add(new GridPosition(cell.pos.row + ((cell.teleporterId % 2 == 0) ? 1 : -1), cell.pos.col));
                        }
                        else if (cell.direction == Vector2.left)
                        {
                            elementDic[ElementSoftGuideUtil.TeleporterObstacleType].Add(new GridPosition(cell.pos.row, cell.pos.col + ((cell.teleporterId % 2 == 0) ? 1 : -1)));
                        }
                        else if(cell.direction == Vector2.right)
                        {
                            elementDic[ElementSoftGuideUtil.TeleporterObstacleType].Add(new GridPosition(cell.pos.row, cell.pos.col + ((cell.teleporterId % 2 == 0) ? -1 : 1)));
                        }
						else 
						{
                            // An unrecognised direction only logs; the teleporter's own cell may
                            // still have been recorded above.
                            MTDebug.LogError(string.Format("[ElementSoftGuideManager] Teleporter's direction is invaild. cell : row{0},col{1}. dir : x{2},y{3}",cell.row,cell.col,cell.direction.x,cell.direction.y));
						}
                    }
                }
            }
        }
        // Fans come from gridModel.fans, not from the cell loop, and are only considered when the
        // grid shows fans.
        if(gridModel.showFans)
        {
            if (IsNeedGuide(ElementSoftGuideUtil.FanObstacleType))
            {
                elementDic.Add(ElementSoftGuideUtil.FanObstacleType, new HashSet<GridPosition>());
                foreach (CellModel cell in gridModel.fans)
                {

                    if (!IsCoverWithCurtainOrPlank(cell.row, cell.col, gridModel))
                    {
                        elementDic[ElementSoftGuideUtil.FanObstacleType].Add(cell.pos);
                    }

                    // The offsets are the reverse of the exit's: up adds row-1, left col+1, right
                    // col-1, and any other direction row+1.
                    if (cell.direction == Vector2.up)
                    {
                        elementDic[ElementSoftGuideUtil.FanObstacleType].Add(new GridPosition(cell.pos.row-1, cell.pos.col));
                    }
                    else if (cell.direction == Vector2.left)
                    {
                        elementDic[ElementSoftGuideUtil.FanObstacleType].Add(new GridPosition(cell.pos.row, cell.pos.col + 1));

                    }
                    else if(cell.direction == Vector2.right)
                    {
                        elementDic[ElementSoftGuideUtil.FanObstacleType].Add(new GridPosition(cell.pos.row, cell.pos.col - 1));
                    }
                    else
                    {
                        elementDic[ElementSoftGuideUtil.FanObstacleType].Add(new GridPosition(cell.pos.row+1, cell.pos.col));
                    }
                }
            }
        }

        //墙壁
        if(IsNeedGuide(ElementSoftGuideUtil.WallObstacleType))
        {
			// The Wall key is created whenever borders exist, even if no pair of cells qualifies;
			// such an empty set is skipped when tips are built.
			if(gridModel.borders!=null && gridModel.borders.Count>0)
			{
                elementDic.Add(ElementSoftGuideUtil.WallObstacleType, new HashSet<GridPosition>());
				foreach (KeyValuePair<int, Dictionary<int, BorderModel>> row in gridModel.borders)
				{
					foreach (KeyValuePair<int, BorderModel> col in row.Value)
					{
						int key = row.Key;
						int key2 = col.Key;
						// Border keys are on a doubled grid. An even column key is a border
						// between rows (key+1)/2 and (key-1)/2 in column key2/2; for example, keys
						// (5,4) give cells (3,2) and (2,2).
						if (key2 % 2 == 0)
						{
							int rowA = (key + 1) / 2;
							int colA = key2 / 2;
							int rowB = (key - 1) / 2;
							int colB = key2 / 2;
                            // Both cells beside the border must exist and be uncovered, otherwise
                            // neither cell is recorded.
                            if (!IsCoverWithCurtainOrPlank(rowA,colA,gridModel) && !IsCoverWithCurtainOrPlank(rowB, colB, gridModel) && gridModel.GetCellAt(rowA, colA) !=null && gridModel.GetCellAt(rowB, colB)!=null)
    						{
                                elementDic[ElementSoftGuideUtil.WallObstacleType].Add(new GridPosition(rowA, colA));
    							elementDic[ElementSoftGuideUtil.WallObstacleType].Add(new GridPosition(rowB, colB));
    						}
						}
                        else
						{
                            // An odd column key is a border between columns in row key/2; for
                            // example, keys (6,3) give cells (3,2) and (3,1).
                            int rowA = key / 2;
							int colA = (key2 + 1) / 2;
							int rowB = key / 2;
							int colB = (key2 - 1) / 2;
                            if (!IsCoverWithCurtainOrPlank(rowA, colA, gridModel) && !IsCoverWithCurtainOrPlank(rowB, colB, gridModel) && gridModel.GetCellAt(rowA, colA) != null && gridModel.GetCellAt(rowB, colB) != null)
    						{
                                elementDic[ElementSoftGuideUtil.WallObstacleType].Add(new GridPosition(key/2, (key2 + 1) / 2));
                                elementDic[ElementSoftGuideUtil.WallObstacleType].Add(new GridPosition(key/2, (key2 - 1) / 2));
    						}
						}
					}
				}

			}
        }


        //传送带
        if (IsNeedGuide(ElementSoftGuideUtil.ConveyorObstacleType))
        {
            HashSet<GridPosition> conveyorList = GetConveryList(gridModel);
            // The Conveyor key is only added when at least one conveyor cell is uncovered.
            if (conveyorList.Count > 0){
                elementDic.Add(ElementSoftGuideUtil.ConveyorObstacleType, conveyorList);
            }
        }

        //查找完毕，生成引导对话框
        if (elementDic.Count > 0)
        {
            // Tips follow the order of ElementGuideSorted, not scan order. A recorded type missing
            // from that list gets no tip, and an empty position set is skipped.
            for(int i=0; i< LevelSoftGuideConfig.Instance.ElementGuideSorted.Count; i++){
                string key = LevelSoftGuideConfig.Instance.ElementGuideSorted[i];
                if(elementDic.ContainsKey(key) && elementDic[key].Count > 0){
                    List<string> guideContents = LevelSoftGuideConfig.Instance.GetItem(key).GuideContents;
                    List<string> tipContents = new List<string>();
                    // Each guide content key is resolved through LangConfig into display text,
                    // keeping the configured order.
                    for (int j = 0; j < guideContents.Count; j++)
                    {
                        string guideContent = LangConfig.Current.GetLangByKey(guideContents[j]);
                        tipContents.Add(guideContent);
                    }
                    // key is a fresh local in each iteration, so each pair of callbacks keeps its
                    // own type. The first callback hides the mask, marks the tutorial complete and
                    // tracks 1; the second tracks 0 and shows the mask.
                    tipsParams.Add(new UsePropTipParam(PropsType.None, tipContents, key, delegate
                    {
                        LevelController.Current.gridMaskForUseProp.Hide();
                        QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<UserCommonDataModel>().TutorComplete(key);
                        Tracker.Instance.TrackElementSoftGuide(key, 1);
                    }, delegate
                    {
                        Tracker.Instance.TrackElementSoftGuide(key, 0);
                        // elementDic is read when the callback runs, not when it is built, and a
                        // copy of the set is passed so the mask cannot change the stored
                        // positions.
                        LevelController.Current.gridMaskForUseProp.Show(new HashSet<GridPosition>(elementDic[key]));
                    }));
                }
            }
        }
    }
          
    /// <summary>
    /// Dispatches on the type. Each branch reduces the recorded positions to rows, then tries a
    /// placement above the element (isTop true, row minus one) before one below it.
    /// </summary>
    private float GetGuideDialogPosY(string obstacleType,HashSet<GridPosition> positions, GridModel gridModel)
    {
        // Only TrainCarriage cells count. minY starts at 9 and maxY at 0, so the first carriage
        // row sets both. targetY ends as the row of the last carriage with subType 1 that is
        // enumerated.
        if(obstacleType == ElementSoftGuideUtil.GetElementObstacleTypeStr(ElementType.TrainCarriage))
        {
            int minY = 9;
            int maxY = 0;
            int targetY = 0;
            foreach (GridPosition position in positions)
            {
                CellModel cell = gridModel.GetCellAt(position.row, position.col);
                if (cell == null)
                {
                    continue;
                }

                if (cell.element == null || cell.element.type != ElementType.TrainCarriage)
                {
                    continue;
                }

                if (cell.element.subType == 1)
                {
                    targetY = cell.element.row;
                }
                minY = Mathf.Min(minY, cell.row);
                maxY = Mathf.Max(maxY, cell.row);
            }

            // Four candidates are tried in order: above the topmost carriage, below the
            // bottommost, above targetY, and finally below targetY with no fit check. For example,
            // carriages on rows 2 to 4 try row 1 above, then row 5 below.
            if (IsBefittingPos(minY-1, true))
            {
                return GetBestfitPos(minY-1, true);
            }

            if (IsBefittingPos(maxY+1, false))
            {
                return GetBestfitPos(maxY+1, false);
            }

            if (IsBefittingPos(targetY - 1, true))
            {
                return GetBestfitPos(targetY - 1, true);
            }

            return GetBestfitPos(targetY + 1, false);
        }

        else if(obstacleType == ElementSoftGuideUtil.ExitObstacleType)
        {
            HashSet<int> rows = new HashSet<int>();
            foreach (GridPosition position in positions)
            {
                CellModel cell = gridModel.GetCellAt(position.row, position.col);
                if (cell == null)
                {
                    continue;
                }

                // Only MusicNote cells count. The neighbour cells recorded during the scan are
                // skipped unless they also hold one, and with no match maxRow falls back to 0.
                if (cell.element == null || cell.element.type != ElementType.MusicNote)
                {
                    continue;
                }
                rows.Add(cell.row);
            }

            return GetConstSizeElementBestfitPos(rows,1);
        }

        else if (obstacleType == ElementSoftGuideUtil.TeleporterObstacleType || obstacleType == ElementSoftGuideUtil.FanObstacleType || obstacleType == ElementSoftGuideUtil.WallObstacleType)
        {
            HashSet<int> rows = new HashSet<int>();
            foreach (GridPosition position in positions)
            {
                CellModel cell = gridModel.GetCellAt(position);
                if (cell == null)
                {
                    continue;
                }
                // Every recorded cell that exists counts here, including the neighbour cells added
                // for teleporters and fans.
                rows.Add(position.row);
            }
            return GetConstSizeElementBestfitPos(rows, 1);
        }

        else if (obstacleType == ElementSoftGuideUtil.CurtainObstacleType)
        {
            int maxRow = 0;
            foreach (GridPosition position in positions)
            {
                CellModel cell = gridModel.GetCellAt(position.row, position.col);
                if (cell == null)
                {
                    continue;
                }

                // Only the top-left corner cell of each curtain counts, so each curtain
                // contributes once; maxRow is the lowest such corner.
                if (cell.HasCurtain == false || cell.isCellInCurtainLeftCornor == false)
                {
                    continue;
                }

                maxRow = Mathf.Max(maxRow, cell.row);
            }

            if (IsBefittingPos(maxRow - 1, true))
            {
                return GetBestfitPos(maxRow - 1, true);
            }

            // Below uses maxRow+3 where the other branches use maxRow+1.
            if (IsBefittingPos(maxRow + 3, false))
            {
                return GetBestfitPos(maxRow + 3, false);
            }

            //拉帘对话框会遮挡整个棋盘，此时让他停在棋盘中线
            if (maxRow > gridModel.rowSpan*0.5f)
            {
                return GetBestfitPos(gridModel.rowSpan * 0.5f-1, true);
            }
            else
            {
                return GetBestfitPos(gridModel.rowSpan * 0.5f + 1, false);
            }
        }

        else if (obstacleType == ElementSoftGuideUtil.GetObstacleObstacleTypeStr(ObstacleType.Chain))
        {
            HashSet<int> rows = new HashSet<int>();
            foreach (GridPosition position in positions)
            {
                CellModel cell = gridModel.GetCellAt(position.row, position.col);
                if (cell == null)
                {
                    continue;
                }

                // Chain guidance is placed by the Lock elements in the recorded cells, not by the
                // chain obstacles.
                if (cell.element == null || cell.element.type != ElementType.Lock)
                {
                    continue;
                }
                rows.Add(cell.row);
            }

            return GetConstSizeElementBestfitPos(rows, 1);
        }

        else if(obstacleType == ElementSoftGuideUtil.PlankObstaclType)
        {
            Dictionary<int, HashSet<int>> positionDic = new Dictionary<int, HashSet<int>>();
            int index = 0;

            foreach (GridPosition position in positions)
            {
                CellModel cell = gridModel.GetCellAt(position.row, position.col);
                if (cell == null)
                {
                    continue;
                }

                // Each plank is counted once at its top-left corner and stored as a group of its
                // top and bottom rows. For example, a plank at row 2 with rowSpan 3 gives {2, 4}.
                if (cell.HasPlank == false || cell.isCellInPlankLeftCornor == false)
                {
                    continue;
                }
                positionDic.Add(index, new HashSet<int>());
                positionDic[index].Add(cell.row);
                positionDic[index].Add(cell.row + cell.Plank.rowSpan - 1);
                index++;
            }
            return GetVaraiSizeElementBeiftPos(positionDic, true);
        }

        else if(obstacleType == ElementSoftGuideUtil.ConveyorObstacleType)
        {
            // The recorded positions are ignored. Each belt is rebuilt from
            // gridModel.conveyorBelts as its own group of uncovered rows, and a belt whose cells
            // are all covered is dropped.
            Dictionary<int, HashSet<int>> positionDic = new Dictionary<int, HashSet<int>>();

            for(int i=0;i<gridModel.conveyorBelts.Count;i++)
            {
                ConveyorBelt conveyor = gridModel.conveyorBelts[i];
                positionDic.Add(i, new HashSet<int>());

                for(int j=0;j<conveyor.conveyorCells.Count;j++)
                {
                    if (IsCoverWithCurtainOrPlank(conveyor.conveyorCells[j].row, conveyor.conveyorCells[j].col, gridModel))
                    {
                        continue;
                    }
                    positionDic[i].Add(conveyor.conveyorCells[j].row);
                }

                if (positionDic[i].Count == 0)
                {
                    positionDic.Remove(i);
                }
            }

            return GetVaraiSizeElementBeiftPos(positionDic, false);
        }
        else if(obstacleType == ElementSoftGuideUtil.GetElementObstacleTypeStr(ElementType.MiceBox))
        {
            HashSet<int> rows = new HashSet<int>();
            foreach (GridPosition position in positions)
            {
                CellModel cell = gridModel.GetCellAt(position.row, position.col);
                if (cell == null)
                {
                    continue;
                }

                if (cell.HasMice == false)
                {
                    continue;
                }
                rows.Add(cell.row);
            }

            return GetConstSizeElementBestfitPos(rows, 1);
        }
        else if (obstacleType == ElementSoftGuideUtil.GetElementObstacleTypeStr(ElementType.Button))
        {
            // Buttons are grouped by subType, so each group holds the rows of the buttons sharing
            // that subType.
            Dictionary<int, HashSet<int>> positionDic = new Dictionary<int, HashSet<int>>();

            foreach (GridPosition position in positions)
            {
                CellModel cell = gridModel.GetCellAt(position);
                if (cell == null)
                {
                    continue;
                }

                if (cell.element == null || cell.element.type != ElementType.Button)
                {
                    continue;
                }
                if(!positionDic.ContainsKey(cell.element.subType))
                {
                    positionDic.Add(cell.element.subType, new HashSet<int>());
                }
                positionDic[cell.element.subType].Add(cell.row);
            }
            return GetVaraiSizeElementBeiftPos(positionDic, false);
        }
        else
        {
            //默认是例如障碍，容器，棉花糖，书本等固定格子坐标的物体(目前肯定没法跟可容器相关的物体使用关联性提示而生硬的 if else 判断两者)
            HashSet<int> rows = new HashSet<int>();
            // rowSpan keeps the span of the last match found, so the placement below assumes every
            // match has that height.
            int rowSpan = 0;

            foreach (GridPosition position in positions)
            {
                CellModel cell = gridModel.GetCellAt(position);

                if (cell == null)
                {
                    continue;
                }
                // Elements, additions and obstacles only count at their anchor position, so a
                // piece covering several cells adds its row once. Collections and dye rugs count
                // on every cell.
                if(cell.element != null && ElementSoftGuideUtil.GetElementObstacleTypeStr(cell.element.type, cell.element.color)== obstacleType && cell.element.position == cell.pos)
                {
                    rowSpan = cell.element.rowSpan;
                    rows.Add(position.row);
                }
                else if (cell.addition != null && ElementSoftGuideUtil.GetAddtionObstacleTypeStr(cell.addition.type) == obstacleType && cell.addition.position == cell.pos)
                {
                    rowSpan = cell.addition.rowSpan;
                    rows.Add(position.row);
                }
                else if (cell.HasCollection() && ElementSoftGuideUtil.GetCollectionObstacleTypeStr(cell.collectionModel.type) == obstacleType)
                {
                    rowSpan = 1;
                    rows.Add(position.row);
                }
                else if (cell.HasObstacle() && ElementSoftGuideUtil.GetObstacleObstacleTypeStr(cell.obstacle.type) == obstacleType && cell.obstacle.position == cell.pos)
                {
                    rowSpan = cell.obstacle.rowSpan;
                    rows.Add(position.row);
                }
                else if (cell.HasDyeRug() && obstacleType == ElementSoftGuideUtil.DyeRugObstacleType)
                {
                    rowSpan = 1;
                    rows.Add(position.row);
                }
            }       
            return GetConstSizeElementBestfitPos(rows, rowSpan);
        }
    }
  

    //针对可变尺寸元素的吐司坐标计算
    private float GetVaraiSizeElementBeiftPos(Dictionary<int, HashSet<int>> elementDic,bool isCenter)
    {
        // maxRow is the lowest bottom row of any group, maxTopRow is the largest top row, and
        // minBottomRow (starting at 9) is the smallest bottom row. centerPos keeps only the
        // midpoint of the last group enumerated.
        int maxRow = 0;
        float centerPos = 0;
        int maxTopRow = 0;
        int minBottomRow = 9;

        foreach(KeyValuePair<int, HashSet<int>> item in elementDic){
            int topRow = 9;
            int bottomRow = 0;

            foreach (int row in item.Value)
            {
                topRow = Mathf.Min(topRow, row);
                bottomRow = Mathf.Max(bottomRow, row);
            }
            maxRow = Mathf.Max(maxRow, bottomRow);
            centerPos = (topRow + bottomRow) * 0.5f;
            maxTopRow = Mathf.Max(maxTopRow,topRow);
            minBottomRow = Mathf.Min(minBottomRow, bottomRow);
        }

        // For example, groups {1,3} and {5,6} give maxTopRow 5 and minBottomRow 3, so the
        // candidates are above row 4 and then below row 4.
        if (IsBefittingPos(maxTopRow - 1, true))
        {
            return GetBestfitPos(maxTopRow - 1, true);
        }

        if (IsBefittingPos(minBottomRow + 1, false))
        {
            return GetBestfitPos(minBottomRow + 1, false);
        }

        // If neither candidate fits, the dialog goes above one row before centerPos when isCenter
        // is set, or above maxRow-1 otherwise, with no fit check.
        if (isCenter)
        {
            return GetBestfitPos(centerPos - 1, true);
        }
        else
        {
            return GetBestfitPos(maxRow - 1, true);
        }
    }

    //针对固定格子坐标的元素的吐司坐标计算 
    private float GetConstSizeElementBestfitPos(HashSet<int> rows,int rowSpan)
    {
        // With an empty set, maxRow stays 0, so the candidates become row -1 above and row rowSpan
        // below.
        int maxRow=0;
        foreach (int row in rows)
        {
            maxRow = Mathf.Max(maxRow, row);
        }

        if (IsBefittingPos(maxRow - 1, true))
        {
            return GetBestfitPos(maxRow - 1, true);
        }
        // The fallback goes below the element's last row. For example, rows {2,4} with rowSpan 2
        // try row 3 above, then row 6 below with no fit check.
        return GetBestfitPos(maxRow + rowSpan, false);
    }


    private bool IsBefittingPos(float row, bool isTop)
    {
        // With no predicate supplied, every candidate fits, so each caller takes its first
        // candidate.
        if (_isBestFitPos == null)
        {
            return true;
        }
        return _isBestFitPos(row, isTop);
    }

    private float GetBestfitPos(float posY, bool isTop)
    {
        if (_getBestfitPos == null)
        {
            return 0f;
        }
        return _getBestfitPos(posY, isTop);
    }

    //根据已完成的软引导列表判断是否需要引导
    private bool IsNeedGuide(string obstacleType)
    {
        // The cheat flag forces every type to be guided, whatever the completion records say.
        if (CheatPanel.openLevelSoftGuide)
        {
            return true;
        }
        // Without a GameManager or user, nothing is treated as needing a guide.
        if (QuabeRex.Singleton<GameManager>.Instance == null || QuabeRex.Singleton<GameManager>.Instance.User == null)
        {
            return false;
        }
        return !QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<UserCommonDataModel>().IsTutorCompleted(obstacleType);
    }

    //棋盘格上是否被窗帘，砖块给覆盖
    private bool IsCoverWithCurtainOrPlank(int row,int col,GridModel gridModel)
    {
        CellModel cell = gridModel.GetCellAt(row, col);
        //棋盘格上是否被砖块覆盖
        if (gridModel.HasPlankAtPos(row, col))
        {
            return true;
        }
        if (cell == null)
        {
            return false;
        }

        //棋盘格上是否被拉紧的窗帘覆盖
        return cell.HasCurtain && !cell.Curtain.isOpen;
    }

    private HashSet<GridPosition> GetConveryList(GridModel gridModel)
    {
        // Collects only uncovered conveyor cells from every belt; the set removes duplicate
        // positions.
        HashSet<GridPosition> converyList = new HashSet<GridPosition>();

        if (gridModel.conveyorBelts == null)
        {
            return converyList;
        }

        for (int i = 0; i < gridModel.conveyorBelts.Count; i++)
        {
            ConveyorBelt conveyor = gridModel.conveyorBelts[i];

            for (int j = 0; j < conveyor.conveyorCells.Count; j++)
            {
                if (IsCoverWithCurtainOrPlank(conveyor.conveyorCells[j].row , conveyor.conveyorCells[j].col, gridModel))
                {
                    continue;
                }
                converyList.Add(conveyor.conveyorCells[j].pos);
            }
        }
        return converyList;
    }

    //判断一个格子模型上的引导元素
    private HashSet<string> GetCellModelVaildOnstacleList(CellModel cell)
    {
        HashSet<string> vaildOnstacleList = new HashSet<string> ();
        if (cell == null)
        {
            return vaildOnstacleList;
        }

        //检查格子模型上窗帘
        if (cell.HasCurtain)
        {
            string curtianStr = ElementSoftGuideUtil.CurtainObstacleType;
            if (IsNeedGuide(curtianStr))
            {
                vaildOnstacleList.Add(curtianStr);
            }

            // A closed curtain hides the cell, so nothing under it is reported.
            if(cell.Curtain.isOpen==false)
            {
                //如果有拉紧的窗帘覆盖整个格子模型（模型一般也不会单独出现，所以说不计算其他玩意），其元素是看不见的，不要检查其他元素
                return vaildOnstacleList;
            }
        }
        //检查格子模型上模型有没有地板
        if (cell.HasPlank)
        {
            string plankStr = ElementSoftGuideUtil.PlankObstaclType;
            if (IsNeedGuide(plankStr))
            {
                vaildOnstacleList.Add(plankStr);
            }
            //如果有地板，其他模型也看不见了
            return vaildOnstacleList;
        }

        if (cell.HasAddition())
        {
            string str = ElementSoftGuideUtil.GetAddtionObstacleTypeStr(cell.addition.type);
            if (IsNeedGuide(str))
            {
                vaildOnstacleList.Add(str);
            }
        }

        if (cell.HasCollection())
        {
            string str = ElementSoftGuideUtil.GetCollectionObstacleTypeStr(cell.collectionModel.type);

            if (IsNeedGuide(str))
            {
                vaildOnstacleList.Add(str);
            }
        }

        if (cell.HasObstacle())
        {
            string str = ElementSoftGuideUtil.GetObstacleObstacleTypeStr(cell.obstacle.type);

            if (IsNeedGuide(str))
            {
                vaildOnstacleList.Add(str);
            }
        }

        if (cell.HasElement())
        {
            ElementType type = cell.element.type;
            string str = ElementSoftGuideUtil.GetElementObstacleTypeStr(type, cell.element.color);
            // Element types that map to an empty string, such as TrainStation, are skipped.
            if (!string.IsNullOrEmpty(str) && IsNeedGuide(str))
            {
                vaildOnstacleList.Add(str);
            }
        }

        if(cell.HasDyeRug() && IsNeedGuide(ElementSoftGuideUtil.DyeRugObstacleType))
        {
            vaildOnstacleList.Add(ElementSoftGuideUtil.DyeRugObstacleType);
        }

        return vaildOnstacleList;
    }

    //检查新道具的软引导
    private void CheckNewPropSoftTutorial(LevelModel level,List<UsePropTipParam> tipsParams)
    {
        UserCommonDataModel user = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<UserCommonDataModel>();
        // Each booster flag is set before the level is compared with the unlock level, so the
        // booster is considered only once, even on a level at or below its unlock level.
        if (!user.HasPassBroomTutorial)
        {
            user.HasPassBroomTutorial = true;
            // For example, if Broom unlocks at level 10, level 10 adds no tip while level 11 does.
            if (level.id > PropConfig.Current.GetPropUnlockLevel(PropsType.Broom))
            {
                UsePropTipParam tipsParam = new UsePropTipParam(PropsType.Broom, LangConfig.Current.GetLangByKey("NewBooster1InLevel"), null);
                tipsParams.Add(tipsParam);
            }
        }
        if (!user.HasPassGloveTutorial)
        {
            user.HasPassGloveTutorial = true;
            if (level.id > PropConfig.Current.GetPropUnlockLevel(PropsType.Glove))
            {
                UsePropTipParam tipsParam = new UsePropTipParam(PropsType.Glove, LangConfig.Current.GetLangByKey("NewBooster2InLevel"), null);
                tipsParams.Add(tipsParam);
            }
        }
    }
}
