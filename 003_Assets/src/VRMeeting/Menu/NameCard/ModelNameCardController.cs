using CommonComponent;
using UnityEngine;
using VRMeeting.Gizmo3D;

namespace VRMeeting.Menu.NameCard
{
    /// <summary>
    /// Name card of a shared 3D model: its name and the control of its co-owners.
    /// </summary>
    public class ModelNameCardController : MonoBehaviour
    {
        /// <summary>
        /// May be left unassigned. SetModelName then does nothing.
        /// </summary>
        [SerializeField]
        private ModelNameCardView view = null;

        [SerializeField]
        private ModelControl modelControl = null;

        public ModelControl ModelControl
        {
            get { return modelControl; }
            set { modelControl = value; }
        }

        public void SetModelName(string modelName)
        {
            if (view != null)
            {
                view.SetModelNameText(modelName);
            }
        }

        /// <summary>
        /// Removes a co-owner of the model (on the server, then for everyone in the room).
        /// </summary>
        public void RemoveCoOwner(string inCoOwnerId, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[ModelNameCardController][RemoveCoOwner] coOwnerId : " + inCoOwnerId);
            // Without modelControl, only inErrCb runs, with a fixed message, and inCb is never
            // called.
            if (modelControl == null)
            {
                Debug.LogError("[ModelNameCardController][RemoveCoOwner] modelControl is null");
                inErrCb?.Invoke("Model control is null");
                return;
            }
            modelControl.RemoveCoOwner(inCoOwnerId, inCb, inErrCb);
        }
    }
}
