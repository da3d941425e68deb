/*
 * Shows or hides a group of wandering map animals according to a time-limited decoration task, and
 * calls each child animal's Step every frame from LateUpdate. An area without a task id stays
 * visible. Otherwise it is visible only when the current house info lists that task as unlocked.
 */
using System;
using UnityEngine;

public class TimeLimitedMapAnimalArea : MonoBehaviour
{
    public string taskId;
    private MapTerrestrialAnimal[] _mapTerrestrialAnimals;

    void Awake ()
    {
        _mapTerrestrialAnimals = GetComponentsInChildren<MapTerrestrialAnimal>();
    }

    public void UpdateActive(TimeLimitedDecorHouseInfo currentHouseInfo)
    {
        if (string.IsNullOrEmpty(taskId)) {
            gameObject.SetActive (true);
            return;
        }
        if (currentHouseInfo == null) {
            gameObject.SetActive (false);
            return;
        }

        gameObject.SetActive (currentHouseInfo.unlockedObjIds.Contains (taskId));
    }

	void LateUpdate ()
	{
		if (_mapTerrestrialAnimals != null) {
            foreach (MapTerrestrialAnimal mapTerrestrialAnimal in _mapTerrestrialAnimals)
			{
				mapTerrestrialAnimal.Step();
			}			
		}
	}
}
