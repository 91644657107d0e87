using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.PDS.UI.FloatingUi
{
    /// <summary>
    /// Creates the floating windows (mirror and presentation note windows) from their templates:
    /// the template whose root holds the wanted controller type.
    /// </summary>
    public class PDSUiObjFloatingFactory : PDSUiObjFactory
    {
        [SerializeField]
        private List<GameObject> floatingUiTemplates = new List<GameObject>();

        /// <summary>
        /// The list order decides: the first template whose root has a T, including a subclass of
        /// T, is used. Returns null when none matches.
        /// </summary>
        public T CreateFloatingUi<T>() where T : PDSFloatingUiBaseController
        {
            for (int i = 0; i < floatingUiTemplates.Count; ++i)
            {
                GameObject template = floatingUiTemplates[i];
                if (null != template && null != template.GetComponent<T>())
                {
                    return InstantiateTemplate<T>(template);
                }
            }

            Debug.LogError("[PDSUiObjFloatingFactory][CreateFloatingUi] No template for " + typeof(T).Name);
            return null;
        }
    }
}
