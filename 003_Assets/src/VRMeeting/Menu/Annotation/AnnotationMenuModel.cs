/*
 * Holds one Session.SingleAnnotationData record for an annotation menu object and exposes it for
 * replacement, reading, and in-place edits of its text, position, Euler rotation and background
 * corner fields.
 */
using UnityEngine;

using VRMeeting;
using CommonComponent;

namespace VRMeeting.Menu.Annotation
{
    public class AnnotationMenuModel : MonoBehaviour
    {
        private Session.SingleAnnotationData data;

        // Use this for initialization
        void Awake()
        {
            // Created here so that GetData and the update methods have a record to work on before
            // any SetData call.
            data = new Session.SingleAnnotationData();
        }

        public void SetData(Session.SingleAnnotationData inData)
        {
            Debug.Log("[AnnotationMenuModel::SetData] Update data:"+inData.ToString());
            // Replaces the whole record; later ClearContentData, UpdateTransformData or
            // UpdateCornerData calls edit this one.
            data = inData;
        }

        public Session.SingleAnnotationData GetData()
        {
            return data;
        }

        public void ClearContentData()
        {
            data.content = "";
        }

        public void UpdateTransformData(float inPosX, float inPosY, float inPosZ, float inRotX,
            float inRotY, float inRotZ)
        {
            // Rotation is kept as three Euler angles, not as a quaternion.
            data.posX = inPosX;
            data.posY = inPosY;
            data.posZ = inPosZ;
            data.rotEulerX = inRotX;
            data.rotEulerY = inRotY;
            data.rotEulerZ = inRotZ;
        }

        public void UpdateCornerData(float inUpperLeftCornerX, float inUpperLeftCornerY, float inBottomRightCornerX,
            float inBottomRightCornerY)
        {
            data.upperLeftCornerX = inUpperLeftCornerX;
            data.upperLeftCornerY = inUpperLeftCornerY;
            data.bottomRightCornerX = inBottomRightCornerX;
            data.bottomRightCornerY = inBottomRightCornerY;
        }
    }
}
