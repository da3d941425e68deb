/*
 * Abstract base for one timed step of a drama, organised as a tree of GameObjects. At Start each
 * event collects the nearest enabled WEvent descendants as its children and freezes them. On their
 * next Update the frozen children deactivate their own GameObjects. An unfrozen event waits
 * mDelayTime seconds, then calls OnStart once and OnUpdate every frame until a subclass calls
 * Finish. Finishing sets the children back to NOSTART and reactivates them, so the chain runs
 * parent first and children after.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TALBELOR {
	/// <summary>
	/// 描述事件的各种信息
	/// </summary>
	public abstract class WEvent : MonoBehaviour {

		public enum STATUS{
			FREEZE, //for initization
			NOSTART,
			RUNNING,
			FINISH
		}
			

		/// <summary>
		/// 描述事件类型的字符串
		/// </summary>
		public abstract string GetEventType();


		public float mDelayTime;
		protected List<WEvent> childrenEvent;
		protected STATUS mStatus = STATUS.NOSTART;
		protected WDrama mDrama;

		public void SetDrama(WDrama drama){
			mDrama = drama;
		}

		protected float mTotalTime;

		private void Start(){
			if (!Application.isPlaying)
				return;
			if (this.mDrama == null) {
				this.mDrama = this.GetComponentInParent<WDrama> ();
			}
			childrenEvent = new List<WEvent> ();
			GatherManagedEvents (transform, childrenEvent);
			// An empty list is stored as null, and every later use checks for null.
			if (childrenEvent.Count == 0) {
				childrenEvent = null;
			}
			mTotalTime = 0f;
			FreezeNextEvent ();
			this.OnStartImmediate ();
			// If this event's parent already ran Start and froze it, the FREEZE status is kept;
			// otherwise it becomes NOSTART.
			if (mStatus != STATUS.FREEZE) {
				mStatus = STATUS.NOSTART;
			}
		}

		/// <summary>
		/// Unlike the drama's search, all WEvent components on a child are checked. If any of them
		/// is enabled, every enabled one is added and the child's subtree is left to those events.
		/// </summary>
		private void GatherManagedEvents(Transform trans, List<WEvent> managedEvents){
			for(int ii = 0; ii != trans.childCount; ++ii){
				var childTrans = trans.GetChild (ii);
				if (!childTrans.gameObject.activeSelf) {
					continue;
				}
				var ff = false;
				var es = childTrans.GetComponents<WEvent> ();
				foreach (var e in es) {
					if (e != null && e.enabled) {
						ff = true;
						managedEvents.Add (e);
					}
				}
				if (!ff) {
					GatherManagedEvents (childTrans, managedEvents);
				}
			}
		}
			

		private void Update(){
			if (!Application.isPlaying)
				return;
			if (mStatus == STATUS.FINISH)
				return;
			if (mStatus == STATUS.FREEZE) {
				this.gameObject.SetActive (false);
				return;
			}
			mTotalTime += Time.deltaTime;
			// The delay is paid only once. With mDelayTime 2 and frames of 0.5 s, the fourth frame
			// reaches 2.0, leaves 0 and zeroes the delay, then OnStart and OnUpdate run in that
			// same frame.
			if (mTotalTime >= mDelayTime) {
				mTotalTime -= mDelayTime;
				mDelayTime = 0f;
				//begin update status runnning
				if (mStatus == STATUS.NOSTART) {
					mStatus = WEvent.STATUS.RUNNING;
					this.OnStart ();
				}
				this.OnUpdate ();
			}
		}

		/// <summary>
		/// Children are not touched, and because mDelayTime was zeroed at first start, a reset
		/// event starts again on its next Update.
		/// </summary>
		public void Reset(){
			mStatus = STATUS.NOSTART;
			mTotalTime = 0f;
		}
			

		private void FreezeNextEvent(){
			if (childrenEvent != null) {
				foreach (var e in childrenEvent) {
					e.mStatus = STATUS.FREEZE;
				}
			}
		}

		protected virtual void OnStartImmediate(){
		}

		/// <summary>
		/// 事件在初次起动的时候调用此函数
		/// </summary>
		protected virtual void OnStart(){
			if (mDrama != null) {
				mDrama.RegisterEvent (this);
			}
		}
		/// <summary>
		/// 每帧调用来更新事件的内部状态的函数
		/// </summary>
		protected virtual void OnUpdate(){
		}

		protected virtual void OnFinish(){
			// Repeated calls do nothing, so children are released only once.
			if (mStatus == STATUS.FINISH) {
				return;
			}
			mStatus = STATUS.FINISH;
			if (childrenEvent != null) {
				foreach (var e in childrenEvent) {
					// Only still-frozen children are woken; a child with any other status is left
					// as it is.
					if (e.mStatus == STATUS.FREEZE) {
						e.mStatus = STATUS.NOSTART;
						e.gameObject.SetActive (true);
					}
				}
			}
		}
		public void Finish(){
			OnFinish ();
		}

		/// <summary>
		/// 判断是否完成此事件
		/// </summary>
		public virtual bool IsFinish(){
			return mStatus == STATUS.FINISH;
		}

		/// <summary>
		/// Recursive, so an event counts as finished only when its whole subtree is FINISH.
		/// </summary>
		public bool IsAllFinish(){
			if (!IsFinish ()) {
				return false;
			}
			if (childrenEvent != null) {
				foreach (var e in childrenEvent) {
					bool isFinish = e.IsAllFinish ();
					if (!isFinish) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// 结束事件时调用的函数
		/// </summary>
		public virtual void ReleaseResource(){
			// This sets FINISH without calling OnFinish, so frozen children stay frozen and
			// hidden.
			mStatus = STATUS.FINISH;
		}
			
		private void OnDrawGizmos(){
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireCube (transform.position, new Vector3 (1f, 1f, 1f));
		}
	}

}
