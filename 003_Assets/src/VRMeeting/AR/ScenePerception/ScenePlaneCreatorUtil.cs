using UnityEngine;

namespace VRMeeting.AR.ScenePerception
{
    /// <summary>
    /// Makes the objects that stand for the planes of the real room (walls, floor, desk ...) under the AR room root.
    /// </summary>
    public static class ScenePlaneCreatorUtil
    {
        // Used when the plane has no extent.
        private const float DefaultPlaneSize = 1f;
        /// <summary>
        /// A thin box along the plane's normal, so the flat plane can still be hit by physics.
        /// </summary>
        private const float ColliderThickness = 0.01f;
        /// <summary>
        /// Box depths: windows and doors are shallow, while tables and chairs get 0.5 units.
        /// </summary>
        private const float OpeningDepth = 0.05f;
        private const float FurnitureDepth = 0.5f;

        /// <summary>
        /// Makes a flat object for the plane at its pose under the room root: drawn with the material when showMesh,
        /// with a collider when addCollider, and labelled with a ScenePlaneObject when addPlaneObject.
        /// </summary>
        public static GameObject GenerateScenePlaneMesh(Transform roomRootTransform, ScenePlane plane, Material material,
            bool showMesh, bool addCollider, bool addPlaneObject)
        {
            // A zero, negative or NaN extent fails the test and falls back to 1, so the object
            // always has a size.
            float width = plane.extent.width > 0f ? plane.extent.width : DefaultPlaneSize;
            float height = plane.extent.height > 0f ? plane.extent.height : DefaultPlaneSize;

            GameObject planeObj = new GameObject("ScenePlane_" + plane.planeLabel);
            // worldPositionStays is false, so the pose below is read as local to the room root.
            planeObj.transform.SetParent(roomRootTransform, false);
            planeObj.transform.localPosition = plane.pose.position;
            planeObj.transform.localRotation = plane.pose.rotation;

            if (showMesh)
            {
                MeshFilter meshFilter = planeObj.AddComponent<MeshFilter>();
                // Each plane gets its own mesh sized to its extent, for example a 2 by 1 extent
                // gives corners at ±1 and ±0.5.
                meshFilter.sharedMesh = CreateQuadMesh(width, height);
                MeshRenderer meshRenderer = planeObj.AddComponent<MeshRenderer>();
                if (material != null)
                {
                    meshRenderer.sharedMaterial = material;
                }
            }

            if (addCollider)
            {
                BoxCollider boxCollider = planeObj.AddComponent<BoxCollider>();
                // Matches the quad: width by height in the plane, and ColliderThickness along
                // local z.
                boxCollider.size = new Vector3(width, height, ColliderThickness);
            }

            if (addPlaneObject)
            {
                ScenePlaneObject planeObject = planeObj.AddComponent<ScenePlaneObject>();
                planeObject.ObjectPlaneLabel = plane.planeLabel;
            }

            return planeObj;
        }

        // Simple box models for the furniture and openings of the room, sized by the plane's extent.
        public static GameObject GenerateScenePlaneWindow3DModel(Transform roomRootTransform, ScenePlane plane, bool showModel)
        {
            return GenerateBoxModel(roomRootTransform, plane, "Window", OpeningDepth, showModel);
        }

        public static GameObject GenerateScenePlaneDoor3DModel(Transform roomRootTransform, ScenePlane plane, bool showModel)
        {
            return GenerateBoxModel(roomRootTransform, plane, "Door", OpeningDepth, showModel);
        }

        public static GameObject GenerateScenePlaneTable3DModel(Transform roomRootTransform, ScenePlane plane, bool showModel)
        {
            return GenerateBoxModel(roomRootTransform, plane, "Table", FurnitureDepth, showModel);
        }

        public static GameObject GenerateScenePlaneChair3DModel(Transform roomRootTransform, ScenePlane plane, bool showModel)
        {
            return GenerateBoxModel(roomRootTransform, plane, "Chair", FurnitureDepth, showModel);
        }

        private static GameObject GenerateBoxModel(Transform roomRootTransform, ScenePlane plane, string modelName, float depth, bool showModel)
        {
            float width = plane.extent.width > 0f ? plane.extent.width : DefaultPlaneSize;
            float height = plane.extent.height > 0f ? plane.extent.height : DefaultPlaneSize;

            // CreatePrimitive adds a collider, which is removed so the models do not collide.
            // Destroy happens at the end of the frame, so the collider still exists for the rest
            // of this one.
            GameObject model = GameObject.CreatePrimitive(PrimitiveType.Cube);
            model.name = "ScenePlane" + modelName + "_" + plane.planeLabel;
            Collider modelCollider = model.GetComponent<Collider>();
            if (modelCollider != null)
            {
                Object.Destroy(modelCollider);
            }
            model.transform.SetParent(roomRootTransform, false);
            model.transform.localPosition = plane.pose.position;
            model.transform.localRotation = plane.pose.rotation;
            // the plane is the model's front face; the box goes behind it
            model.transform.localScale = new Vector3(width, height, depth);
            // Moves the centre half the depth along local +z, for example 0.25 for a table, so the
            // front face lies on the plane.
            model.transform.localPosition += model.transform.localRotation * new Vector3(0f, 0f, depth * 0.5f);

            Renderer modelRenderer = model.GetComponent<Renderer>();
            if (modelRenderer != null)
            {
                // A hidden model keeps its transform and label. Only its drawing is turned off.
                modelRenderer.enabled = showModel;
            }

            ScenePlaneObject planeObject = model.AddComponent<ScenePlaneObject>();
            planeObject.ObjectPlaneLabel = plane.planeLabel;
            return model;
        }

        private static Mesh CreateQuadMesh(float width, float height)
        {
            float halfWidth = width * 0.5f;
            float halfHeight = height * 0.5f;

            Mesh mesh = new Mesh();
            mesh.name = "ScenePlaneQuad";
            mesh.vertices = new Vector3[]
            {
                new Vector3(-halfWidth, -halfHeight, 0f),
                new Vector3(halfWidth, -halfHeight, 0f),
                new Vector3(-halfWidth, halfHeight, 0f),
                new Vector3(halfWidth, halfHeight, 0f),
            };
            // UVs 0 to 1 cover the whole quad at any size, so a texture stretches with the plane.
            mesh.uv = new Vector2[]
            {
                new Vector2(0f, 0f),
                new Vector2(1f, 0f),
                new Vector2(0f, 1f),
                new Vector2(1f, 1f),
            };
            // This winding makes the front face and the recalculated normal point along local -z.
            // The box models extend the other way, along +z.
            mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
