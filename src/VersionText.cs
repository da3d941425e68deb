/*
 * Sets the attached Text to "V " plus the application version on Awake.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        GetComponent<Text>().text = string.Format("V {0}",Application.version);
	}

   
}
