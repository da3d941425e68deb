/*
 * Represents a plank that covers a rectangle of cells and is tied to one kind of element, with a
 * capacity taken from config. TargetID builds a key from the plank's settings, and GetElementID
 * builds one from an element by the same rules. Jelly keys depend on color, and several bomb
 * subtypes share one key.
 */
using System;
using UnityEngine;


public class PlankModel : ItemModel
{
    public int Index;
    public int TargetSubType;
    public int Capacity;
    /// <summary>
    /// These defaults apply only with the parameterless constructor; the config constructor
    /// overwrites them.
    /// </summary>
    public ElementType TargetType = ElementType.Jelly;
    public ElementColor TargetColor = ElementColor.Red;
    public PlankModel ()
    {
    }

    public PlankModel(PlankConfig config, int row, int col)
    {
        _row = row; _col = col;

        Index = config.Index;
        _rowSpan = config.RowSpan;
        _colSpan = config.ColSpan;
        this.TargetType = config.TargetType;
        TargetSubType = config.TargetSubType;
        TargetColor = config.TargetColor;
        Capacity = config.Capacity;
    }

    public string TargetID
    {
        get
        {
            if (this.TargetType == ElementType.Jelly)
            {
                // The color enum name is appended, so a red jelly gives "JellyRed".
                return this.TargetType.ToString() + TargetColor;
            }
            else if (this.TargetType == ElementType.MarkedJelly)
            {
                return "MarkedJelly";
            }
            else if(this.TargetType == ElementType.Bomb)
            {
                // Bomb subtypes 1, 2 and 9 share one key; other bomb subtypes fall through to the
                // general form below.
                if (TargetSubType == 1 || TargetSubType == 2 || TargetSubType == 9)
                {
                    return "bomb_hengshu";
                }
            }

            // The general form joins type, subtype and color, so a bomb of subtype 3 colored Red
            // gives "Bomb3Red".
            return this.TargetType.ToString() + TargetSubType + TargetColor;
        }
    }

    public static string GetElementID(ElementModel model)
    {
        if (model == null)
        {
            // A null element gives an empty string.
            return string.Empty;
        }

        if (model.type == ElementType.Jelly)
        {
            return model.type.ToString() + model.color;
        }
        else if (model.type == ElementType.MarkedJelly)
        {
            return "MarkedJelly";
        }
        else if (model.type == ElementType.Bomb)
        {
            if (model.subType == 1 || model.subType == 2 || model.subType == 9)
            {
                return "bomb_hengshu";
            }
        }
        return model.type.ToString() + model.subType + model.color;

    }

    public bool IsCoverPos(int row, int col)
    {
        // The covered area includes the anchor but not the far edges: anchor row 2, column 3 with
        // rowSpan 2 and colSpan 1 covers rows 2 and 3 in column 3 only.
        if (row < _row || col < _col)
        {
            return false;
        }
        if (row >= _row + rowSpan || col >= _col + colSpan)
        {
            return false;
        }

        return true;
    }
}
