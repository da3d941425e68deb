/*
 * UI-side component with an empty Start hook, so attaching it runs nothing.
 */
using UnityEngine;
using UnityEngine.UI;




public class Arabic_TMPro_UI : MonoBehaviour {

	void Start () {
		
	}
}
