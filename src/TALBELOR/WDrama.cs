/*
 * Runs one scripted sequence of WEvent components placed under this object. At Start it collects
 * the nearest enabled WEvent descendants as top-level events, and IsFinish reports done only when
 * each of them and all their nested child events are finished. Events add themselves to a second
 * list when they start (see WEvent.OnStart), and ReleaseResource walks that list. The objs
 * dictionary lets events share Unity objects by string id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TALBELOR {
	//coroutine is not FPS friendly, so we use UNITY event system.
	public class WDrama : MonoBehaviour {

		private string m_identity;
		public string identity {
			get {
				return m_identity;
			}
			set {
				m_identity = value;
			}
		}

		List<WEvent> mAllEvents = new List<WEvent> ();
		List<WEvent> mChildEvents = new List<WEvent> ();
		/// <summary>
		/// Maps an id to a Unity object; RegisterObject overwrites any object already stored under
		/// the same id.
		/// </summary>
		public readonly Dictionary<string,Object> objs = new Dictionary<string, Object>();
		[System.NonSerialized] public bool isFinished = false;

		private void Awake(){
			identity = this.gameObject.name;
		}

		void Start () {
			// A drama and an event on the same GameObject are rejected by throwing.
			if(this.GetComponent<WEvent> () != null){
				throw new System.Exception ("Drama can't have Event too:" + this.gameObject.name);
			}
			mAllEvents.Clear ();
			mChildEvents.Clear ();
			GatherManagedEvents (transform, mChildEvents);
		}
			
		/// <summary>
		/// Depth-first search where an inactive child is skipped along with its subtree. A child
		/// that has an enabled WEvent is added and not descended into, because that event gathers
		/// its own children. A child whose first WEvent is disabled is neither added nor searched.
		/// </summary>
		private void GatherManagedEvents(Transform trans, List<WEvent> managedEvents){
			for(int ii = 0; ii != trans.childCount; ++ii){
				var childTrans = trans.GetChild (ii);
				if (!childTrans.gameObject.activeSelf) {
					continue;
				}
				var e = childTrans.GetComponent<WEvent> ();
				if (e == null) {
					GatherManagedEvents (childTrans, managedEvents);
				} else if (e.enabled) {
					managedEvents.Add (e);
				}
			}
		}
			
		private void Update(){
			this.OnUpdate ();
		}
			
		protected virtual void OnUpdate(){
		}

		public bool IsFinish(){
			// With no top-level events the loop is skipped and the drama counts as finished.
			foreach(var e in mChildEvents){
				if (!e.IsAllFinish ()) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// No duplicate check, so registering twice adds two entries; Remove drops only the first
		/// match.
		/// </summary>
		public void RegisterEvent(WEvent wevent){
			mAllEvents.Add (wevent);
		}

		public void UnRegisterEvent(WEvent wevent){
			mAllEvents.Remove (wevent);
		}

		public void RegisterObject(string id, Object go){
			objs [id] = go;
		}

		public void UnRegisterObject(string id){
			objs.Remove (id);
		}

		public Object GetUnityObject(string name){
			Object go;
			if (objs.TryGetValue (name, out go)) {
				return go;
			}
			return null;
		}

		public void ReleaseResource(){
			var n = mAllEvents.Count;
			// Releases from last to first, so the most recently started event is released first.
			for (var ii = n -1; ii >= 0; --ii) {
				mAllEvents [ii].ReleaseResource ();
			}
			mAllEvents.Clear ();
			objs.Clear ();
		}
	}

}
