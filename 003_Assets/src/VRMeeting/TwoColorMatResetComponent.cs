/*
 * Temporarily deactivates a given object and reactivates it one frame later from a coroutine. In
 * between, if the object's instanced material has the tree-billboard name, it switches that
 * material to alpha-tested cutout rendering; otherwise it only toggles the object.
 * TwoColorMeshAdjuster adds this component to a parent object and then calls ResetMat.
 */
namespace VRMeeting
{
    using System.Collections;

    using UnityEngine;

    public class TwoColorMatResetComponent : MonoBehaviour
    {
        /// <summary>
        /// Remembered so that RefreshMaterial can reactivate it a frame later.
        /// </summary>
        private GameObject matObj;

        public void ResetMat(GameObject go)
        {
            matObj = go;
            matObj.SetActive(false);
            // MeshRenderer.material returns this renderer's own instance, which is why the name
            // check includes the " (Instance)" suffix.
            var objTransparentmat = matObj.GetComponent<MeshRenderer>().material;
            if (objTransparentmat != null && objTransparentmat.name == "MAT_treeBilboard 3 (Instance)")
            {
                Debug.Log("[TwoColorMatResetComponent]: Reset Tree Material");
                Material backupmat = new Material(Resources.Load<Material>("Mat/MAT_Tree"));
                // Switches the material to cutout: blend One/Zero, depth writes on, the alpha-test
                // keyword on and both alpha-blend keywords off.
                objTransparentmat.SetOverrideTag("RenderType", "TransparentCutout");
                objTransparentmat.SetFloat("_SrcBlend", 1);
                objTransparentmat.SetFloat("_DstBlend", 0);
                objTransparentmat.SetFloat("_ZWrite", 1);
                objTransparentmat.EnableKeyword("_ALPHATEST_ON");
                objTransparentmat.DisableKeyword("_ALPHABLEND_ON");
                objTransparentmat.DisableKeyword("_ALPHAPREMULTIPLY_ON");

                var renderqueue = -1;
                var renderratioMax = 5000;
                int actualrenderqueue = -1;

                renderqueue = 2450;
                renderratioMax = 2500;
                actualrenderqueue = 2450;


                // Keeps the render queue within 2450–2500. For example, a queue of 3000 is moved
                // to 2450, while 2475 is left alone.
                if (objTransparentmat.renderQueue < renderqueue || objTransparentmat.renderQueue > renderratioMax)
                    objTransparentmat.renderQueue = actualrenderqueue;

                objTransparentmat = backupmat;
            }
            StartCoroutine(RefreshMaterial());
        }

        private IEnumerator RefreshMaterial()
        {
            // Waits one frame before reactivating the object.
            yield return null;
            Debug.Log("[TwoColorMatResetComponent]: Reset Material Done");

            matObj.SetActive(true);
        }
    }
}
