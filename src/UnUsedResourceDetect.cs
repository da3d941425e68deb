/*
 * On Awake, logs an error naming the resource path and object, reporting that it was used.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnUsedResourceDetect : MonoBehaviour
{
	public string _resourcePath;
    private void Awake()
    {
        MTDebug.LogError(string.Format("[UnUsedResourceDetect]资源{0}/{1}有被使用到！", _resourcePath, name));
    }
}
