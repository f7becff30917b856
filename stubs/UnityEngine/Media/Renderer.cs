// Stand-in for UnityEngine's Renderer family, MeshFilter and Mesh (part of the engine stand-in, see README): state only, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_SharedMaterial;
        // Not copied by Instantiate: a copy makes its own instance on first read, as in Unity.
        [System.NonSerialized] private bool m_MaterialIsInstance;

        public Renderer()
        {
            enabled = true;
        }

        public bool enabled { get; set; }
        public int sortingLayerID { get; set; }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set
            {
                m_SharedMaterial = value;
                m_MaterialIsInstance = false;
            }
        }

        // The first read copies the shared material into one owned by this renderer, as in Unity.
        public Material material
        {
            get
            {
                if (!m_MaterialIsInstance && m_SharedMaterial != null)
                {
                    Material instance = new Material(m_SharedMaterial);
                    instance.name = m_SharedMaterial.name + " (Instance)";
                    m_SharedMaterial = instance;
                    m_MaterialIsInstance = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_MaterialIsInstance = true;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        private static Material s_DefaultMaterial;

        // Unity gives every new SpriteRenderer the shared Sprites-Default material.
        public SpriteRenderer()
        {
            if (s_DefaultMaterial == null)
            {
                s_DefaultMaterial = new Material(Shader.Find("Sprites/Default"));
                s_DefaultMaterial.name = "Sprites-Default";
                s_DefaultMaterial.color = Color.white;
            }
            sharedMaterial = s_DefaultMaterial;
        }

        public Sprite sprite { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];

        public LineRenderer()
        {
            startWidth = 1f;
            endWidth = 1f;
            startColor = Color.white;
            endColor = Color.white;
        }

        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            // An index outside 0..positionCount-1 is ignored silently here, while Unity logs an
            // error for it.
            if (index >= 0 && index < m_Positions.Length)
            {
                m_Positions[index] = position;
            }
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        public void SetVertexCount(int count)
        {
            positionCount = count;
        }

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;
        [System.NonSerialized] private bool m_MeshIsInstance;

        // The first read copies the shared mesh (or makes an empty one), as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!m_MeshIsInstance)
                {
                    Mesh instance = new Mesh();
                    if (m_Mesh != null)
                    {
                        instance.name = m_Mesh.name + " Instance";
                        instance.vertices = m_Mesh.vertices;
                    }
                    m_Mesh = instance;
                    m_MeshIsInstance = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_MeshIsInstance = true;
            }
        }
    }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];

        public Mesh()
        {
        }

        // Copies in and out, as Unity's property does.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }
    }
}
