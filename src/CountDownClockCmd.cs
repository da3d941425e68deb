/*
 * Counts every clock element down by a given amount, using three timed steps. After 0.1 s each
 * clock's number drops. After a further 0.7 s, clocks that reached zero or below play their "over"
 * animation and sound, followed by a 1 s wait. Then the command ends. Done records ClockTimeUp as
 * the level's fail reason if any clock ran out.
 */
using System.Collections.Generic;

public class CountDownClockCmd : BaseCommand
{
    private bool _willGameover;
    private GridModel _grid;
    private CellModel[] _cells;
    private int _value;
    private float _delay;
    private int _step;
    private List<Element> _endViews;
    private List<Element> _normalViews;
    const float ANIM_DELAY = 0.1f;
    const float ANIM_DELAY2 = 0.7f;
    const float DONE_DELAY = 1f;

    public CountDownClockCmd(CellModel[] clockCells, int value)
    {
        _grid = LevelController.Current.level.currentGrid;
        _willGameover = false;
        _cells = clockCells;
        _value = value;
        _delay = ANIM_DELAY;
        _step = 1;
        _endViews = new List<Element>();
    }

    public override void Start()
    {
        base.Start();
        for (int i = 0; i < _cells.Length; i++)
        {
            var elem = _cells[i].element;
            var view = LevelController.Current.currGridView.GetElement(elem);
            view.ShowAnim("change", false, 0, true);
        }
    }

    /// <summary>
    /// Adds _value to each clock's subType. For example, subType 3 with _value -1 becomes 2, while
    /// subType 1 becomes 0, which marks game over and queues that view for PlayOverAnim.
    /// </summary>
    void ReduceMove()
    {
        for (int i = 0; i < _cells.Length; i++)
        {
            int amount = _cells[i].element.subType + _value;
            // While the cheat robot is simulating, a clock that would run out keeps its value
            // unchanged, so the level cannot fail.
            if (amount <= 0 && GameManager.Instance != null && GameManager.Instance.IsCheat && LevelRobot.IsSimulating()) // Auto robot test Game will never fail
            {
                continue;
            }
            ElementModel elemModel = _cells[i].element;
            int originalValue = elemModel.subType;
            elemModel.subType = amount;
            var elemView = LevelController.Current.currGridView.GetElement(elemModel);
            elemView.ClockNumber.PlayCountDownAnim(originalValue, amount);
            if (amount <= 0)
            {
                _willGameover = true;
                _endViews.Add(elemView);
            }
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        this._delay -= deltaTime;
        if (this._delay > 0f)
        {
            return;
        }
        if (_step == 1)
        {
            _step = 2;
            ReduceMove();
            _delay = ANIM_DELAY2;
        }
        else if (_step == 2)
        {
            _step = 3;
            if (_willGameover)
            {
                PlayOverAnim();
                _delay = DONE_DELAY;
            }
        }
        else
        {
            Done();
        }
    }

    void PlayOverAnim()
    {
        for (int i = 0; i < _endViews.Count; i++)
        {
            // The first child is moved into the layer between top items and effects, so the over
            // animation draws above neighbouring items.
            var t = _endViews[i].transform.GetChild(0);
            if (t != null)
            {
                LevelController.Current.currGridView.SetBetweenItemTopAndEffect(t);
            }
            _endViews[i].ShowAnim("Over_show", false, 0, true);
            _endViews[i].AddAnim("Over_still", true, 0);
        }
        if (_willGameover)
        {
            SoundManager.Instance.PlayClockSound(SoundManager.ClockSoundType.TimeUp);
        }
        else
        {
            SoundManager.Instance.PlayClockSound(SoundManager.ClockSoundType.Countdown);
        }
    }

    protected override void Done()
    {
        base.Done();
        if (_willGameover)
        {
            LevelController.Current.LevelFailState = LevelFailReason.ClockTimeUp;
        }
    }
}
