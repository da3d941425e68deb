/*
 * Keeps a set of timed delay entries for a component and reports when they expire. Entries get
 * their start time from unscaled time. Each Update gathers the entries whose Check passes into a
 * scratch set and removes them, then fires onDelayComplete followed by onDelayInfoChanged. Adding,
 * removing or clearing fires onDelayInfoChanged only when the set actually changes. Each instance
 * sits in a static list, one per type argument, from Awake until OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PropertyView<T> : MonoBehaviour
{
	public static readonly List<PropertyView<T>> propertyViews = new List<PropertyView<T>>(20);

	private HashSet<PropertyViewDelayInfo<T>> _delayInfo = new HashSet<PropertyViewDelayInfo<T>>();
	private HashSet<PropertyViewDelayInfo<T>> _tempInfo = new HashSet<PropertyViewDelayInfo<T>>();

	public Action onDelayInfoChanged;
	public Action onDelayComplete;

    public bool HasDelayInfo
    {
        get
        {
            foreach (var info in this._delayInfo)
            {
                if (!info.DelayTimeNotSure)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool HasDelayShow
    {
        get
        {
            bool sure = false;
            bool block = false;
            foreach (var info in this._delayInfo)
            {
                sure = sure || !info.DelayTimeNotSure;
                // One blocking entry hides the show, so a sure entry together with an unsure
                // blocking entry yields false.
                block = block || info.BlockDelayShow;
            }
            return sure && !block;
        }
    }

	public HashSet<PropertyViewDelayInfo<T>> DelayInfo
	{
		get
		{
			// Changes made directly to the returned set skip the change notification.
			return this._delayInfo;
		}
	}

	public PropertyViewDelayInfo<T> AddDelayInfo(float delay, T value, bool delayTimeNotSure = false, bool blockDelayShow = false)
	{
        return this.AddDelayInfo(new PropertyViewDelayInfo<T>(Time.unscaledTime, delay, value, delayTimeNotSure, blockDelayShow));
	}

	public PropertyViewDelayInfo<T> AddDelayInfo(PropertyViewDelayInfo<T> info)
	{
		// HashSet.Add returns false for an entry already present, so adding a duplicate sends no
		// notification.
		if (this._delayInfo.Add(info))
		{
			this.InvokeOnDelayInfosChanged();
		}
		return info;
	}

	public virtual bool RemoveDelayInfo(PropertyViewDelayInfo<T> info)
	{
		bool removed = this._delayInfo.Remove(info);
		if (removed)
		{
            this.InvokeOnDelayInfosChanged();
		}
		return removed;
	}

	public void ClearDelayValues()
	{
		if (this._delayInfo.Count > 0)
		{
			this._delayInfo.Clear();
			this.InvokeOnDelayInfosChanged();
		}
	}

	public void InvokeOnDelayInfosChanged()
	{
		if (this.onDelayInfoChanged != null)
		{
			this.onDelayInfoChanged();
		}
	}

	protected virtual void Awake()
	{
		PropertyView<T>.propertyViews.Add(this);
	}

	protected virtual void OnDestroy()
	{
        PropertyView<T>.propertyViews.Remove(this);
	}

	protected virtual void Update()
	{
		// Expired entries are gathered first because the set cannot be modified while it is being
		// enumerated.
		this._tempInfo.Clear();
		foreach (var info in this._delayInfo)
		{
			if (info.Check())
			{
				this._tempInfo.Add(info);
			}
		}
		if (this._tempInfo.Count > 0)
		{
			foreach (var info in this._tempInfo)
			{
				this._delayInfo.Remove(info);
			}
			if (this.onDelayComplete != null)
			{
				this.onDelayComplete();
			}
			this.InvokeOnDelayInfosChanged();
		}
	}
}
