/*
 * Writes a console line for each Unity lifecycle message it implements and for every scene load
 * and unload, so the order they arrive in can be read from the log. The scene handlers are added
 * to SceneManager's static events in Awake. Every other method is called by Unity on this
 * component.
 */
using UnityEngine;

public class LifeCycleTest : MonoBehaviour {	
	void Awake () {
        Debug.Log("LifeCycleTest Awake");

        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded += OnSceneUnloaded;
    }

    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        Debug.Log("LifeCycleTest OnSceneLoaded " + scene.name + " "+ mode);
    }

    void OnSceneUnloaded(UnityEngine.SceneManagement.Scene scene)
    {
        Debug.Log("LifeCycleTest OnSceneUnloaded " + scene.name);
    }

    /// <summary>
    /// Unity sends this message after a scene loads; it is logged next to the sceneLoaded event so
    /// the two can be compared.
    /// </summary>
    void OnLevelWasLoaded()
    {
        Debug.Log("LifeCycleTest OnLevelWasLoaded");
    }
    
    void OnEnable()
    {
        Debug.Log("LifeCycleTest OnEnable");
    }

    void OnDisable()
    {
        Debug.Log("LifeCycleTest OnDisable");
    }

	void Start () {
        Debug.Log("LifeCycleTest Start");
    }
	
    /// <summary>
    /// Focus and pause messages arrive when the application loses or regains focus or is paused and
    /// resumed.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        Debug.Log("LifeCycleTest OnApplicationFocus: hasFocus" + hasFocus);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("LifeCycleTest OnApplicationPause: pauseStatus" + pauseStatus);
    }

    /// <summary>
    /// OnBecameVisible and OnBecameInvisible are sent only when the object has a Renderer that
    /// enters or leaves a camera's view.
    /// </summary>
    void OnBecameVisible()
    {
        Debug.Log("LifeCycleTest OnApplicationPause: OnBecameVisible");
    }

    void OnBecameInvisible()
    {
        Debug.Log("LifeCycleTest OnApplicationPause: OnBecameInvisible");
    }
}
