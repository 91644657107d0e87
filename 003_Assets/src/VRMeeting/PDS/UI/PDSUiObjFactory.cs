using UnityEngine;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// Base of the factories of the window stack (panels, content windows, floating windows):
    /// a scene component that instantiates the window templates.
    /// </summary>
    public class PDSUiObjFactory : MonoBehaviour
    {
        /// <summary> Instantiates a template at the world origin, with no parent, and returns its component T. </summary>
        protected T InstantiateTemplate<T>(GameObject inTemplate) where T : Component
        {
            if (null == inTemplate)
            {
                Debug.LogError("[PDSUiObjFactory][InstantiateTemplate] No template for " + typeof(T).Name);
                return null;
            }

            GameObject newGameObj = Instantiate(inTemplate);
            newGameObj.transform.SetParent(null);
            newGameObj.transform.localPosition = Vector3.zero;
            newGameObj.transform.localRotation = Quaternion.identity;

            T component = newGameObj.GetComponent<T>();
            if (null == component)
            {
                Debug.LogError("[PDSUiObjFactory][InstantiateTemplate] Object created, but cannot get component : " + typeof(T).Name);
                // The copy is destroyed at once so that an object without T is not left in the
                // scene.
                DestroyImmediate(newGameObj);
            }
            return component;
        }
    }
}
