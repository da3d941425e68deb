/*
 * Shows the current screen orientation in a Text every frame. The Check coroutine, once started,
 * forces landscape while the device reports portrait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTest : MonoBehaviour
{
	public Text text;

	private void Start()
	{
		text = gameObject.GetComponent<Text>();
	}

	private void Update()
	{
		text.text = Screen.orientation.ToString();
	}

	private IEnumerator Check()
	{
		int time = 0;
		WaitForSeconds waitSecond = new WaitForSeconds(1.0f);
		ScreenOrientation currOrientation = Screen.orientation;
		// Once a second, requests LandscapeLeft if the orientation is portrait and appends [tick,
		// observed, resulting orientation]. It stops after the first non-portrait reading.
		do
		{
			currOrientation = Screen.orientation;
			if (currOrientation == ScreenOrientation.Portrait || currOrientation == ScreenOrientation.PortraitUpsideDown)
			{
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}
			text.text += string.Format(" [{0},{1},{2}]", time++, currOrientation, Screen.orientation);

			yield return waitSecond;
		}while (currOrientation == ScreenOrientation.Portrait || currOrientation == ScreenOrientation.PortraitUpsideDown);
	}
}
