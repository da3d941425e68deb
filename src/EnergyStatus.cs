/*
 * Tracks one user's energy points, their timed regeneration and a countdown of unlimited-energy
 * seconds, and saves and loads them as JSON. Every change to the stored points goes through the
 * Energy setter, which restarts the recovery clock when energy drops below full and raises the
 * UserEnergy change for the current user. RecoverLife turns elapsed seconds into countdown use and
 * into whole recovered points. It moves LastEnergyTime forward only by whole intervals, so the
 * leftover part of an interval carries over to the next call. Granted unlimited seconds go into
 * the countdown at once unless the tips flag is still unset; in that case they are held in a cache
 * until UpdateUnlimitedEnergyTime moves them in.
 */
using System;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class EnergyStatus
{
	UserModel _user;
	int  _energy;
	long _lastEnergyTime;
	/// <summary>
	/// Raw countdown in seconds; the property getter reports 0 whenever GameManager has no user.
	/// </summary>
	int  _unLimitEnergyRemainTime;
	long _lastUnLimitEnergyTime;
	int  _offlineEnergyRecover;
	public int lastEnergyCount;
	/// <summary>
	/// Unlimited seconds granted while the tips are pending, added to the countdown only by
	/// UpdateUnlimitedEnergyTime.
	/// </summary>
	int _cachedUnlimitedEnergyTime;
	
	bool dirty;
	
	public EnergyStatus(UserModel user)
	{
		_user = user;
		// _user must be assigned first, because Reset goes through the Energy setter, which reads
		// _user.CurrUser.
		Reset();
	}

	public void DeserializeFromJson(MTJSONObject curJson)
	{
		// Missing keys fall back to the current values, and energy goes through the setter, so it
		// is clamped and raises the change event.
		Energy = curJson.GetInt("energy", RealEnegy);
		LastEnergyTime = TimeUtil.GetFixUTCTimestamp(curJson.GetLong("lastEnergyTime", LastEnergyTime));
		UnLimitEnergyRemainTime = curJson.GetInt("unLimitEnergyRemainTime", UnLimitEnergyRemainTime);
		LastUnLimitEnergyTime = TimeUtil.GetFixUTCTimestamp(curJson.GetLong("lastUnLimitEnergyTime", LastUnLimitEnergyTime));
	}
	
	public MTJSONObject SerializeToJson()
	{
		MTJSONObject curJson = MTJSONObject.CreateDict();
		curJson.Set("energy", _energy);
		// Timestamps are written as strings and read back with GetLong, then passed through
		// TimeUtil.GetFixUTCTimestamp.
		curJson.Set("lastEnergyTime", (_lastEnergyTime).ToString());
		curJson.Set("unLimitEnergyRemainTime", _unLimitEnergyRemainTime);
		curJson.Set("lastUnLimitEnergyTime", _lastUnLimitEnergyTime.ToString());
		return curJson;
	}

	public void Reset()
	{
		_offlineEnergyRecover = 0;
		lastEnergyCount = 0;
		Energy = 0;
		LastEnergyTime = 0;
		UnLimitEnergyRemainTime = 0;
		LastUnLimitEnergyTime = 0;

		_hasShowUnLimitEnergyTips = false;
	}
	
	public int RealEnegy { get { return _energy; } }

	public int  Energy
	{
		// While unlimited is active this reports MaxEnergy, but the stored _energy stays
		// unchanged; RealEnegy returns the stored value.
		get { return IsUnLimitEnergy ? MaxEnergy : _energy; }
		set
		{
			// IsFull is read before the new value is stored, so the transition out of full can be
			// detected.
			bool previousIsFull = IsFull;
			
			_energy = (int)MathUtil.Between(0d, MaxEnergy, value);

			// Only a change from full to not full restarts the clock, so time spent at full never
			// counts. With max 5, dropping from 5 to 4 sets LastEnergyTime to now and
			// lastEnergyCount to a whole interval.
			if (previousIsFull && previousIsFull != IsFull)
			{
				LastEnergyTime = TimeUtil.GetUTCTimestamp();
				lastEnergyCount = MaxEnergyTime;
			}
			
			if (_user.CurrUser)
			{
				dirty = true;
				ModelBinder.OnPropChanged(ModelPropKey.UserEnergy.ToString(),null);
			}
		}
	}
	public int  UnLimitEnergyRemainTime 
	{ 
		get 
		{
			if (Singleton<GameManager>.Instance.User == null) return 0;
			return _unLimitEnergyRemainTime;
		} 
		set 
		{ 
            // The difference is taken from the raw value before the floor at 0. Going from 10 to
            // -5 reports -15, while 0 is stored.
            int diff = value - _unLimitEnergyRemainTime;
			_unLimitEnergyRemainTime = Math.Max(0, value); 
            ModelBinder.OnPropChanged(ModelPropKey.UserUnlimitedEnergy.ToString(), diff);
        } 
	}

	public long LastUnLimitEnergyTime
	{
		set { _lastUnLimitEnergyTime = value; }
		get { return _lastUnLimitEnergyTime; }
	}
	
	private bool _hasShowUnLimitEnergyTips;
	public bool HasShowUnLimitEnergyTips { get { return _hasShowUnLimitEnergyTips; } }
	
	private bool _needShowUnLimitEnergyTips;
	public bool NeedShowUnLimitEnergyTips { get { return _needShowUnLimitEnergyTips; } set { _needShowUnLimitEnergyTips = value; } }

	public int OfflineEnergyRecover { get { return _offlineEnergyRecover; } }

	public long LastEnergyTime { get { return _lastEnergyTime; } set { _lastEnergyTime = value; } }

	public void FullEnergy()
	{
		// The gap is measured against the stored energy, not the displayed one.
		int energy = Math.Max(0, MaxEnergy - RealEnegy);

		AddEnergy(energy, TrackGotSource.Recharge, true);
	}
	
	public void RecoverLife(bool login = false)
	{
		// unlimited energy recover
		if (UnLimitEnergyRemainTime > 0)
		{
			// 计算时间差值
			long now = TimeUtil.GetUTCTimestamp();
			// A clock that moved backwards counts as zero elapsed seconds.
			long seconds = Math.Max(now - LastUnLimitEnergyTime, 0);
			
			// The timestamp is updated on every call, so each second is subtracted from the
			// countdown only once.
			LastUnLimitEnergyTime = now;
			
			if (seconds >= 1)
			{
				UnLimitEnergyRemainTime -= (int)seconds;
			}
			
			// 恢复生命
			if (UnLimitEnergyRemainTime == 0 && RealEnegy < MaxEnergy)
			{
				// The setter floors the countdown at 0, so when it runs out the stored energy is
				// topped up to the maximum.
				AddEnergy(MaxEnergy - RealEnegy, TrackGotSource.UnLimitEnergyOver);
			}
		}

		if (!IsFull)
		{
			long now = TimeUtil.GetUTCTimestamp();
			long durationSeconds = Math.Max(now - LastEnergyTime, 0);
			
			// With an interval of 1800 and 4000 seconds elapsed, 2 points are recovered and 400
			// seconds remain; LastEnergyTime becomes now - 400 and lastEnergyCount becomes 1400.
			int recoverNum = (int)Math.Floor((double)durationSeconds/MaxEnergyTime);
			int moduls = (int)(durationSeconds % MaxEnergyTime);

			if (recoverNum > 0)
			{
				LastEnergyTime = now - moduls;
				if (login)
				{
					int enegyBefore = RealEnegy;
					AddEnergy(recoverNum, TrackGotSource.OffLine);
					// Records the real gain after clamping, which can be less than recoverNum.
					_offlineEnergyRecover = Mathf.Max(RealEnegy - enegyBefore, 0);
				}
				else
				{
					AddEnergy(recoverNum, TrackGotSource.OnLine);
				}
			}
			lastEnergyCount = MaxEnergyTime - moduls;
			
			if (dirty)
			{
				dirty = false;
			}
			ModelBinder.OnPropChanged(ModelPropKey.UserEnergy.ToString(),null);
		}
	}

	public void AddEnergy(int num, TrackGotSource trackSource, bool playSound = false)
	{
		// Uses the displayed, clamped value, so tracking logs the actual gain. With energy 4, max
		// 5 and num 3, only 1 is tracked.
		int energyBefore = Energy;
		
		Energy += num;
		
		if (_user.CurrUser)
		{
			Tracker.Instance.TrackGetEnergy(Energy-energyBefore, trackSource);
		}
		
		if (playSound)
		{
			SoundManager.Instance.GainLife();
		}
	}
	
	public void ReduceEnergy(int num)
	{
		// Energy is not spent while unlimited is active.
		if(IsUnLimitEnergy) return;
		Energy -= num;
	}
	
	public bool IsFull { get { return Energy >= MaxEnergy; } }
	
	public bool IsUnLimitEnergy	{ get { return UnLimitEnergyRemainTime > 0; }	}
	
	public int MaxEnergy { get { return CommonConfig.energyMax; } }

	public int MaxEnergyTime { get { return CommonConfig.recoverInterval; } }
	
	public void AddUnLimitTime(int seconds, TrackGotSource trackSource)
	{
		if (Singleton<GameManager>.Instance.User == null) return;
		
		// Negative grants are applied to the countdown at once and skip the tips logic.
		if (seconds < 0)
		{
			UnLimitEnergyRemainTime += seconds;
		}
		else
		{
			// With nothing running and nothing cached, the tips flag is cleared, so this grant
			// goes to the cache and sets NeedShowUnLimitEnergyTips.
			if (UnLimitEnergyRemainTime == 0 && _cachedUnlimitedEnergyTime == 0)
			{
				_hasShowUnLimitEnergyTips = false;
			}
			if (HasShowUnLimitEnergyTips)
            {
                if (UnLimitEnergyRemainTime == 0)
                {
                    UnLimitEnergyRemainTime = seconds;
                    // Starting a fresh countdown resets the timestamp, so RecoverLife does not
                    // subtract time that passed before the grant.
                    LastUnLimitEnergyTime = TimeUtil.GetUTCTimestamp();
                }
                else
                {
                    UnLimitEnergyRemainTime += seconds;
                }
			}
			else
			{
				_hasShowUnLimitEnergyTips = true;
                NeedShowUnLimitEnergyTips = true;
                if (UnLimitEnergyRemainTime == 0 )
                {
                    // When no countdown is running, this replaces any earlier cached amount
                    // instead of adding to it.
                    _cachedUnlimitedEnergyTime = seconds;
                }
                else
                {
                    _cachedUnlimitedEnergyTime += seconds;
                }
			}
		}
	}

    public void UpdateUnlimitedEnergyTime(TrackGotSource trackSource)
    {
        // The timestamp is reset before the cache is added, so the cached seconds start counting
        // from this call.
        LastUnLimitEnergyTime = TimeUtil.GetUTCTimestamp();
        UnLimitEnergyRemainTime += _cachedUnlimitedEnergyTime;
        _cachedUnlimitedEnergyTime = 0;
    }
}
