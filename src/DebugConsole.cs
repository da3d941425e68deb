/*
 * Shows a debug overlay in one Text. Every half second, Update averages the frame rate and AddInfo
 * rebuilds the text with frame time, memory use, a tracking id, GameManager user fields, and the
 * static iapStatus and currPopBox values that other code can set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

//Add to any gameObject
public class DebugConsole : MonoBehaviour {
  [SerializeField] private Text fpsText;

  private float _accum = 0;
  private int _frames = 0;
  private float _timeLeft = 0;
  private float _updateInterval = 0.5f;

  public static string iapStatus = string.Empty;
  public static List<string> currPopBox = new List<string>();

	// Use this for initialization
	void Start () {
    // Outside debug builds the object deactivates itself, so Update never runs.
    gameObject.SetActive(true && Debug.isDebugBuild);

    _timeLeft = _updateInterval;
	}
	
	// Update is called once per frame
	void Update () {	
    _timeLeft -= Time.deltaTime;
    // Time.deltaTime already includes timeScale, so this adds one over the unscaled frame time.
    _accum += Time.timeScale / Time.deltaTime;
    ++_frames;

    if(_timeLeft <= 0.0f){
      // Example: 30 frames of 1/60 s give _accum 1800, fps 60, and a frameTime of about 16.7 ms.
      float fps = _accum / _frames;
      float frameTime = 1000.0f / fps;

      AddInfo(fps, frameTime);
          
      _timeLeft = _updateInterval;
      _accum = 0.0f;
      _frames = 0;
    }
	}

  void AddInfo(float fps, float frameTime)
  {
    string status = string.Format("{0:0.0} ms ({1:0.} fps)", frameTime, fps);
    status += "\n";

    float totalMemory = System.GC.GetTotalMemory(false);
    float reserveMemory = Profiler.usedHeapSize;

    // Managed GC bytes as a percentage of Profiler.usedHeapSize; dividing by 1024 twice shows both
    // values in MiB.
    float percentage = totalMemory / reserveMemory * 100;
    status += string.Format("{0:F2}% ({1:F2}/{2:F2})", percentage, totalMemory / 1024.0f / 1024.0f, reserveMemory / 1024.0f / 1024.0f);
    
    status += "\n";

    status += Tracker.Instance.TrackId.id;

    GameManager gm = QuabeRex.Singleton<GameManager>.Instance;
    if(gm != null && gm.User != null)
    {
      status += "\ncurrMaxLevel = " + gm.User.CurrMaxLevel;
      status += "\ndevId = " + gm.User.devId + ", fbId= " + gm.User.fbId;
    }

    if(iapStatus.Length > 0)
    {
      status += "\n";
      status += "IAP Result = " + iapStatus;
    }

    if(currPopBox.Count > 0)
    {
      status += "\n";
      for(int i = 0; i < currPopBox.Count; i ++)
      {
        status = status + currPopBox[i] + "; ";
      }
    }

    fpsText.text = status;
  }

}
