/*
 * Animates one icon from the user info star or gold counter to a target. After the delay, the
 * content appears at that counter and follows a bezier curve set by two child control points while
 * it scales and fades. The callback runs when the move ends, and after another 0.3 s the icon is
 * reset and hidden.
 */
using System.Collections;
using QuabeRex.Actions;
using UnityEngine;

public class MapUiTaskFlyStar : MonoBehaviour {
	[SerializeField]
	private Transform bezierCtlPoint1;
	[SerializeField]
	private Transform bezierCtlPoint2;
	private GameObject _content;
	[SerializeField]
	private Vector2 _startScale = new Vector2(50, 50);
	[SerializeField]
	private Vector2 _endScale = new Vector2(49.5f, 49.5f);

	private void Awake()
	{
		_content = transform.Find ("Content").gameObject;
		// The content stays hidden until a flight begins.
		_content.SetActive (false);
	}

	public void Fly(MapUiTaskFlyStars.PropType propType, Vector3 targetPos, float delay, System.Action over)
	{
		StartCoroutine (FlyInner (propType, targetPos, delay, over));
	}

	private IEnumerator FlyInner(MapUiTaskFlyStars.PropType propType, Vector3 targetPos, float delay, System.Action over)
	{
		yield return new WaitForSeconds (delay);
		Vector3 userInfoPropPos = propType == MapUiTaskFlyStars.PropType.Star ? UserInfo.Current.GetStarViewPos() : UserInfo.Current.GetGoldViewPos();
		_content.transform.position = userInfoPropPos;
		_content.SetActive (true);

		_content.transform.localScale = _startScale;
		MTBezierConfig bConfig = new MTBezierConfig();
		bConfig.ControlPoint1 = bezierCtlPoint1.localPosition;
		bConfig.ControlPoint2 = bezierCtlPoint2.localPosition;
		// The control points are local positions, so the world target is converted into this
		// transform's local space to match.
		bConfig.EndPosition = transform.InverseTransformPoint( targetPos );

		bool actionIsRunning = true;
		var flyIcon = _content.transform.Find("Image");
		// The icon starts at half alpha and begins a short fade after 1.02 s, just before the 1.1
		// s curve ends.
		flyIcon.GetComponent<SpriteRenderer> ().color = new Color (1, 1, 1, 0.5f);
		flyIcon.gameObject.RunActions (
			new MTDelayTime (1.02f), 
			new MTFadeTo (0.08f, 0.3f)
		);
		_content.RunActions(
			new MTSpawn(
				new MTBezierTo (1.1f, bConfig),
				new MTScaleTo (0.6f, _endScale),
				new MTFadeTo (0.06f, 1f)
			),
			new MTCallFunc(()=>
				{
					actionIsRunning = false;
				})
		);

		// Polls each frame until the final call action clears the flag.
		while (actionIsRunning) {
			yield return null;
		}

		if (over != null) {
			over ();
		}
		yield return new WaitForSeconds(0.3f);
		// Full alpha is restored so the next flight starts from the same state.
		flyIcon.GetComponent<SpriteRenderer> ().color = new Color (1, 1, 1, 1);
		_content.SetActive (false);
		yield break;
	}
}
