/*
 * Holds the saved state of the juicer activity: which reward tiers are claimed, order and juice
 * counters, a count per element colour, and two lists of NPC orders, one in progress and one
 * completed. Each NPC order owns a list of juice entries. An order is filled either from an NPC
 * config, with a weighted random juice count and a chance of being special, or from a tutorial
 * order. AddNewNpcData then numbers it and queues it, with special orders kept ahead of normal
 * ones. Special orders count down through UpdateSpecialNpcOrder and are moved to the completed
 * list once expired. Everything serializes to MTJSONObject dictionaries, and juice colours are
 * looked up in JuicerActivityConfig.Current, so that config must be loaded before deserializing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using Guid = System.String;

public class JuicerActivityUserModel : ActivityUserModel {
	/// <summary>
	/// Pairs an element colour with a count; the colour is stored as its integer enum value.
	/// </summary>
	public class JuiceElement {
		public int count;	// 当前达成总次数
		public ElementColor color;

		public MTJSONObject SerializeToJson() {
			MTJSONObject data = MTJSONObject.CreateDict();
			data.Add("count", count);
			data.Add("color", (int)color);
			return data;
		}
		/// <summary>
		/// A null input resets to count 0 and ElementColor.None instead of keeping the old values.
		/// </summary>
		public void DeserializeFromJson(MTJSONObject data) {
			if (data != null) {
				count = data.GetInt("count", 0);
				color = (ElementColor)data.GetInt("color", 0);
			} else {
				Reset();
			}
		}
		private void Reset() {
			count = 0;
			color = ElementColor.None;
		}
	}
	/// <summary>
	/// One juice an order asks for; isMaken turns true once that juice has been made.
	/// </summary>
	public class JuiceStatus {
		public int juiceID;
		public ElementColor juiceColor; // 这个字段仅用于计算,不做存储
		public bool isMaken;

		public MTJSONObject SerializeToJson() {
			MTJSONObject data = MTJSONObject.CreateDict();
			data.Add("juiceID", juiceID);
			data.Add("isMaken", isMaken);
			return data;
		}
		/// <summary>
		/// Only juiceID and isMaken are read, and juiceColor is recomputed from the config by ID.
		/// On null input, Reset clears the ID and the flag but leaves juiceColor as it was.
		/// </summary>
		public void DeserializeFromJson(MTJSONObject data) {
			if (data != null) {
				juiceID = data.GetInt("juiceID", 0);
				isMaken = data.GetBool("isMaken", false);
				// 计算除的字段
				juiceColor = JuicerActivityConfig.Current.GetElementColorByJuiceID(juiceID);
            } else {
				Reset();
			}
		}
		private void Reset() {
			juiceID = 0;
			isMaken = false;
		}
	}

	/// <summary>
	/// One customer order: the requested juices, an order number assigned when it is queued, and
	/// for special orders a UTC start timestamp plus a remaining-time countdown.
	/// </summary>
	public class JuiceNpc {
		public int npcID;
		public int orderID;	// 连续性，客户端自己定义的
		public double specialLeftTime; // 每种特殊订单NPC只允许有一个,会获取这个时间,结束即视为过期
		public long specialStartTime; // 防止修改本地时间,使用游戏经营到特定时间
		public bool isNewGuide;	// 新手引导生成的
		public List<JuiceStatus> juices = new List<JuiceStatus>();

		// 方法
		public bool IsCompleted() {
			foreach (var js in juices) {
				if (!js.isMaken)
					return false;
			}
			return true;
		}

		/// <summary>
		/// A special order is marked only by a positive start timestamp, so normal orders keep it
		/// at 0.
		/// </summary>
		public bool IsSpecialNpc() {
			return specialStartTime > 0;
		}

		/// <summary>
		/// Expired means the countdown has gone below zero. UpdateSpecialNpcOrder and
		/// MakeSpecialNpcCompleted both set it to exactly -1.
		/// </summary>
		public bool IsSpecialNpcExpired() {
			if (!IsSpecialNpc())
				return false;

			return specialLeftTime < 0;
		}

		// specialStartTime和specialLeftTime还没经过check的话,需要check下,避免出错
		public void CheckSpecialTime() {
			if (!IsSpecialNpc())
				return;

			long ts = TimeUtil.GetUTCTimestamp();

			var conf = JuicerActivityConfig.Current.GetNpcConfByNpcID(npcID);

			// Moves the start back when fewer wall-clock seconds have passed than the countdown
			// has already used. The next line then uses this adjusted start.
			specialStartTime = Math.Min(specialStartTime, ts - (conf.specialTime - (long)specialLeftTime));
			specialLeftTime = Math.Min(specialLeftTime, conf.specialTime - (ts - specialStartTime));
        }

        /// <summary>
        /// Marks all juices made and forces the expired value, so the order reads as both completed
        /// and expired.
        /// </summary>
        public void MakeSpecialNpcCompleted() {
			foreach (var js in juices) {
				js.isMaken = true;
			}

			specialLeftTime = -1;
		}

		/// <summary>
		/// Picks how many juices the order has by weighted random choice, then may make it special.
		/// orderID is not set here; AddNewNpcData assigns it.
		/// </summary>
		public void GenerateFromNpcConf(JuicerActivityConfig.JuicerNpcConf conf, float probability) {
			isNewGuide = false;

			npcID = conf.npcID;

			// 计算权重总和
			int totalWeight = 0;
			for (int i = 0; i < conf.weightJuiceCount.Count; i++) {
				totalWeight += conf.weightJuiceCount[i].weight;
			}

			// 随机
			int randWeight = UnityEngine.Random.Range(1, totalWeight + 1);

			// 根据权重确定juice个数
			totalWeight = 0;
			juices.Clear();
			for (int i = 0; i < conf.weightJuiceCount.Count; i++) {
				totalWeight += conf.weightJuiceCount[i].weight;

				if (randWeight <= totalWeight) {
					// Juice IDs come from the start of conf.juiceItems, capped by both the chosen
					// count and the length of that list.
					for (int j = 0; j < conf.juiceItems.Count && j < conf.weightJuiceCount[i].count; j++) {
						var js = new JuiceStatus();
						js.juiceID = conf.juiceItems[j];
						js.isMaken = false;
						js.juiceColor = JuicerActivityConfig.Current.GetElementColorByJuiceID(js.juiceID);

						juices.Add(js);
					}
					break;
				}
			}

			// 判断是否需要特殊
			bool isSpecial = false;
			// A probability of 1 or more is always special and one at or below Mathf.Epsilon never
			// is. Anything in between is compared with a uniform float draw in [0,1].
			if (probability >= 1.0f) {
				isSpecial = true;
			} else if (probability > Mathf.Epsilon) {
				float randProb = UnityEngine.Random.Range(0f, 1f);
				if (randProb <= probability)
					isSpecial = true;
			}

			if (isSpecial) {
				specialStartTime = TimeUtil.GetUTCTimestamp();
				specialLeftTime = conf.specialTime;
			}
		}

		/// <summary>
		/// Builds a tutorial order from a list of colours. Juices are appended without first
		/// clearing the list.
		/// </summary>
		public void GenerateFromNewGuide(JuicerActivityConfig.NewGuideOrderData data) {
			isNewGuide = true;

			npcID = data.npcId;

			for (int i = 0; i < data.juices.Count; i++) {
				var js = new JuiceStatus();
				js.juiceColor = data.juices[i];
				// Takes the first config juice item whose colour matches; if none matches, juiceID
				// stays 0.
				foreach (var it in JuicerActivityConfig.Current.juiceItems) {
					if (it.Value.elementColor == js.juiceColor) {
						js.juiceID = it.Key;
						break;
					}
				}
				js.isMaken = false;

				juices.Add(js);
			}

			if (data.isSpecial) {
				var conf = JuicerActivityConfig.Current.GetNpcConfByNpcID(npcID);
				specialStartTime = TimeUtil.GetUTCTimestamp();
				specialLeftTime = conf.specialTime;
			}
		}

		/// <summary>
		/// juiceColor is not written, because JuiceStatus recomputes it on load.
		/// </summary>
		public MTJSONObject SerializeToJson() {
			MTJSONObject data = MTJSONObject.CreateDict();
			data.Add("npcID", npcID);
			data.Add("orderID", orderID);
			data.Add("specialStartTime", specialStartTime);
			data.Add("specialLeftTime", specialLeftTime);
			data.Add("isNewGuide", isNewGuide);
			var list = MTJSONObject.CreateList();
			foreach (var js in juices) {
				list.Add(js.SerializeToJson());
			}
			data.Add("juices", list);

			return data;
		}
		/// <summary>
		/// The juice list is rebuilt from scratch. The order's isNewGuide and orderID are read here
		/// but are not touched by Reset on null input.
		/// </summary>
		public void DeserializeFromJson(MTJSONObject data) {
			if (data != null) {
				npcID = data.GetInt("npcID", 0);
				orderID = data.GetInt("orderID", 0);
				specialStartTime = data.GetLong("specialStartTime", 0);
				specialLeftTime = data.GetDouble("specialLeftTime", 0);
				isNewGuide = data.GetBool("isNewGuide", false);
				var list = data.Get("juices");
				var listarr = list.list;
				juices.Clear();
				foreach (var js in listarr) {
					var jsitem = new JuiceStatus();
					jsitem.DeserializeFromJson(js);
					juices.Add(jsitem);
				}
			} else {
				Reset();
			}
		}
		private void Reset() {
			npcID = 0;
			specialStartTime = 0;
			specialLeftTime = 0;
			juices.Clear();
		}
	}

	public bool isTutoShown;
	/// <summary>
	/// One flag per entry of the config's juiceRewards list, in the same order.
	/// </summary>
	public bool[] rewardsTakenFlag;
	public int completedOrdersCount;
	public int juicesCount;
	/// <summary>
	/// -1 means no order has been queued yet; AddNewNpcData pre-increments, so the first order gets
	/// ID 0.
	/// </summary>
	public int lastSpecialNpcOerderID = -1;
	public int lastNpcOrderID = -1;
	/// <summary>
	/// Count per element colour. On load it holds exactly the colours of the current config's juice
	/// items.
	/// </summary>
	public Dictionary<ElementColor, int> elementsData = new Dictionary<ElementColor, int>();
	public List<JuiceNpc> npcDataProcessing = new List<JuiceNpc>();
	public List<JuiceNpc> npcDataCompleted = new List<JuiceNpc>();

	/// <summary>
	/// Sizes the reward flags from the current config. isTutoShown is not cleared here.
	/// </summary>
	public override void Reset() {
		base.Reset();
		rewardsTakenFlag = new bool[JuicerActivityConfig.Current.juiceRewards.Count];
		for (int i = 0; i < rewardsTakenFlag.Length; i++) {
			rewardsTakenFlag[i] = false;
		}
		lastSpecialNpcOerderID = -1;
		lastNpcOrderID = -1;
		completedOrdersCount = 0;
		juicesCount = 0;
		elementsData.Clear();
		npcDataProcessing.Clear();
		npcDataCompleted.Clear();
	}

	/// <summary>
	/// Numbers the order and queues it. Special orders go after the existing run of special orders
	/// at the front and before the first normal one. Example: with [S0, S1, N2] queued, a new
	/// special order is inserted at index 2. Special orders therefore stay in arrival order ahead
	/// of all normal orders.
	/// </summary>
	public void AddNewNpcData(JuiceNpc newnpc) {
		newnpc.orderID = ++lastNpcOrderID;

		// 特殊npc塞在同级前面
		if (newnpc.IsSpecialNpc()) {
			int insertPos = 0;
			for ( ; insertPos < npcDataProcessing.Count; insertPos++) {
				var processingNpc = npcDataProcessing[insertPos];
				if (!processingNpc.IsSpecialNpc())
					break;
			}

			// The loop reaches Count when the list is empty or holds only special orders, and then
			// the order is simply appended.
			if (insertPos == npcDataProcessing.Count) {
				npcDataProcessing.Add(newnpc);
			} else {
				npcDataProcessing.Insert(insertPos, newnpc);
			}

		} else {
			npcDataProcessing.Add(newnpc);
        }

		// 记录最近的一个特殊NPC,用于计算完成特殊订单的时间
		if (newnpc.IsSpecialNpc())
			lastSpecialNpcOerderID = newnpc.orderID;
    }

	// 移除已经超时的一个特殊NPC
	public void RemoveExpiredSpecialNpc(int specialNpcIndex) {
		// The index refers to npcDataProcessing. All juices are marked made before the order is
		// moved to the completed list.
		var expiredSpecialNpc = npcDataProcessing[specialNpcIndex];
		expiredSpecialNpc.MakeSpecialNpcCompleted();
		FinishNpcOrder(specialNpcIndex);
	}

	/// <summary>
	/// Appends to the completed list, then removes the order by index, so every later entry in the
	/// processing list moves down by one.
	/// </summary>
	public void FinishNpcOrder(int processingIndex) {
		var juicernpc = npcDataProcessing[processingIndex];
		npcDataCompleted.Add(juicernpc);
		npcDataProcessing.RemoveAt(processingIndex);
	}

	/// <summary>
	/// Scans from the highest tier down and returns the rewards of the highest claimed tier, or
	/// null if none is claimed.
	/// </summary>
	public List<SystemAwardItem> GetLastJuiceCountReward() {
		for (int i = rewardsTakenFlag.Length - 1; i >= 0; i--) {
            if (rewardsTakenFlag[i])
				return JuicerActivityConfig.Current.juiceRewards[i].rewards;
        }
		return null;
	}

	// return: 是否有npc订单超时了
	public bool UpdateSpecialNpcOrder(float delta) {
		bool ret = false;
		for (int i = 0; i < npcDataProcessing.Count; i++) {
			var npc = npcDataProcessing[i];
			if (!npc.IsSpecialNpc())
				continue;

			npc.specialLeftTime = npc.specialLeftTime - delta;
			// 时间走完,该订单即过时
			if (npc.specialLeftTime <= 0) {
				npc.specialLeftTime = -1;
				ret = true;
			}
		}
		return ret;
	}

	public override MTJSONObject SerializeToJson(bool clear = false) {
		// Once the activity is closed and its closing cutscene has triggered, the base gets
		// clear=true and only isTutoShown is added after it.
		var data = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));

		data.Add("isTutoShown", isTutoShown);

		if (!isClosed || !isCloseCutsceneTriggered) {
			data.Add("lastSpecialNpcOerderID", lastSpecialNpcOerderID);
			data.Add("lastNpcOrderID", lastNpcOrderID);
			data.Add("completedOrdersCount", completedOrdersCount);
			data.Add("juicesCount", juicesCount);
			var rewardsarr = MTJSONObject.CreateList();
			for (int i = 0; i < rewardsTakenFlag.Length; i++) {
				rewardsarr.Add(rewardsTakenFlag[i]);
			}
			data.Add("rewardsTakenFlag", rewardsarr);
			var elementsdict = MTJSONObject.CreateDict();
			foreach (var it in elementsData) {
				// Colour keys are the enum names, which DeserializeFromJson looks up with the same
				// ToString call.
				elementsdict.Add(it.Key.ToString(), it.Value);
			}
			data.Add("elementsData", elementsdict);

			var npcproclist = MTJSONObject.CreateList();
			foreach (var npc in npcDataProcessing) {
				npcproclist.Add(npc.SerializeToJson());
			}
			data.Add("npcDataProcessing", npcproclist);
			var npccomplist = MTJSONObject.CreateList();
			foreach (var npc in npcDataCompleted) {
				npccomplist.Add(npc.SerializeToJson());
			}
			data.Add("npcDataCompleted", npccomplist);
		} 

		return data;
	}

	public override void DeserializeFromJson(MTJSONObject data) {
		base.DeserializeFromJson(data);
		if (data != null) {
			isTutoShown = data.GetBool("isTutoShown", false);
			// Missing keys default to 0, not to the -1 that Reset uses.
			lastSpecialNpcOerderID = data.GetInt("lastSpecialNpcOerderID", 0);
			lastNpcOrderID = data.GetInt("lastNpcOrderID", 0);
			completedOrdersCount = data.GetInt("completedOrdersCount", 0);
			juicesCount = data.GetInt("juicesCount", 0);
			var rewardJson = data.Get("rewardsTakenFlag");
			// With no reward flags saved (the cleared form written after closing), the lists are
			// emptied and reading stops.
			if (rewardJson == null) {
				rewardsTakenFlag = new bool[0];
				elementsData.Clear();
				npcDataProcessing.Clear();
				npcDataCompleted.Clear();
				return;
			}
			var rewardjslist = rewardJson.list;
			rewardsTakenFlag = new bool[rewardjslist.Count];
			for (int i = 0; i < rewardjslist.Count; i++) {
				rewardsTakenFlag[i] = rewardjslist[i].b;
			}

			var elementsDict = data.Get("elementsData");
			elementsData.Clear();
			// Rebuilds counts only for colours present in the current config: saved colours not in
			// the config are dropped and missing ones get 0. Two juice items sharing one colour
			// would make Dictionary.Add throw.
			foreach (var it in JuicerActivityConfig.Current.juiceItems) {
				ElementColor cl = it.Value.elementColor;
				int count = elementsDict.GetInt(cl.ToString(), 0);
				elementsData.Add(cl, count);
			}

			var npcProc = data.Get("npcDataProcessing");
			var npcProcList = npcProc.list;
			npcDataProcessing.Clear();
            foreach (var npcItem in npcProcList) {
				var npc = new JuiceNpc();
				npc.DeserializeFromJson(npcItem);
				// Special timers of in-progress orders are reconciled only once isTutoShown is
				// set; completed orders are never checked.
				if (isTutoShown)
					npc.CheckSpecialTime();
				npcDataProcessing.Add(npc);
            }
			var npcComp = data.Get("npcDataCompleted");
			var npcCompList = npcComp.list;
			npcDataCompleted.Clear();
			foreach (var npcItem in npcCompList) {
				var npc = new JuiceNpc();
				npc.DeserializeFromJson(npcItem);
				npcDataCompleted.Add(npc);
			}
		} else {
			Reset();
		}
	}
}
