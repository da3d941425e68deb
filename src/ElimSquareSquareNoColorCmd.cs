/*
 * Merges two colourless bombs into one power-2 blast using ElimSquareNoColorCmd, with a
 * combination effect and a combo sound. Update waits COMPLEX_COMBIN_TIME before running the base
 * sequence. When both bombs are cross bombs, power becomes EXTRA_LARGE_POWER (3) and corner size
 * becomes 2. Done destroys the second view and adds one to bombExplode before the base Done adds
 * another.
 */
using UnityEngine;

public class ElimSquareSquareNoColorCmd : ElimSquareNoColorCmd
{
    private ElementModel _element2;
    private Element _view2;
    private bool _isCombineDone;

    public ElimSquareSquareNoColorCmd(ElementModel element1, ElementModel element2)
        : base(element1, 2)
    {
        _element2 = element2;
        _view2 = _gridView.GetElement(_element2);
        // This runs after the base constructor, so for two cross bombs it overrides any power-1
        // setting made for a rainbow cross bomb.
        if(element1.isCrossBomb && element2.isCrossBomb)
        {
            _power = EXTRA_LARGE_POWER;
            _cornerSize = 2;
        }

    }

    public override void Start()
    {
        // base.Start is not called, so the base fields keep their construction values.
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
        SoundManager.Instance.LargePlusLargeCombo();
    }
}
