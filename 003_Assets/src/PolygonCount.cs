/*
 * Logs once, at start, the triangle total of all meshes on this object and its children, skinned
 * meshes included. Each submesh's index count divided by three is added; GetComponentsInChildren
 * skips inactive children by default.
 */
using UnityEngine;

public class PolygonCount : MonoBehaviour
{
    void Start()
    {
        int triangleCount = 0;
        foreach (MeshFilter meshFilter in gameObject.GetComponentsInChildren<MeshFilter>())
        {
            for (int i = 0; i < meshFilter.sharedMesh.subMeshCount; i++)
                triangleCount += meshFilter.sharedMesh.GetTriangles(i).Length / 3;
        }
        foreach (SkinnedMeshRenderer meshFilter in gameObject.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            for (int i = 0; i < meshFilter.sharedMesh.subMeshCount; i++)
                triangleCount += meshFilter.sharedMesh.GetTriangles(i).Length / 3;
        }
            
        Debug.Log("triangles=" + triangleCount);
    }

    void Update()
    {

    }
}
