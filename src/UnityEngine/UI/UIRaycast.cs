namespace UnityEngine.UI
{
    /// <summary>
    /// Graphic that draws nothing but can still be the target of UI raycasts.
    /// </summary>
    [AddComponentMenu("UI/UIRaycast")]
    public class UIRaycast : MaskableGraphic
    {
        protected UIRaycast()
        {
            // Draws no mesh but still receives raycasts, which makes it an invisible click area.
            useLegacyMeshGeneration = false;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
