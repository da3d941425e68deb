/*
 * Logs frame numbers from Start, the first Update, a queued action callback and OnDestroy, showing
 * when the callback runs relative to Update destroying the object.
 */
using QuabeRex.Actions;
using UnityEngine;

public class MTActionTest : MonoBehaviour
{
	private void Start()
	{
		Debug.Log( "Start: " + Time.frameCount );
		gameObject.RunActions( new MTFadeOut(0), new MTCallFunc(() =>
		{
			Debug.Log("Action: " + Time.frameCount);
			Debug.Log("Action: " + gameObject.name);
        } ) );
	}

	private void Update()
	{
		Debug.Log( "Update: " + Time.frameCount );
		Destroy( gameObject );
	}

	private void OnDestroy()
	{
		Debug.Log( "Destroy: " + Time.frameCount );
	}
}
