/// <summary>
/// Plays an addition's collect animation toward a target index and refreshes its HP display. The
/// command finishes on its first update.
/// </summary>
public class CrushAdditionCmd : BaseCommand
{
	private AdditionModel _addition;
	private Addition _view;
	private int _targetIndex;

	public CrushAdditionCmd(AdditionModel addition, int targetIndex)
	{
		_targetIndex = targetIndex;
		_addition = addition;
		_view = LevelController.Current.currGridView.GetAddition(_addition);
	}

	public override void Start()
	{
		base.Start();
		_view.ShowCollectAnim(_targetIndex);
		_view.OnHPChange();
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
		return "CrushAdditionCmd";
	}
}
