// Stand-in for UnityEngine.Renderer and its kinds (SpriteRenderer, MeshRenderer, SkinnedMeshRenderer,
// TrailRenderer), Mesh and UnityEngine.Rendering.SortingGroup: they keep the materials, sprite, colour and
// sorting set, and draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_SharedMaterials = new Material[0];
        bool m_Enabled = true;
        MaterialPropertyBlock m_Block;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public string sortingLayerName { get; set; }
        public int sortingOrder { get; set; }

        public Renderer() { sortingLayerName = "Default"; }

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set
            {
                if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
                m_SharedMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_SharedMaterials.Clone(); }
            set { m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // As Unity: the first read makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared == null) return null;
                if (!shared.m_IsInstance)
                {
                    Material copy = new Material(shared);
                    copy.name = shared.name + " (Instance)";
                    copy.m_IsInstance = true;
                    sharedMaterial = copy;
                    return copy;
                }
                return shared;
            }
            set { sharedMaterial = value; }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Clear();
            if (m_Block != null) properties.CopyFrom(m_Block);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) { m_Block = null; return; }
            m_Block = new MaterialPropertyBlock();
            m_Block.CopyFrom(properties);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public SpriteRenderer() { color = Color.white; }

        public Sprite sprite { get; set; }
        public Color color { get; set; }
        public bool flipX { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] m_Bones = new Transform[0];

        public Mesh sharedMesh { get; set; }
        public Transform[] bones
        {
            get { return (Transform[])m_Bones.Clone(); }
            set { m_Bones = value != null ? (Transform[])value.Clone() : new Transform[0]; }
        }
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public void Clear() { }
    }

    public class Mesh : Object
    {
        // No geometry is kept: there is nothing to clear.
        public void Clear(bool keepVertexLayout) { }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public SortingGroup() { sortingLayerName = "Default"; }

        public string sortingLayerName { get; set; }
        public int sortingOrder { get; set; }
    }
}
