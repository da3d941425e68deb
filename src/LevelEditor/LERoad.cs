/*
 * Models one railroad tile in the level editor. It stores its entry and exit directions as indices
 * into fourDirections, plus a destination flag. Editing goes through SetData or UpdateDirection,
 * which adjust the indices and redraw the sprite once the component has started. Serialize and
 * Deserialize translate the indices to and from the "roadNode" JSON entry. In that entry, the
 * entry side is stored as the opposite of the in-direction and the exit side as the out-direction
 * itself. When the tile is a destination, the dependency methods keep a TrainStation LEElement on
 * the same cell.
 */
using System.Collections.Generic;
using UnityEngine;

using QuabeRex.Utils;

namespace LevelEditor
{
    public class LERoad : LECellProperty {
        /// <summary>
        /// Index into fourDirections of the direction the track is entered from; Serialize and
        /// UpdateView index with it directly, so it must stay in range.
        /// </summary>
        [SerializeField]
        private int _inDirectionIndex;
        [SerializeField]
        private int _outDirectionIndex;

        /// <summary>
        /// When set, the cell must also carry a TrainStation element; see GetDependentElementType.
        /// </summary>
        [SerializeField]
        private bool _isDestination;

        public Direction inDirection {
            get { return fourDirections[_inDirectionIndex]; }
            private set {
                // A direction not found in fourDirections (for example None) gives -1 and leaves
                // the stored index unchanged, so invalid input is silently ignored.
                int index = System.Array.IndexOf(fourDirections, value);
                if (index >= 0)
                {
                    _inDirectionIndex = index;
                }
            }
         }

    public Direction outDirection {
            get { return fourDirections[_outDirectionIndex]; }
            private set {
                int index = System.Array.IndexOf(fourDirections, value);
                if (index >= 0)
                {
                    _outDirectionIndex = index;
                }
            }
         }

        public override string PropertyName() {
            return "Railroad";
        }

        /// <summary>
        /// With the defaults both ends point Right, which UpdateView draws as a straight piece.
        /// </summary>
        public void SetData(Direction inDirection = Direction.Right, Direction outDirection = Direction.Right) {
            this.inDirection = inDirection;
            this.outDirection = outDirection;
            // Run before the redraw so the required station element exists or is retyped whenever
            // the road is configured.
            ValidateDependencies();
            // Before start the view is not refreshed here; the redraw is left until the component
            // has started.
            if (_isStarted)
            {
                UpdateView();
            }
        }

        //更新方向
        public override bool UpdateDirection(Direction direction, bool isOut, bool reset) {
            if (direction == Direction.None)
            {
                return false;
            }

            // The old indices are kept so the return value reports only a real change, which also
            // avoids redundant redraws.
            int cacheInIndex = _inDirectionIndex;
            int cacheOutIndex = _outDirectionIndex;

            if (reset)
            {
                inDirection = direction;
                outDirection = direction;
            } 
            else
            {
                Vector2 dirIn = DirectionUtil.dirToV2(direction);
                Vector2 curInDir = DirectionUtil.dirToV2(inDirection);
                Vector2 curOutDir = DirectionUtil.dirToV2(outDirection);

                // In and out are perpendicular, so the piece is currently a turn; equal or
                // opposite directions fall to the else branch.
                bool isTurn = Vector2.Dot(curInDir, curOutDir) == 0;
                if (isTurn)
                {
                    // In a turn, a new direction lying along the current in-axis (dot of magnitude
                    // 1) replaces the entry, otherwise one along the out-axis replaces the exit.
                    // Example: in Right, out Up, new Left gives in Left, out Up.
                    if (Mathf.Abs(Vector2.Dot(dirIn, curInDir)) == 1)
                    {
                        inDirection = direction;
                    }
                    else if (Mathf.Abs(Vector2.Dot(dirIn, curOutDir)) == 1)
                    {
                        outDirection = direction;
                    }
                }
                else 
                {
                    // On a straight piece, a perpendicular direction bends one end into a turn,
                    // chosen by isOut. Example: in Right, out Right, new Up with isOut true gives
                    // out Up.
                    if (Mathf.Abs(Vector2.Dot(dirIn, curInDir)) == 0)
                    {
                        if (isOut)
                        {
                            outDirection = direction;
                        }
                        else
                        {
                            inDirection = direction;
                        }
                    }
                    else
                    {
                        // A direction along the straight axis re-aims both ends, keeping the piece
                        // straight.
                        inDirection = direction;
                        outDirection = direction;
                    }
                }
            }

            bool result = (_inDirectionIndex != cacheInIndex || _outDirectionIndex != cacheOutIndex);
            if (result && _isStarted)
            {
                UpdateView();
            }
            return result;
        }

        public override bool Equals(LECellProperty other) {
            LERoad otherElement = other as LERoad;
            // Casting to object makes this a plain reference null check, bypassing any overloaded
            // == on the type.
            if ((object)otherElement != null)
            {
                // Equality covers only the two indices and the destination flag, not any
                // base-class state.
                return otherElement._inDirectionIndex == _inDirectionIndex && 
                        otherElement._outDirectionIndex == _outDirectionIndex &&
                         otherElement._isDestination == _isDestination;
            }
            return false;
        }

        public override bool CopyFrom(LECellProperty other) {
            LERoad other2Element = other as LERoad;
            if (other2Element == null)
            {
                return false;
            }

            _inDirectionIndex = other2Element._inDirectionIndex;
            _outDirectionIndex = other2Element._outDirectionIndex;
            _isDestination = other2Element._isDestination;
            // The road's own fields are copied first; the overall result comes from the base copy.
            return base.CopyFrom(other);
        }

        public override void OnRemoveFromCell() {
            // Any TrainStation element this road depends on is removed before the base detaches
            // the property.
            RemoveDependencies();
            base.OnRemoveFromCell();
        }

        /// <summary>
        /// Returns false only when the road is a destination on a cell whose LEElement is missing
        /// or not a TrainStation; with no owning cell it reports true.
        /// </summary>
        public override bool CheckDependencies() {
            ElementType elementType = GetDependentElementType();
            if (elementType != ElementType.None)
            {
                LECellView owner = cellView;
                if (owner != null)
                {
                    LEElement element = owner.GetProperty<LEElement>();
                    if (element == null || element.type != elementType)
                    {
                        return false;
                    }
                }
            }
            return true; 
        }

        public override void ValidateDependencies() {
            ElementType elementType = GetDependentElementType();
            if (elementType != ElementType.None)
            {
                LECellView owner = cellView;
                if (owner != null)
                {
                    LEElement element = owner.GetProperty<LEElement>();
                    if (element == null)
                    {
                        // Without a current manager no element can be created, so the dependency
                        // stays unsatisfied until a later validation.
                        if (LECellViewManager.Current != null)
                        {
                            element = LECellViewManager.Current.CreateCellProperty<LEElement>();
                            element.SetData(elementType);
                            owner.AddProperty(element);
                        }
                    } else if (element.type != elementType)
                    {
                        element.SetData(elementType);
                    }
                }
            } else {
                // A non-destination road clears any TrainStation element it may have added
                // earlier.
                RemoveDependencies();
            }
        }

        public override bool CanDeserialize(MTJSONObject cellData) {
            return cellData["roadNode"] != null;
        }

        public override bool Deserialize(MTJSONObject cellData) {
            MTJSONObject roadObj = cellData["roadNode"];
            if (roadObj != null)
            {
                // An entry side names the neighbour the track comes from, so it maps to the
                // opposite direction; the exit side maps straight across.
                Direction inDirection =  ParseEntrySideToInDirection((RoadNodeModel.NextRoadNodeDirection)roadObj.GetInt("entrySide"));
                Direction outDirection = ParseExitSideToOutDirection((RoadNodeModel.NextRoadNodeDirection)roadObj.GetInt("exitSide"));
                // If one side is missing, it copies the other so the tile loads as a straight
                // piece.
                if (inDirection == Direction.None)
                {
                    inDirection = outDirection;
                } else if (outDirection == Direction.None)
                {
                    outDirection = inDirection;
                }
                this._inDirectionIndex = GetFourDirectionIndex(inDirection, 3);
                this._outDirectionIndex = GetFourDirectionIndex(outDirection, 3);
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override bool Serialize(MTJSONObject cellData) {
            MTJSONObject roadObj = cellData["roadNode"];
            // A missing or non-dictionary "roadNode" value is replaced with a fresh dictionary
            // before writing.
            if (roadObj == null || !roadObj.isDict) {
                roadObj = MTJSONObject.CreateDict();
                cellData.Add("roadNode", roadObj);
            }

            // Round trip example: in-direction Right is written as entry side Left, and
            // Deserialize maps Left back to Right.
            roadObj.Set("entrySide", (int)ParseInDirectionToEntrySide(fourDirections[_inDirectionIndex]), true);
            roadObj.Set("exitSide", (int)ParseOutDirectionToExitSide(fourDirections[_outDirectionIndex]), true);

            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData) {
            cellData.Remove("roadNode");
        }

        protected override void UpdateView() {
            Direction outDirection = fourDirections[_outDirectionIndex];
            Vector2 outVal = DirectionUtil.dirToV2(outDirection);
            Direction inDirection = fourDirections[_inDirectionIndex];
            Vector2 inVal = DirectionUtil.dirToV2(inDirection);
            // Any pair of unequal directions is treated as a turn, including opposite ones.
            bool isTrun = outDirection != inDirection;
            // The sign of the 2D cross product of out and in tells which way the turn bends. Turns
            // with a non-positive value use the sprite mirrored on x.
            bool isFlip = isTrun && outVal.x * inVal.y - outVal.y * inVal.x <= 0;

            string resName = "LERailroad";
            Vector3 viewScale = new Vector3(1, 1, 1); 
            Vector3 viewAngle = new Vector3(0,0,0);
            resName += isTrun ? "Turn" : "Forward";
            if (isFlip)
            {
                viewScale.x = - viewScale.x;
            }
            // The rotation is chosen from the exit direction. A mirrored turn uses the angle
            // opposite to the unmirrored one, so its exit still lines up after the x flip.
            if (outDirection == Direction.Up)
            {
                viewAngle.z = isTrun && isFlip? 90 : -90;
            } else if (outDirection == Direction.Down)
            {
                viewAngle.z = isTrun && isFlip? -90 : 90;
            } else if (outDirection == Direction.Left)
            {
                viewAngle.z = isTrun && isFlip? 180 : 0;
            } else 
            {
                viewAngle.z = isTrun && isFlip? 0 : 180;
            }
            // Sprite, scale and rotation are all set before the base refresh runs.
            SetSprite(LEAssets.current.GetSprite(resName));
            transform.localScale = viewScale;
            transform.localEulerAngles = viewAngle;
            base.UpdateView();
        }

        /// <summary>
        /// Inverse of ParseInDirectionToEntrySide; any other value yields None, which Deserialize
        /// then replaces with the other side.
        /// </summary>
        private Direction ParseEntrySideToInDirection(RoadNodeModel.NextRoadNodeDirection entrySide) {
            switch (entrySide)
            {
                case RoadNodeModel.NextRoadNodeDirection.Up:
                    return Direction.Down;
                case RoadNodeModel.NextRoadNodeDirection.Down:
                    return Direction.Up;
                case RoadNodeModel.NextRoadNodeDirection.Right:
                    return Direction.Left;
                case RoadNodeModel.NextRoadNodeDirection.Left:
                    return Direction.Right;
                default:
                    return Direction.None;
            }
        }

        /// <summary>
        /// Unknown directions, None included, serialize as None.
        /// </summary>
        private RoadNodeModel.NextRoadNodeDirection ParseInDirectionToEntrySide(Direction inDirection) {
            switch (inDirection)
            {
                case Direction.Up:
                    return RoadNodeModel.NextRoadNodeDirection.Down;
                case Direction.Down:
                    return RoadNodeModel.NextRoadNodeDirection.Up;
                case Direction.Left:
                    return RoadNodeModel.NextRoadNodeDirection.Right;
                case Direction.Right:
                    return RoadNodeModel.NextRoadNodeDirection.Left;
                default:
                    return RoadNodeModel.NextRoadNodeDirection.None;
            }
        }

        /// <summary>
        /// Exit sides and out-directions share the same orientation, so this mapping is one-to-one.
        /// </summary>
        private Direction ParseExitSideToOutDirection(RoadNodeModel.NextRoadNodeDirection exitSide) {
            switch (exitSide)
            {
                case RoadNodeModel.NextRoadNodeDirection.Up:
                    return Direction.Up;
                case RoadNodeModel.NextRoadNodeDirection.Down:
                    return Direction.Down;
                case RoadNodeModel.NextRoadNodeDirection.Left:
                    return Direction.Left;
                case RoadNodeModel.NextRoadNodeDirection.Right:
                    return Direction.Right;
                default:
                    return Direction.None;
            }
        }

        private RoadNodeModel.NextRoadNodeDirection ParseOutDirectionToExitSide(Direction outDirection) {
           switch (outDirection)
            {
                case Direction.Up:
                    return RoadNodeModel.NextRoadNodeDirection.Up;
                case Direction.Down:
                    return RoadNodeModel.NextRoadNodeDirection.Down;
                case Direction.Left:
                    return RoadNodeModel.NextRoadNodeDirection.Left;
                case Direction.Right:
                    return RoadNodeModel.NextRoadNodeDirection.Right;
                default:
                    return RoadNodeModel.NextRoadNodeDirection.None;
            } 
        }

        /// <summary>
        /// Only destination roads depend on an element; all others return None, which makes
        /// CheckDependencies pass.
        /// </summary>
        private ElementType GetDependentElementType() {
            ElementType elementType = ElementType.None ;
            if (_isDestination)
            {
                elementType = ElementType.TrainStation;
            } 
            return elementType;
        }

        private void RemoveDependencies() {
            LECellView owner = cellView;
            if (owner != null)
            {
                LEElement element = owner.GetProperty<LEElement>();
                if (element != null)
                {
                    // Only a TrainStation element is removed, so any other element type placed on
                    // the cell is left alone.
                    switch (element.type)
                    {
                        case ElementType.TrainStation:
                            owner.RemoveProperty(typeof(LEElement));
                            break;
                    }
                }
            }
        }
    }
}
