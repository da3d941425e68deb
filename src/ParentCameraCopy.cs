/*
 * Each LateUpdate copies position, rotation, aspect and orthographic size from the map manager's
 * map camera onto this object's Camera. If the manager, its camera holder or the camera is null,
 * that frame is skipped.
 */
using UnityEngine;

public class ParentCameraCopy : MonoBehaviour {
    public Camera thisCam;
    
	void Start () {        
        thisCam = GetComponent<Camera>();
	}
	
	/// <summary>
	/// LateUpdate runs after every Update in the frame, so any Update-time move of the map camera
	/// is already in place when it is copied.
	/// </summary>
	void LateUpdate () {
        if(MapManager.Current == null)
        {
            return;
        }

        if(MapManager.Current.mapCamera == null)
        {
            return;
        }

        Camera cam = MapManager.Current.mapCamera.camera;

        if (cam == null)
        {
            return;
        }

        thisCam.transform.position = cam.transform.position;
        thisCam.transform.rotation = cam.transform.rotation;
        thisCam.aspect = cam.aspect;
        thisCam.orthographicSize = cam.orthographicSize;        
	}
}
