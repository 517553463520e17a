// Stand-in for UnityEngine's renderers and meshes (Unity engine): materials, mesh data and bounds are kept; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool instanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial => m_Materials.Length > 0 ? m_Materials[0] : null;
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); instanced = false; } }

        /// <summary>The renderer's own copies of its materials, made on first access.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    var a = (Material[])m_Materials.Clone();
                    for (int i = 0; i < a.Length; i++) if (a[i]) a[i] = new Material(a[i]) { name = a[i].name + " (Instance)" };
                    m_Materials = a; instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; instanced = true; }
        }
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { var a = m_Materials.Length == 0 ? new Material[1] : (Material[])m_Materials.Clone(); a[0] = value; m_Materials = a; instanced = true; }
        }

        internal virtual Mesh BoundsMesh => null;

        /// <summary>World bounds: the mesh's bounds placed by the transform, or a point at the transform.</summary>
        public Bounds bounds
        {
            get
            {
                var m = BoundsMesh;
                if (!m) return new Bounds(transform.position, Vector3.zero);
                var b = m.bounds; var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Mathf.Abs(b.size.x * s.x), Mathf.Abs(b.size.y * s.y), Mathf.Abs(b.size.z * s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh { get { var f = GetComponent<MeshFilter>(); return f ? f.sharedMesh : null; } }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        internal override Mesh BoundsMesh => sharedMesh;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>The filter's mesh (an empty one is made when there is none).</summary>
        public Mesh mesh { get => sharedMesh ? sharedMesh : (sharedMesh = new Mesh()); set => sharedMesh = value; }
    }

    /// <summary>Mesh data. Bounds follow the vertices; blend shapes are names (added with AddBlendShapeFrame).</summary>
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        string[] shapes = new string[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default(Bounds); return; }
            Vector3 lo = verts[0], hi = verts[0];
            foreach (var v in verts) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
            bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        public int blendShapeCount => shapes.Length;
        public string GetBlendShapeName(int shapeIndex) => shapes[shapeIndex];
        /// <summary>Adds a blend shape (by name; the deltas are not kept).</summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (System.Array.IndexOf(shapes, shapeName) < 0) shapes = new List<string>(shapes) { shapeName }.ToArray();
        }
    }
}
