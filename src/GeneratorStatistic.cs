/*
 * The last six generated prototypes are kept in a ring buffer to report whether the most recent
 * few share one ordinary color. AddHistoryEP writes the next slot, LastSameColor walks back from
 * the newest entry, and ClearRoundEnd empties the buffer.
 */
using UnityEngine;

public class GeneratorStatistic 
{
    public class Item
    {
        public ElementPrototype ep;
        public Item(ElementPrototype ep)
        {
            this.ep = ep;
        }
    }

    const int HISTORY_LENGTH = 6;
    /// <summary>
    /// -1 means empty, so the first add lands in slot 0.
    /// </summary>
    int _indexLastHis = -1;
    Item[] _historyEP = new Item[HISTORY_LENGTH];

    public GeneratorStatistic()
    {
        
    }

    public void ClearRoundEnd()
    {
        _indexLastHis = -1;
        _historyEP = new Item[HISTORY_LENGTH];
    }

    public void AddHistoryEP(ElementPrototype ep)
    {
        _indexLastHis++;
        // Wraps from slot 5 back to slot 0, overwriting the oldest entry.
        _indexLastHis %= HISTORY_LENGTH;
        _historyEP[_indexLastHis] = new Item(ep);
    }

    //get index of: _indexLastHis - (length-1) TO _indexLastHis;
    public ElementColor LastSameColor(int length)
    {
        // More than six entries cannot be checked and are logged as an error.
        if (length > HISTORY_LENGTH)
        {
            BelraNo.LogError("LastIsSameColor length not support:"+ length);
            return ElementColor.None;
        }
        if (length < 1)
        {
            return ElementColor.None;
        }
        int count = 0;
        ElementColor retEleColor = ElementColor.None;

        int index = _indexLastHis;
        for (; count < length; count++)
        {
            if (index < 0)
            {
                // Walking back past slot 0 continues from slot 5. On an empty or short history
                // that slot is null, giving None.
                index += HISTORY_LENGTH;
            }
            var item = _historyEP[index];
            if (null != item && null != item.ep)
            {
                int type = (int)item.ep.Color;
                // Colors outside the open range from 0 to MAX, such as None, end the check with
                // None.
                if (type > 0 && type < (int)ElementColorLogic.MAX)
                {
                    if ((int)retEleColor == 0)
                    {
                        retEleColor = item.ep.Color;
                    }
                    else if ( retEleColor != item.ep.Color)
                    {
                        return ElementColor.None;
                    }
                }
                else
                {
                    return ElementColor.None;
                }
            }
            else
            {
                return ElementColor.None;
            }

            index -= 1;
        }
        // Example: length 3 with the last three red gives red; red, red, blue gives None.
        return retEleColor;
    }
}
