/*
 * UI Text that replaces its text with EasyArabicCore.CorrectWithLineWrapping output whenever the A
 * key is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using EasyAlphabetArabic;

public class MTText : Text {


	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.A))
		{
			text = EasyArabicCore.CorrectWithLineWrapping(null, this, 0);
		}
	}

}
