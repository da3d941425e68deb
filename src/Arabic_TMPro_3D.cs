/*
 * Component whose Start hook is empty, so it runs no code.
 */
using UnityEngine;


public class Arabic_TMPro_3D : MonoBehaviour {

	void Start () {
		
	}
}
