using UnityEngine;

/// <summary>
/// The border drawn around steady elements: the texture and material it is drawn with.
/// </summary>
public class SteadyElementBorder : MonoBehaviour
{
    public Texture2D borderTexture;
    public Material borderMaterial;
}
