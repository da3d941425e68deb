using UnityEngine;

public class MapBeeFlyPoint : MonoBehaviour
{
	/// <summary>
	/// / 是否是一个空闲飞行点，代表想要再这个点停留
	/// </summary>
	public bool isIdlePoint;
	
	/// <summary>
	/// 当前点的半径
	/// </summary>
	public float radius = 0.3f;
	
	/// <summary>
	/// 得到随机位置
	/// </summary>
	/// <returns></returns>
	public Vector3 GetRandomPosition()
	{
		Vector3 pos = transform.position;
		// The angle spans only -1 to 1 radians around +Z, so positions fall in a wedge of the
		// circle, not the full disc.
		if (radius > 0)
		{
			float angle = Random.Range(-1f,1f);//弧度
			float dis = Random.Range(0f,radius);
			pos.x += dis * Mathf.Sin(angle);
			pos.z += dis * Mathf.Cos(angle);
		}
		
		return pos;
	}
}
