/*
 * Serializable holder pairing a name with locked and unlocked view objects.
 */
using UnityEngine;

[System.Serializable]
public class NameItem{
	public string name;
	public GameObject lockView;
	public GameObject unlockView;
}
