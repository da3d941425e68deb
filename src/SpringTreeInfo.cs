/*
 * Holds one tree's state: its type, water, countdown in seconds, cutscene flags and timestamps.
 * status derives the growth stage from the cutscene flags, the water thresholds in its config item
 * and the countdown, and the controller's choices all branch on it. Update ticks the countdown
 * down in whole seconds and corrects it against the UTC clock, and raising the tree time-out event
 * at zero. All fields except the fractional-second buffer are saved and loaded as JSON.
 */
using QuabeRex;
using QuabeRex.Utils;

public class SpringTreeInfo
{
	public float remainDuration = 0;
	/// <summary>
	/// Fractional seconds carried between Update calls; not saved.
	/// </summary>
	private float _deltaBuff = 0;

	public SpringTreeInfo()
	{
	}
	public SpringTreeInfo(SpringTreeType theTreeType, long theGetSeedTimestamp)
	{
		this.treeType = theTreeType;
		this.getSeedTimestamp = theGetSeedTimestamp;
		// Converts the configured lifetime in days to seconds, e.g. 3 days gives 259200.
		remainDuration = treeConfItem.lifeTimeDays * 24F * 3600;
	}

	public SpringTreeType treeType { get; set; }
	public int waterCount { get; set; }
	public long lastRefreshTime { get; private set; }
	public bool playedPlantCutscene { get; set; }
	public bool playedGetAwardCutscene { get; set; }
	public long getSeedTimestamp { get; set; }
	public long lastWateringTimestamp { get; set; }
	public int activityId { get; set; }

	private SpringTreeConfItem _treeConfItem;
	/// <summary>
	/// Cached on first read by treeType, so treeType must be set before this is first used.
	/// </summary>
	public SpringTreeConfItem treeConfItem
	{
		get
		{
			if (_treeConfItem == null)
			{
				_treeConfItem = SpringTreeConf.Instance.GetTreeConfItem(treeType);
			}
			return _treeConfItem;
		}
	}
	/// <summary>
	/// Order of checks: GotAward, then waiting for the plant cutscene, then the thresholds. A tree
	/// at or past the Luxuriant threshold stays Luxuriant even at zero time, which is what the
	/// automatic reward cutscene looks for. With thresholds 2, 4 and 6, water 3 and time left gives
	/// Germinant.
	/// </summary>
	public SpringTreeStatus status
	{
		get
		{
			if (playedGetAwardCutscene)
			{
				return SpringTreeStatus.GotAward;
			}
			else if (playedPlantCutscene == false)
			{
				return SpringTreeStatus.WaitForPlayPlantCutscene;
			}
			else if (waterCount < treeConfItem.luxuriantNeedWaterCount)
			{
				if (remainDuration <= 0)
				{
					return SpringTreeStatus.Expired;
				}
				else if (waterCount >= treeConfItem.hasBranchNeedWaterCount)
				{
					return SpringTreeStatus.HasBranch;
				}
				else if (waterCount >= treeConfItem.germinantNeedWaterCount)
				{
					return SpringTreeStatus.Germinant;
				}
				else
				{
					return SpringTreeStatus.Seed;
				}
			}
			else
			{
				return SpringTreeStatus.Luxuriant;
			}
		}
	}
	/// <summary>
	/// Growth stage from the flags and water only, ignoring the countdown; it never returns
	/// Expired, GotAward or the waiting state.
	/// </summary>
	public SpringTreeStatus GrowUpStatus()
	{
		if (playedGetAwardCutscene)
		{
			return SpringTreeStatus.Luxuriant;
		}
		else if (playedPlantCutscene == false)
		{
			return SpringTreeStatus.Seed;
		}
		else if (waterCount >= treeConfItem.luxuriantNeedWaterCount)
		{
			return SpringTreeStatus.Luxuriant;
		}
		else if (waterCount >= treeConfItem.hasBranchNeedWaterCount)
		{
			return SpringTreeStatus.HasBranch;
		}
		else if (waterCount >= treeConfItem.germinantNeedWaterCount)
		{
			return SpringTreeStatus.Germinant;
		}
		else
		{
			return SpringTreeStatus.Seed;
		}
	}

	public MTJSONObject SerializeToJson()
	{
		MTJSONObject root = MTJSONObject.CreateDict();
		root.Add("treeType", (int) this.treeType);
		root.Add("waterCount", this.waterCount);
		root.Add("remainDuration", this.remainDuration);
		root.Add("lastRefreshTime", this.lastRefreshTime);
		root.Add("playedPlantCutscene", this.playedPlantCutscene);
		root.Add("playedGetAwardCutscene", this.playedGetAwardCutscene);
		root.Add("getSeedTimestamp", this.getSeedTimestamp);
		root.Add("lastWateringTimestamp", this.lastWateringTimestamp);
		root.Add("activityId", this.activityId);
		return root;
	}
	public void DeserializeFromJson(MTJSONObject treeJson)
	{
		this.treeType = (SpringTreeType)treeJson.GetInt("treeType", 0);
		this.waterCount = treeJson.GetInt("waterCount", 0);
		this.remainDuration = treeJson.GetFloat("remainDuration", 0);
		this.lastRefreshTime = treeJson.GetLong("lastRefreshTime", 0);
		this.playedPlantCutscene = treeJson.GetBool("playedPlantCutscene", false);
		this.playedGetAwardCutscene = treeJson.GetBool("playedGetAwardCutscene", false);
		this.getSeedTimestamp = treeJson.GetLong("getSeedTimestamp", 0);
		this.lastWateringTimestamp = treeJson.GetLong("lastWateringTimestamp", 0);
		// A missing activityId keeps the current value instead of falling to zero.
		this.activityId = treeJson.GetInt("activityId", this.activityId);
	}

	public void OnPlayedPlantCutscene()
	{
		playedPlantCutscene = true;
		// 可能会出现作弊情况， 所以需要设置
		if (this.waterCount <= 0)
		{
			// Setting lastRefreshTime here starts the countdown clock from the moment of planting.
			this.waterCount = 1;
		}
		long timestamp = TimeUtil.GetUTCTimestamp(true);
		this.lastRefreshTime = timestamp;
		lastWateringTimestamp = timestamp;
	}

	public void Update(float unscaledDeltaTime)
	{
		UpdateRemainDuration(unscaledDeltaTime);
	}

	/// <summary>
	/// Only growing or Luxuriant trees count down, and nothing happens until a full second has
	/// built up. For example, buffer 1.4 gives 1 second off and 0.4 kept; if the clock then reads 4
	/// seconds past lastRefreshTime, 4 more are taken off, so 100 becomes 95.
	/// </summary>
	private void UpdateRemainDuration(float unscaledDeltaTime)
	{
		if (status == SpringTreeStatus.Seed ||
			status == SpringTreeStatus.Germinant ||
			status == SpringTreeStatus.HasBranch ||
			status == SpringTreeStatus.Luxuriant)
		{
			_deltaBuff += unscaledDeltaTime;
			if (_deltaBuff < 1F)
			{
				return;
			}
			// A tree never stamped with a refresh time starts counting from now.
			if (lastRefreshTime <= 0)
			{
				lastRefreshTime = TimeUtil.GetUTCTimestamp(true);
			}
			int deltaInt = (int) _deltaBuff;
			_deltaBuff -= deltaInt;
			lastRefreshTime += deltaInt;
			
			// 同步本地时间和服务器时间
			long currentTimestamp = TimeUtil.GetUTCTimestamp(true);
			long delta = currentTimestamp - lastRefreshTime;
			if (delta >= 1)
			{
				lastRefreshTime += delta;
			}
			if (remainDuration > 0)
			{
				remainDuration -= deltaInt;
				// 因为Update会跳过一些帧，所以要计算delta来进行辅助修正
				if (delta >= 1)
				{
					remainDuration -= delta;
				}
				// At zero the countdown is clamped, the time-out event is raised, and a close with
				// reason 0 is tracked only for a tree below the Luxuriant water count.
				if (remainDuration <= 0)
				{
					remainDuration = 0;
					EventManager.ExecuteEvent<SpringTreeType>("SpringTree.TreeTimeOut", treeType);
					if (waterCount < treeConfItem.luxuriantNeedWaterCount)
					{
						Tracker.Instance.TrackCloseTree(this, 0); // 0-倒计时结束
					}
				}
			}
		}
	}
}
