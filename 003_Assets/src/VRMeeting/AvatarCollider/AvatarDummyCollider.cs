/*
 * Builds a trigger capsule of fixed height 1.7 with the radius from the data table, with its
 * bottom at the object's origin. Each frame it copies the traced transform's X and Z and keeps its
 * own Y. Unlike the body collider, it never changes height with pose.
 */
using System.Collections;
using UnityEngine;

namespace VRMeeting.AvatarCollider
{
    public class AvatarDummyCollider : AvatarCollider
    {
        public const string Key_Radius = "Radius";

        CapsuleCollider bodyCllider;

        private void Update()
        {
            if (traceTargetTrans == null)
            {
                return;
            }

            transform.position = new Vector3(traceTargetTrans.position.x, transform.position.y, traceTargetTrans.position.z);
        }

        protected override void InitCollider(bool isLocal, Collider collider)
        {
            collider.isTrigger = true;
        }

        protected override Collider CreateCollider(Hashtable dataTable)
        {
            bodyCllider = gameObject.AddComponent<CapsuleCollider>();
            // The radius must be boxed as float, or the unboxing cast throws.
            bodyCllider.radius = (float)dataTable[Key_Radius];
            float height = 1.7f;
            SwitchColliderMode(height);
            bodyCllider.isTrigger = true;
            return bodyCllider;
        }

        private void SwitchColliderMode(float bodyHeight)
        {
            bodyCllider.height = bodyHeight;
            bodyCllider.center = new Vector3(0.0f, bodyHeight * 0.5f, 0.0f);
        }
    }
}
