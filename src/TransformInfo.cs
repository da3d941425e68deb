/*
 * Keeps separate portrait and landscape transform settings for an object and applies the one that
 * matches the device orientation. While the game is playing it registers itself with
 * TransformInfoManager when enabled and unregisters when disabled. The editor-mode callbacks skip
 * both steps.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Transform))]
public class TransformInfo : MonoBehaviour {
    public TransformProperties propertiesPortrait = new TransformProperties();
    public TransformProperties propertiesLandscape = new TransformProperties();

    private void OnEnable()
    {
        // ExecuteInEditMode also runs this in the editor; the guard keeps edit mode from touching
        // the runtime singletons.
        if (Application.isPlaying)
        {
            TransformInfoManager.instance.Add(this);
            if (DeviceOrientationInfo.instance.isLandscape)
            {
                this.propertiesLandscape.SetTransformBaseProperties(this.transform);
            }
            else
            {
                this.propertiesPortrait.SetTransformBaseProperties(this.transform);
            }
        }
    }


    private void OnDisable()
    {
        if (Application.isPlaying)
        {
            TransformInfoManager.instance.Remove(this);
        }
    }

    /// <summary>
    /// Applies the stored landscape settings when isLand is true and the portrait settings
    /// otherwise.
    /// </summary>
    public void SetTransformBaseScreen(bool isLand)
    {
        if (isLand)
        {
             this.propertiesLandscape.SetTransformBaseProperties(this.transform);
        }
        else
        {
             this.propertiesPortrait.SetTransformBaseProperties(this.transform);
        }
    }
}
