using QuabeRex;
using UnityEngine;

// 用于管理关卡中的活动元素的位置
// 如果活动只有一个banner图片的语，可以暂时不用
public class LevelStartBoxLeftUIManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
