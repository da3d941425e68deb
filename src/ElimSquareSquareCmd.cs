/*
 * Merges two square bombs into one power-2 explosion. Start shrinks the second bomb's view to
 * scale 0 over COMPLEX_COMBIN_TIME and shows a combination effect at the first bomb's cell. Update
 * holds back the base sequence until that time has passed, then resets the timer and runs
 * ElimSquareCmd's two-blast flow. Done destroys the second view and adds one to bombExplode before
 * the base Done adds another.
 */
using UnityEngine;

public class ElimSquareSquareCmd : ElimSquareCmd
{
    private ElementModel _element2;
    private Element _view2;
    private bool _isCombineDone;

    public ElimSquareSquareCmd(ElementModel element1, ElementModel element2)
        : base(element1, 2)
    {
        _element2 = element2;
        _view2 = _gridView.GetElement(_element2);
    }

    public override void Start()
    {
        // base.Start is not called, so the base fields keep the values set at construction.
        _isCombineDone = false;
        Combine();
    }

    public override void Update(float deltaTime)
    {
        if (!_isCombineDone)
        {
            _timeCount += deltaTime;
            if (_timeCount >= GameConfig.COMPLEX_COMBIN_TIME)
            {
                _isCombineDone = true;
                _timeCount = 0;
            }
            else
            {
                return;
            }
        }
        base.Update(deltaTime);
    }

    protected override void Done()
    {
        LevelController.Current.levelLog.bombExplode++;
        _gridView.DestroyItem(_view2, true);
        base.Done();
    }

    private void Combine()
    {       
        QuabeRex.Actions.MTActionExtension.RunActions(_view2, new QuabeRex.Actions.MTScaleTo(GameConfig.COMPLEX_COMBIN_TIME, 0));
        Vector3 pos = new Vector3(_element.col, _element.row, 0);
        EffectController.Current.ShowCommonCombination(pos);
    }
}
