/*
 * Moves a driver transform, either the main camera or an assigned object, along the points of a
 * WPath. Progress is kept in mPercent from 0 to 100 and advances each frame at a rate read from
 * the path's speed curve, and the event finishes when the end in the travel direction is reached.
 * Orientation comes from a look-ahead point on the curve, a fixed target, or the path's per-point
 * forward and up vectors. A camera driver also takes its field of view from the path.
 */
using UnityEngine;

namespace TALBELOR {
	public class WEventMove : WEvent {

		public override string GetEventType() {
			return "Move";
		}

		public bool isRaycastHit;
		public enum DIRTIONTYPE{
			CURVE,//By Curve
			POINT,//By XXX Point
			TARGET,//Always towards Target
		};

		public Transform mPath;
		public enum DRIVERTYPE{
			MAINCAMERA,
			GAMEOBJECT,
		};

		public DRIVERTYPE mDriverType;
		public Transform mDriver;
		public DIRTIONTYPE mDirType;
		public Transform mTarget;
		public float mPercent;
		float mSpeed;

		protected override void OnStart () {
			base.OnStart ();
			this.BeginMove (true);
		}

		bool firstly = true;
		/// <summary>
		/// Only the sign of mSpeed matters here, since it sets the direction; UpdateSpeed replaces
		/// the size with the sampled curve value.
		/// </summary>
		public void BeginMove(bool forward){
			firstly = true;
			if (forward) {
				mPercent = 0f;
				mSpeed = 0.01f;
			} else {
				mPercent = 100f;
				mSpeed = -0.01f;
			}
			UpdateSpeed ();
		}
			
		protected override void OnUpdate () {
			if (mDrama == null || mDrama.isFinished) {
				return;
			}
			base.OnUpdate ();
			if (IsFinish ()) {
				return;
			}
			// The first frame after BeginMove does not advance, so the driver is placed exactly at
			// the start point.
			if (!firstly) {
				// mSpeed is a fraction of the path per second. A curve value of 0.2 adds 20 per
				// second, so crossing the path takes 5 seconds.
				mPercent += mSpeed * 100f * Time.deltaTime;
			} else {
				firstly = false;
			}
			// Progress is clamped to 0..100, then scaled to the 0..1 fraction iTween.PointOnPath
			// takes; 150 becomes 1.
			var percent = 0.01f * Mathf.Min (100f, Mathf.Max (mPercent, 0f));
			// Without a path, two or more points, or a driver, the frame is skipped and the event
			// keeps running without finishing.
			if (!UpdateDriverPosition (percent)) {
				return;
			}
			var over = !UpdateSpeed ();
			if (over) {
				this.OnFinish ();
			}
		}

		/// <summary>
		/// Returns false once mPercent reaches the end it is moving toward, setting speed to zero.
		/// Otherwise it reads the y of the speed curve at the current fraction, using 0.01 when
		/// that is zero so movement never stalls, and keeps the sign.
		/// </summary>
		private bool UpdateSpeed(){
			if (mPath == null) {
				Debug.LogError ("path is null:"+ this.gameObject.name);
				return false;
			}
			var path = mPath.GetComponent<WPath> ();
			if (mSpeed > 0f && mPercent >= 100f) {
				mSpeed = 0f;
				return false;
			}
			if (mSpeed < 0f && mPercent <= 0f) {
				mSpeed = 0f;
				return false;
			}
			var deriv = iTween.PointOnPath(path.GetSpeeds(),mPercent / 100f);
			if (deriv.y == 0f) {
				deriv.y = 0.01f;
			}
			mSpeed = mSpeed > 0f ? deriv.y : -deriv.y;
			return true;
		}

		private void OnDrawGizmos(){
		}
	
		private Transform ResolveDirver(){
			if (this.mDriverType == DRIVERTYPE.MAINCAMERA) {
				if (Camera.main == null) {
					return null;
				}
				return Camera.main.transform;
			}
			return mDriver;
		}

		private bool UpdateDriverPosition(float percent){
			if (mPath == null) {
				return false;
			}
			var points = mPath.GetComponent<WPath> ().GetPointsPos ();
			if (points.Length < 2) {
				return false;
			}
			var driver = ResolveDirver ();
			if (driver == null) {
				return false;
			}
			driver.position = iTween.PointOnPath (points, percent);
			UpdateDriverOrientation (driver, percent);
			if (this.isRaycastHit) {
				var v3 = driver.position;
				// The sample point is raised 10 units before its height is replaced by
				// ECUtility.GetNavMeshHeight.
				v3.y += 10f;
				v3.y = ECUtility.GetNavMeshHeight (v3);
				driver.position = v3;
			}
			return true;
		}

		private void UpdateDriverOrientation(Transform driver, float percent){
			if (this.mDirType == DIRTIONTYPE.CURVE) {
				UpdateDriverOrientationByCurver (driver, percent);
			} else if (mDirType == DIRTIONTYPE.TARGET && this.mTarget != null) {
				UpdateDriverOrientationByTarget (driver, mTarget);
			} else if (mDirType == DIRTIONTYPE.POINT) {
				UpdateDriverOrientationByPtTransform (driver, percent);
			}

			if (this.mDriverType == DRIVERTYPE.MAINCAMERA) {
				UpdateCameraFov (percent);
			}
		}

		private void UpdateDriverOrientationByPtTransform(Transform driver, float percent){
			var path = mPath.GetComponent<WPath> ();
			var points = path.GetPointsPos ();
			var pointsForward = path.GetPointsForward ();
			var pointsUp = path.GetPointsUp ();
			if (points.Length < 2) {
				return;
			}
			// The per-point forward and up arrays are indexed up to the point count, so they need
			// at least as many entries as there are points.
			var vectorFor = new Vector3[points.Length];
			for (var ii = 0; ii < points.Length; ii++) {
				vectorFor [ii] = pointsForward[ii];
			}
			var vectorForward = iTween.PointOnPath (vectorFor, percent).normalized;

			var vectUp = new Vector3[points.Length];
			for (var ii = 0; ii < points.Length; ii++) {
				vectUp [ii] = pointsUp [ii];
			}
			var vectorUp = iTween.PointOnPath (vectUp, percent).normalized;
			var rot = Quaternion.LookRotation (vectorForward,vectorUp);
			driver.transform.rotation = rot;
		}
	
		private void UpdateDriverOrientationByCurver(Transform driver, float percent){
			var points = mPath.GetComponent<WPath> ().GetPointsPos ();
			// Faces the point 5 percent further along the path.
			driver.LookAt (iTween.PointOnPath(points, percent + 0.05f));
		}
	
		private void UpdateDriverOrientationByTarget(Transform driver, Transform target){
			driver.LookAt (target.position);
		}

		private void UpdateCameraFov(float percent){
			var path = mPath.GetComponent<WPath> ();
			var fov = iTween.PointOnPath (path.GetFovs (), percent);
			// Only the x component of the interpolated FOV value is used.
			Camera.main.fieldOfView = fov.x;
		}
	}
}
