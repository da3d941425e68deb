using UnityEngine;

// Simply attach this script to a game object attached with a TEXT Mesh Component.

public class Arabic_TextMesh : MonoBehaviour {

	/// <summary>
	/// Runs once, so later text changes stay uncorrected.
	/// </summary>
	void Start() {
		GetComponent<TextMesh> ().text = EasyAlphabetArabic.EasyArabicCore.CorrectString (GetComponent<TextMesh> ().text,0,false);
	}
}
