using System.Collections.Generic;

/// <summary>
/// Adds a given amount to every clock element as soon as the command starts. It then animates the
/// displayed number counting up in five ticks. After 1.4 s, clocks that were at zero or below
/// before the increase play the "Over_+5" animation. After 0.5 s more, their first child is
/// recentred once and the ticks begin. The ticks are spaced by the delays array, and the command
/// ends once all ticks are spent.
/// </summary>
public class CountUpClockCmd : BaseCommand
{
    private GridModel _grid;
    private CellModel[] _cells;
    private int _value;
    private float _delay;
    private int _step;
    private int _subStep;
    private List<Element> _views;
    private List<Element> _overViews;
    private List<int> _curCount;
    private float[] delays;
    private bool zOrderReseted;
    const float FIRST_DELAY = 1.4f;
    const float DELAY_AFTER_ANIM = 0.5f;

    public CountUpClockCmd(CellModel[] clockCells, int value)
    {
        _grid = LevelController.Current.level.currentGrid;
        _cells = clockCells;
        _value = value;
        _step = 1;
        _subStep = 0;
        delays = new float[] { 0.06f, 0.06f, 0.06f, 0.1f, 0.1f };
        _delay = FIRST_DELAY;
        _views = new List<Element>();
        _overViews = new List<Element>();
        _curCount = new List<int>();
    }

    public override void Start()
    {
        base.Start();
        zOrderReseted = false;
        for (int i = 0; i < _cells.Length; i++)
        {
            // The model is updated immediately. Only the displayed number is animated afterwards.
            int currValue = _cells[i].element.subType + _value;
            var elem = _cells[i].element;
            int backupVal = elem.subType;
            elem.subType = currValue;

            var view = LevelController.Current.currGridView.GetElement(elem);

            // The test uses the value from before the increase, so only clocks that had run out
            // get the over animation.
            if (backupVal <= 0)
            {
                _overViews.Add(view);
            }
            _views.Add(view);
            _curCount.Add(currValue);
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
        if (this._step == 1)
        {
            for (int i = 0; i < _overViews.Count; i++)
            {
                _overViews[i].ShowAnim("Over_+5", false, 0, true);
            }
            this._delay = DELAY_AFTER_ANIM;
            this._step++;
        }
        else if (this._step == 2)
        {
            // show numbers
            if (!zOrderReseted && _overViews != null)
            {
                zOrderReseted = true;
                for (int i = 0; i < _overViews.Count; i++)
                {
                    if (_overViews[i] != null && _overViews[i].transform != null)
                    {
                        var t = _overViews[i].transform.GetChild(0);
                        if (t != null)
                        {
                            t.localPosition = UnityEngine.Vector3.zero;
                        }
                    }
                }
            }
            if (this._subStep < delays.Length)
            {
                // _subStep is increased before SetNumber reads it, so the ticks show one to five
                // steps above the old value.
                _delay = delays[_subStep++];
                SetNumber();
            }
            else
            {
                // _delay is not reset here and is already zero or less, so Done runs on the next
                // frame.
                this._step++;
            }
        }
        else
        {
            Done();
        }
    }

    void SetNumber()
    {
        for (int i = 0; i < _views.Count; i++)
        {
            int value = _curCount[i];
            // The shown value is old value plus _subStep. For example, old 2 with _value 5 gives
            // curCount 7, and the ticks show 3, 4, 5, 6 and 7. The last tick reaches the new value
            // only when _value equals the number of ticks.
            _views[i].ClockNumber.SetNumber(value - _value + _subStep);
        }
        SoundManager.Instance.PlayClockSound(SoundManager.ClockSoundType.ExtraMoves);
    }
}
