/*
 * Holds a string tag for a UI element and a public Transform reference; the tag is read through
 * UITag and changed at runtime through SetUITag.
 */
using UnityEngine;

namespace VRMeeting.Altatro.Bulletin
{
    public class AltatroBulletinUIHelper : MonoBehaviour
    {
        [SerializeField] private string uiTag;
        public Transform uiTransform;

        public string UITag
        {
            get => uiTag;
        }

        // Start is called before the first frame update
        void Start()
        {
            
        }

        public void SetUITag(string name)
        {
            uiTag = name;
        }
    }
}
