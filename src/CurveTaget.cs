/*
 * Draws IMGUI buttons; each Play press spawns an active copy of the prefab under a new empty child
 * of holder and plays its iTweenEvent toward tar or its mirror, while TutoDone runs on every OnGUI
 * pass.
 */
using UnityEngine;
using DG.Tweening;

public class CurveTaget : MonoBehaviour {

	public GameObject perfabs;
	public GameObject holder;
	public GameObject tar;
	int  playCount = 0;

	void OnGUI()
	{
		if(GUILayout.Button("Play"))
		{
			playCount ++;
			// playCount cycles 1,2,3,0; playCount/2 chooses the path (0 or 1 gives flying_path1),
			// and an even count keeps tar's position while an odd one negates it.
			playCount = playCount%4;
			GameObject lat = new GameObject();
			lat.transform.SetParent(holder.transform);
			GameObject tt = Instantiate<GameObject>(perfabs);
			tt.SetActive(true);
			var com = tt.GetComponent<iTweenEvent>();
			com.Values["path"] = (playCount/2 == 0) ? "flying_path1":"flying_path2";
			Vector3 pos = tar.transform.position*((playCount%2 == 0) ? 1:-1);
			com.SetTargetPos(pos,pos.x < 0);
			float duration = (float)(com.Values["time"]);
			com.Play();

			tt.transform.SetParent(lat.transform);
		}

		if(GUILayout.Button("stop"))
		{
		}

		QuabeRex.Singleton<TutorManager>.Instance.TutoDone();
	}


}
