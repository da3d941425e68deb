/*
 * Wraps a scene Transform as a place an animal can occupy. IsBusy is set and cleared by animals
 * and read by GetNewPoint, so two animals don't share a point. With no transform, Position and
 * Rotation log an error and return zero values.
 */
using UnityEngine;

[System.Serializable]
public class MapAnimalPoint
{
	private bool _isBusy;
	public bool IsBusy
	{
		get { return _isBusy; }
		set { _isBusy = value; }
	}
	
	private Transform _trans;
	public Transform PointTrans
	{
		get { return _trans; }
		set { _trans = value; }
	}
	
	public Vector3 Position
	{
		get { 
			if (PointTrans == null)
			{
				MTDebug.LogError("_trans is null!!");
				return Vector3.zero;
			}
			return PointTrans.position; 
		}
	}
	public Quaternion Rotation
	{
		get { 
			if (PointTrans == null)
			{
				MTDebug.LogError("_trans is null!!");
				return Quaternion.Euler(0,0,0);
			}
			return PointTrans.rotation; 
		}
	}
	
	public MapAnimalPoint(Transform transform)
	{
		PointTrans = transform;
	}
}
