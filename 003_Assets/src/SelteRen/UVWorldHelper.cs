using UnityEngine;

namespace SelteRen
{
    /// <summary>
    /// Finds the point of a mesh at a texture coordinate (uv): the world position and normal where a cursor at
    /// that uv of the web page is drawn on the (flat or curved) screen.
    /// </summary>
    public class UVWorldHelper : MonoBehaviour
    {
        [SerializeField]
        private MeshFilter meshFilter = null;

        private Mesh mesh;
        private Vector3[] vertices = new Vector3[0];
        private Vector3[] normals = new Vector3[0];
        private Vector2[] uvs = new Vector2[0];
        private int[] triangles = new int[0];

        /// <summary>
        /// The serialized filter is only used when SetMesh was not called before Awake.
        /// </summary>
        private void Awake()
        {
            if (mesh == null && meshFilter != null)
            {
                SetMesh(meshFilter.sharedMesh);
            }
        }

        public void SetMesh(Mesh inMesh)
        {
            mesh = inMesh;
            if (mesh == null)
            {
                vertices = new Vector3[0];
                normals = new Vector3[0];
                uvs = new Vector2[0];
                triangles = new int[0];
                return;
            }
            // Unity returns copies of these arrays, so later changes to the mesh are not seen
            // until SetMesh is called again.
            vertices = mesh.vertices;
            normals = mesh.normals;
            uvs = mesh.uv;
            triangles = mesh.triangles;
        }

        /// <summary>
        /// Gives the world position and normal of the mesh at uv. Returns false (and this object's position and
        /// forward) when no triangle of the mesh covers uv.
        /// </summary>
        public bool World(Vector2 uv, out Vector3 position, out Vector3 normal)
        {
            position = transform.position;
            normal = transform.forward;
            // uv i must belong to vertex i, so a mesh whose counts differ never matches.
            if (uvs.Length != vertices.Length)
            {
                return false;
            }

            // Linear search over every triangle, where the first triangle covering uv wins. Where
            // uv triangles overlap, index order decides.
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int i0 = triangles[i];
                int i1 = triangles[i + 1];
                int i2 = triangles[i + 2];
                Vector3 weights;
                if (!Barycentric(uv, uvs[i0], uvs[i1], uvs[i2], out weights))
                {
                    continue;
                }

                Vector3 localPos = vertices[i0] * weights.x + vertices[i1] * weights.y + vertices[i2] * weights.z;
                Vector3 localNormal;
                if (normals.Length == vertices.Length)
                {
                    localNormal = normals[i0] * weights.x + normals[i1] * weights.y + normals[i2] * weights.z;
                }
                else
                {
                    // Without per-vertex normals, the face normal is used instead. Its sign
                    // follows the triangle's winding.
                    localNormal = Vector3.Cross(vertices[i1] - vertices[i0], vertices[i2] - vertices[i0]);
                }

                // The mesh data is local to the filter's object, so that object's transform maps
                // it to the world.
                Transform meshTransform = meshFilter != null ? meshFilter.transform : transform;
                position = meshTransform.TransformPoint(localPos);
                normal = meshTransform.TransformDirection(localNormal).normalized;
                return true;
            }
            return false;
        }

        // Weights of p in the uv triangle (a, b, c); false when p is outside it.
        private static bool Barycentric(Vector2 p, Vector2 a, Vector2 b, Vector2 c, out Vector3 weights)
        {
            weights = Vector3.zero;
            Vector2 v0 = b - a;
            Vector2 v1 = c - a;
            Vector2 v2 = p - a;
            // Cramer's rule. For a=(0,0), b=(1,0), c=(0,1), p=(0.25,0.5): den=1, v=0.25, w=0.5,
            // u=0.25, and u·a+v·b+w·c gives back p. A den near 0 means the uv triangle has no
            // area, so it is skipped.
            float den = v0.x * v1.y - v1.x * v0.y;
            if (Mathf.Abs(den) < 1e-8f)
            {
                return false;
            }
            float v = (v2.x * v1.y - v1.x * v2.y) / den;
            float w = (v0.x * v2.y - v2.x * v0.y) / den;
            float u = 1f - v - w;
            // The small negative tolerance accepts points on or just past an edge, so a uv on an
            // edge shared by two triangles still matches one of them.
            const float eps = -1e-5f;
            if (u < eps || v < eps || w < eps)
            {
                return false;
            }
            weights = new Vector3(u, v, w);
            return true;
        }
    }
}
