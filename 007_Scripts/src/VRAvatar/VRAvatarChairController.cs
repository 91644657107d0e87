/*
 * Abstract component on chair and effect prefabs. The container assigns ChairSlot and
 * PoseModifier, then calls SetHeight and Initialize, which each subclass implements.
 */
using UnityEngine;

namespace VRAvatar
{
    public abstract class VRAvatarChairController: MonoBehaviour {

        #region Protected Properties
        protected Transform chairSlot;
        #endregion
        #region Properties
        public VRAvatarPoseModifier PoseModifier;
        public Transform ChairSlot{ 
            get{
                return chairSlot; 
            }
            set {
                chairSlot = value;
            }
        }
        #endregion
        #region Public Methods
        public abstract void Initialize();
        public abstract void SetHeight(float height);
        #endregion
    }
}
