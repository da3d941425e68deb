/*
 * Fuses a fish with another element before the fish itself runs. Start sets the fish settings from
 * the other element's kind, then Combine shrinks the other element's view over COMPLEX_COMBIN_TIME
 * and shows a combination effect at the fish. Update only counts time until that span has passed.
 * OnCombineDone then delays refill, removes the other view and generates the fishes, and from then
 * on Update hands over to the base command.
 */
using QuabeRex.Actions;
using System.Collections.Generic;
using UnityEngine;

public class ElimFishOtherCmd : ElimFishCmd
{
    private ElementModel _otherElem;
    private Element _otherElemView;

    private bool _isCombineDone;
    private float _timeCount;

    public ElimFishOtherCmd(ElementModel fish, ElementModel other, List<TargetFinder> finders)
        : base(fish, finders)
    {
        _otherElem = other;
        _otherElemView = _gridView.GetElement(other);
    }

    public override void Start()
    {
        // A fish partner sets the count to five, and a striped or square bomb sets the matching
        // bomb type; any other partner leaves the base settings.
        if (_otherElem.isFish)
        {
            _fishNum = 5;
        }
        else if (_otherElem.isStripedBomb)
        {
            _fishBombType = _otherElem.isVerticalBomb ? BombType.Vertical : BombType.Horizontal;
        }
        else if (_otherElem.isSquareBomb)
        {
            _fishBombType = BombType.Square;
        }

        _timeCount = 0;
        Combine();
    }

    public override void Update(float deltaTime)
    {
        if (!_isCombineDone)
        {
            _timeCount += deltaTime;
            // The wait matches the shrink duration in Combine, so the other element has fully
            // shrunk before it is destroyed.
            if (_timeCount >= GameConfig.COMPLEX_COMBIN_TIME)
            {
                OnCombineDone();
            }
        }
        else
        {
            base.Update(deltaTime);
        }
    }

    private void Combine()
    {
        _isCombineDone = false;
        _otherElemView.RunActions(new MTScaleTo(GameConfig.COMPLEX_COMBIN_TIME, 0));
        var pos = new Vector3(_element.col, _element.row, 0);
        EffectController.Current.ShowCommonCombination(pos);
    }

    private void OnCombineDone()
    {
        _isCombineDone = true;
        _timeCount = 0;
        _elementView.OnHPChange();
        Engine.Instance.SetCellRecvDelayTime(_element.range, GameConfig.ELIMINATE_TIME);
        Engine.Instance.SetCellRecvDelayTime(_otherElem.range, GameConfig.ELIMINATE_TIME);
        _gridView.DestroyItem(_otherElemView, true);

        GenerateFishes();
    }
}
