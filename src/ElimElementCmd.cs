/*
 * Applies an element's elimination to its view within one frame. Start sets how long the element's
 * cells wait before receiving new pieces, then refreshes the view's countdown and HP display, and
 * the first Update ends the command.
 */
using UnityEngine;

public class ElimElementCmd : BaseCommand
{
    protected ElementModel _element;
    protected Element _view;

    public ElimElementCmd(ElementModel element, int targetIndex)
    {
        _element = element;
        _view = LevelController.Current.currGridView.GetElement(_element);
    }

    public override void Start()
    {
        base.Start();
        SpecifyCellRecvDelay();
        
        if (_view != null)
        {
            if (_element.isTrigger)
            {
                // 有倒计时的元素被爆牛消除或砸月饼那样死
                _view.OnTriggerCDChange();
            }
            // The HP display refreshes only when hp changed since lastHp.
            if (_element.lastHp != _element.hp)
            {
                _view.OnHPChange();
            }
        }        
    }

    protected void SpecifyCellRecvDelay()
    {
        float delay;
        // Some element types get their own refill delay, and the rest use ELIMINATE_TIME. The
        // delay applies to every cell in the element's range.
        switch (_element.type)
        {
            case ElementType.FlyMob:
                delay = GameConfig.FLYMOB_RECV_DELAY;
                break;
            case ElementType.MiceBox:
                delay = GameConfig.MICEBOX_RECV_DELAY;
                break;
            case ElementType.AntiqueBox:
                delay = GameConfig.ANTIQUEBOX_RECV_DELAY;
                break;
            case ElementType.FireWork:
                delay = GameConfig.FIREWORK_RECV_DELAY;
                break;
            default:
                delay = GameConfig.ELIMINATE_TIME;
                break;
        }
        Engine.Instance.SetCellRecvDelayTime(_element.range, delay);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        Done();
    }

    protected override void Done()
    {
        base.Done();
    }

    public override string ToString()
    {
        return "ElimElementCmd";
    }
}
