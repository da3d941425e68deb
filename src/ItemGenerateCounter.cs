/*
 * Generation is tracked per prototype: counts this round, counts in total, counts on the board for
 * registered prototypes, and a history for color checks. CountEP is called for each spawn. Setup
 * starts a round by zeroing round counts, rescanning the board for every registered on-board
 * prototype and clearing the history. Key and train ticket are paired with door and train
 * carriage, whose board counts are registered at construction so GetBoardRelyOnCounts can report
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemGenerateCounter
{
    public Dictionary<ElementPrototype, int> roundGeneCount;
    public Dictionary<ElementPrototype, int> totalGeneCount;
    public Dictionary<ElementPrototype, int> countsOnBoard;
    /// <summary>
    /// Maps an element type to the type it depends on.
    /// </summary>
    Dictionary<ElementType, ElementType> _relyOnElementTypeKeyPair;
    /// <summary>
    /// One prototype per depended-on type, used as its key in countsOnBoard.
    /// </summary>
    Dictionary<ElementType, ElementPrototype> _relyOnElementTypeCounter;

    GeneratorStatistic _statistic;

    int _spawnTotalThisRound;


    public ItemGenerateCounter()
    {
        roundGeneCount = new Dictionary<ElementPrototype, int>();
        totalGeneCount = new Dictionary<ElementPrototype, int>();
        countsOnBoard = new Dictionary<ElementPrototype, int>();
        _statistic = new GeneratorStatistic();
        _spawnTotalThisRound = 0;

        _relyOnElementTypeKeyPair = new Dictionary<ElementType, ElementType>();
        _relyOnElementTypeKeyPair.Add(ElementType.Key, ElementType.Door);
        _relyOnElementTypeKeyPair.Add(ElementType.TrainTicket, ElementType.TrainCarriage);
        
        _relyOnElementTypeCounter = new Dictionary<ElementType, ElementPrototype>();
        foreach (ElementType eType in _relyOnElementTypeKeyPair.Values)
        {
            AddRelyOnEP(eType);
        }


    }

    public GeneratorStatistic statistic
    {
        get { return _statistic; }
    }

    public int SpawnTotalThisRound
    {
        get { return _spawnTotalThisRound; }
    }


    void AddRelyOnEP(ElementType elementType)
    {
        ElementPrototype prototype = ElementPrototype.Create(elementType, ElementColor.None, 0, 1);
        _relyOnElementTypeCounter.Add(elementType, prototype);
        RegisterCountsOnBoard(prototype);
    }
    /// <summary>
    /// Example: a Key prototype maps to Door and returns the door count from the last board scan. A
    /// null prototype, type None or any type without a pairing gives -1.
    /// </summary>
    public int GetBoardRelyOnCounts(ElementPrototype type)
    {
        if (type == null)
            return -1;
        if (type.Type == ElementType.None)
            return -1;

        ElementType relyOnElemnetType = ElementType.None;
        ElementPrototype relyOnElemnetProto = null;
        int count = -1;
        if (_relyOnElementTypeKeyPair.TryGetValue (type.Type,out relyOnElemnetType))
        {
            if (_relyOnElementTypeCounter.TryGetValue(relyOnElemnetType, out relyOnElemnetProto))
            {
                if (countsOnBoard.TryGetValue(relyOnElemnetProto, out count))
                {
                    return count;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Each prototype starts at zero for round and total; a duplicate in the list makes
    /// Dictionary.Add throw.
    /// </summary>
    public void RegisterAllElementPrototypes(List<ElementPrototype> elemPrototypes)
    {
        string str = "AllRegsiteredPrototypes:";
        for (int i = 0; i < elemPrototypes.Count; ++i)
        {
            var ep = elemPrototypes[i];
            roundGeneCount.Add(ep, 0);
            totalGeneCount.Add(ep, 0);
            str += "\n" + ep;
        }
    }
    public void RegisterCountsOnBoard(ElementPrototype proto)
    {
        // Registering twice is harmless; the existing count is kept.
        if (!countsOnBoard.ContainsKey(proto))
            countsOnBoard.Add(proto, 0);
    }
    
    public void CountEP(ElementPrototype ep)
    {
        _spawnTotalThisRound++;
		CountPrototype(ep);
        _statistic.AddHistoryEP(ep);
    }
    /// <summary>
    /// Recurses through CountedEp, so a prototype A counting as B increments both A and B. Each
    /// must be registered.
    /// </summary>
    void CountPrototype(ElementPrototype ep)
    {
        roundGeneCount[ep]++;
        totalGeneCount[ep]++;
        if(ep.CountedEp != null)
        {
            CountPrototype(ep.CountedEp);
        }
    }

    /// <summary>
    /// Round counts are cleared before the board scan and history reset; every step runs whatever
    /// the argument is.
    /// </summary>
    public void Setup(bool swapDoneThisRound)
    {
        _spawnTotalThisRound = 0;
        CleanRoundBasedCounts();
        GetElementsCountOnBoard();
        statistic.ClearRoundEnd();
    }

    void CleanRoundBasedCounts()
    {
        // The keys are copied first so values can be assigned without enumerating the dictionary
        // being changed.
        List<ElementPrototype> eps = new List<ElementPrototype>(roundGeneCount.Keys);
        for (int i = 0; i < eps.Count; ++i)
        {
            roundGeneCount[eps[i]] = 0;
        }
    }

    void GetElementsCountOnBoard()
    {
        GridModel grid = LevelController.Current.level.currentGrid;
        //update keys
        List<ElementPrototype> eps = new List<ElementPrototype>(countsOnBoard.Keys);

        for (int i = 0; i < eps.Count; ++i)
        {
            ElementPrototype ep = eps[i];
            CellModel[] cells = null;
            int otherCount = 0;
            // A non-spawnable prototype is matched by element type alone, in any color.
            if (ep.IsNotSpawnable)
            {
                cells = Engine.Instance.GetActiveCells(grid, (cell) => { return cell.HasElement() && cell.element.type == ep.Type; });
            }
            else
            {
                cells = Engine.Instance.GetActiveCells(grid, ep.Type, ep.Color);
                // Jelly also counts BakeEventElement cells of the same color.
                if(ep.Type == ElementType.Jelly)
                {	
                    CellModel[] bakecells = Engine.Instance.GetActiveCells(grid, ElementType.BakeEventElement, ep.Color);
                    if(bakecells != null)
                    {
                        otherCount = bakecells.Length;
                    }
                }
            }
            // A null result from the engine counts as zero cells.
            countsOnBoard[ep] = (cells != null ? cells.Length : 0) + otherCount;
        }
    }
}
