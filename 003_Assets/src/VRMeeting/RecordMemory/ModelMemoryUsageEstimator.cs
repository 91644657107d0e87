using UnityEngine;

namespace VRMeeting.RecordMemory
{
    // Estimates the memory a loaded 3D model uses: its textures plus the vertex data of its meshes.
    public class ModelMemoryUsageEstimator : MonoBehaviour
    {
        // position, normal, tangent and one uv set per vertex
        private const int BYTES_PER_VERTEX = 12 + 12 + 16 + 8;

        private string modelName = string.Empty;
        private string ownerName = string.Empty;
        /// <summary>
        /// Stays -1 until EstimateMemoryUsage has run once.
        /// </summary>
        private float memoryUsageMB = -1f;

        /// <summary>
        /// inTextureAccumulatedSize is in bytes. Example: 10,000 vertices at 48 bytes each add
        /// 480,000 bytes, about 0.46 MB.
        /// </summary>
        public float EstimateMemoryUsage(string inModelName, string inOwnerName, double inTextureAccumulatedSize, bool inIsPolygonStreaming)
        {
            modelName = inModelName;
            ownerName = inOwnerName;

            double tempBytes = inTextureAccumulatedSize;
            // a polygon streaming model loads its meshes on demand, they are not held by the model
            if (!inIsPolygonStreaming)
            {
                // Without an argument, inactive children are skipped, so their meshes are not
                // counted.
                foreach (MeshFilter tempFilter in GetComponentsInChildren<MeshFilter>())
                {
                    // sharedMesh is read because MeshFilter.mesh would create a copy of the mesh.
                    if (null != tempFilter && null != tempFilter.sharedMesh)
                    {
                        tempBytes += (double)tempFilter.sharedMesh.vertexCount * BYTES_PER_VERTEX;
                    }
                }
            }

            memoryUsageMB = (float)(tempBytes / 1024.0 / 1024.0);
            Debug.Log("[ModelMemoryUsageEstimator][EstimateMemoryUsage] " + modelName + " : " + memoryUsageMB + " MB");
            return memoryUsageMB;
        }

        public string GetTitle()
        {
            return "Model: " + modelName + " (" + ownerName + ")";
        }

        public float GetMemoryUsageMB()
        {
            return memoryUsageMB;
        }
    }
}
