/*
 * Holds one delay entry: a start time, a duration and a value, plus flags marking the duration as
 * unknown or as blocking display.
 */
using UnityEngine;

public class PropertyViewDelayInfo<T>
{
	private float _activeTime;//激活时间
	private float _delayTime;//延迟时间
	private T _value;//始终显示的数值
	private bool _delayTimeNotSure;
    private bool _blockDelayShow;

	public PropertyViewDelayInfo(float activeTime, float delayTime, T value, bool delayTimeNotSure = false, bool blockDelayShow = false)
	{
		this._delayTimeNotSure = delayTimeNotSure;
        this._blockDelayShow = blockDelayShow;

		this._activeTime = activeTime;
		this._delayTime = delayTime;
		this._value = value;
	}

    public bool DelayTimeNotSure
    {
        get
        {
            return this._delayTimeNotSure;
        }
    }

    public bool BlockDelayShow
    {
        get
        {
            return this._blockDelayShow;
        }
    }

	public bool Check()
	{
        // An entry started at 10 with delay 2.5 passes from unscaled time 12.5 onward, and unsure
        // entries never pass.
        return !this._delayTimeNotSure && Time.unscaledTime >= this._activeTime + this._delayTime;
	}

	public T Value
	{
		get
		{
			return this._value;
		}
	}
}
