/*
 * Collects one element into a pillow bag: the element's view is taken off the grid map, animated
 * and flown into the bag, and the bag's target count is raised. Bake-event and marked-jelly
 * elements fly as freshly created jelly views instead of their own. The command finishes on its
 * first Update, while the flight runs on and ends in its callback.
 */
using UnityEngine;

public class PillowBagCollectElementCmd : BaseCommand
{
	ElementModel	    _pillowBagModel;
    ElementModel        _element;

    ElementPillowBagView _pillowBagView;
    Element         _elementView;
    int                 _targetIndex;

	const float chandelier_anim_Show = 0.5f;

    public PillowBagCollectElementCmd(ElementModel pillowBagModel,  ElementModel element, int targetIndex)
	{
		_pillowBagModel	= pillowBagModel;
		_targetIndex = targetIndex;
        _element = element;
        _pillowBagView = LevelController.Current.currGridView.GetElement(this._pillowBagModel) as ElementPillowBagView;
        _elementView = LevelController.Current.currGridView.GetElement(this._element);
	}
	
	public override void Start()
	{
		base.Start();
        this._pillowBagView.ShowStillAnim();
        LevelController.Current.currGridView.RemoveFromMap(this._elementView);
        this._elementView.HideInspiration();

        HandleTargetOrBakeElement();
        MoveElementToPillowBag();
        this._elementView.ShowDroppedAnim(Vector2.down);
        this._pillowBagView.AddTarget();
        SoundManager.Instance.PillowCollectElement();
	}

    void HandleTargetOrBakeElement()
    {
        if (_element.type == ElementType.BakeEventElement)
        {
            // A bake-event element loses one HP per collection.
            _element.hp--;
            _elementView.OnHPChange();
            if (_targetIndex >= 0)
            {
                _elementView.ShowCollectAnim(_targetIndex);
            }

            // The type is set to Jelly only around CreateElement, which builds a jelly view while
            // the model keeps its own type afterwards.
            _element.type = ElementType.Jelly;
            _elementView = AssetUtility.CreateElement(_element);
            _element.type = ElementType.BakeEventElement;
            
        }
        else if(_element.type == ElementType.MarkedJelly)
        {
            ElementMarkedJelly markedJellyView = _elementView as ElementMarkedJelly;

            if (markedJellyView != null)
            {
                markedJellyView.TryCollectOriginal();
            }

            if (_targetIndex >= 0)
            {
                _elementView.ShowCollectAnim(_targetIndex);
            }

            // The marked jelly's own view is hidden, and the new jelly view is the one that flies.
            _elementView.gameObject.SetActive(false);

            _element.type = ElementType.Jelly;
            _elementView = AssetUtility.CreateElement(_element);
            _element.type = ElementType.MarkedJelly;
        }
        else
        {
            if (_targetIndex >= 0)
            {
                _elementView.ShowCollectAnim(_targetIndex);
            }
        }
    }

	void MoveElementToPillowBag()
	{
        _elementView.AdjustZOrder(LevelController.Current.currGridView);
		float tweenX = 0;
		// An element in the bag's first column is nudged 0.2 toward higher columns, and one in its
		// last column 0.2 back; in a one-column bag the first case wins.
		if (_element.col == _pillowBagModel.col)
		{
			tweenX = 0.2f;
		}
		else if (_element.col == _pillowBagModel.col + _pillowBagModel.colSpan - 1)
		{
			tweenX = -0.2f;
		}

        AnimCurveInfo info = new AnimCurveInfo(_elementView.gameObject, tweenX, -1.5f, 0, 0, chandelier_anim_Show);
		// When the flight ends, the view is hidden and destroyed, and the bag shows a particle in
		// the element's colour.
		info.endCallBack = delegate()
		{
			if (_elementView != null)
			{
				_elementView.gameObject.SetActive(false);
			}
            _elementView.DestroySelf();
			_pillowBagView.ShowCollectParticle(_element.color);
		};
		info.startScale = Vector2.one;

		AnimCurveManager.Current.CurveFlyTo(info, "PillowBagCollectElementMoveCurve");

	}

    public override void Update (float deltaTime)
    {
        base.Update (deltaTime);
        Done();
    }
    
    protected override void Done ()
    {
        base.Done();
    }
	
	public override string ToString ()
	{
		return "PillowBagCollectElementCmd";
	}
}
