// Stand-in for Unity's rendering types (UnityEngine): Texture, Texture2D, Sprite, Material, Renderer, MeshRenderer,
// MeshFilter, Mesh, Camera and Canvas. Nothing is drawn; they hold the state scripts set and read.
namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, m_Name = texture == null ? "" : texture.name };
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public sealed class Mesh : Object { }

    public class MeshFilter : Component { }

    // No per-renderer material instances: material and sharedMaterial are both the first slot.
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder;
        [SerializeField] Material[] m_Materials = new Material[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        /// <summary>
        /// Unity's getter returns a new array of instanced materials, but this one returns the
        /// stored array itself, so writing its elements changes the renderer at once.
        /// </summary>
        public Material[] materials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public Material material
        {
            get { if (m_Materials.Length == 0) m_Materials = new[] { new Material() }; return m_Materials[0]; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        // The first enabled camera on an active scene object tagged "MainCamera".
        public static Camera main
        {
            get { foreach (var b in Host.behaviours) if (b is Camera c && c.m_Live && c.CompareTag("MainCamera")) return c; return null; }
        }
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] int m_SortingOrder;
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }
}
