/*
 * Runs a hand laser built on a BeamOmni3 prefab. Each frame it stretches the beam to the hit
 * point, and on a miss it sets the beam to a fixed short length. On the frame a trigger press or
 * hand pinch starts or ends, it switches the beam between highlight and normal. UpdatePointer runs
 * UpdateColor before resizing. The last hit point is kept only so OnDrawGizmos can mark it in the
 * editor.
 */
using UnityEngine;

namespace CommonComponent.HandTracking
{
	public class CustomizedHandLaserPointerOmni3 : IHandLaserPointer
	{
        private const float beamThickness = 1f;
        private const float originalBeamLength = 0.3f;

        private BeamOmni3 beamOmni3;

        /// <summary>
        /// Last hit point for the gizmo sphere; it is reset to the world origin when nothing is
        /// hit.
        /// </summary>
        private Vector3 hitPosition;

        /// <summary>
        /// Trigger-or-pinch state from the previous frame, compared with the current one to find
        /// press and release edges.
        /// </summary>
        private bool prevPressTrigger;

        protected override void InitializeLaserPointer(GameObject pointerParent)
        {
            InitializePointerBeam(pointerParent);
        }

        private void OnDrawGizmos()
        {
            Gizmos.DrawSphere(hitPosition, 0.2f);
        }

        protected override void UpdatePointer(GameObject pointerObj, bool isHit, Vector3 hitPosition, float hitDistance)
        {
            UpdateColor();
            var parentScale = 1.0f / this.transform.parent.lossyScale.x;
            if (isHit == true)
            {
                this.hitPosition = hitPosition;
                var arcDistance = (hitPosition - pointerObj.transform.position).magnitude * parentScale;
                
                pointerObj.transform.localScale = new Vector3(beamThickness, beamThickness, arcDistance);
                var p = pointer.transform.localPosition;
                // Pulls the beam back by startOffset for each unit of length past 1; a length of 3
                // gives z = -2 × startOffset.
                p.z = -(arcDistance - 1) * beamOmni3.startOffset;
                pointer.transform.localPosition = p;
            }
            else
            {
                this.hitPosition = Vector3.zero;

                pointerObj.transform.localScale = new Vector3(beamThickness, beamThickness, originalBeamLength);
                pointer.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Left empty because colour here comes from BeamOmni3's highlight and normal states in
        /// UpdateColor, so SetColorProfile has no visible effect on this pointer.
        /// </summary>
        protected override void SetColor(Color laserPointerColor)
        {
        }

        private void UpdateColor()
        {
            // Either the controller trigger or a pinch counts as pressed. Highlight is called only
            // on the frame the press begins and normal only on the frame it ends, so a held press
            // does not call the beam again.
            var pressTrigger = VRSystem.instance.Input.GetPress(ButtonId.TRIGGER, handId) || 
                HandTrackingSystem.instance.Input.GetPinch(handId);

            if (pressTrigger && !prevPressTrigger) //按下瞬間
            {
                beamOmni3.SetHighlight();
            }
            else if (!pressTrigger && prevPressTrigger) //鬆開瞬間
            {
                beamOmni3.SetNormal();
            }
            prevPressTrigger = pressTrigger;
        }

        private void InitializePointerBeam(GameObject pointerParent)
        {
            if (beamOmni3 != null)
            {
                return;
            }
			pointer = Instantiate(Resources.Load("VRSystem/BeamOmni3", typeof(GameObject))) as GameObject;
            pointer.transform.parent = pointerParent.transform;
            pointer.transform.localPosition = new Vector3(0, 0, 0);
            pointer.transform.localRotation = Quaternion.identity;
            pointer.layer = ILaserPointer.MeshRendererLayerMask;
            beamOmni3 = pointer.GetComponent<BeamOmni3>();     
        }       
    }
}
