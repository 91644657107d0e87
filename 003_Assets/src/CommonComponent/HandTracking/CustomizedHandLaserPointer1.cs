/*
 * Draws a hand laser beam from a prefab and stretches it each frame to reach the raycast hit
 * point. On a miss it shrinks the beam to a short stub. It also tints the beam with the pinch or
 * normal colour. InitializeLaserPointer builds the beam before the first SetColor call, because
 * SetColor reads the beam's renderer.
 */
using UnityEngine;

namespace CommonComponent.HandTracking
{
    public class CustomizedHandLaserPointer1 : IHandLaserPointer
	{
        private const float beamThickness = 1.15f;
        private const float collapsedBeamLength = 0.5f;
        private static float originalBeamLength = 10f;

        private Beam beam;
       
        protected override void InitializeLaserPointer(GameObject pointerParent)
        {
             InitializePointerBeam(pointerParent);
            SetColor(normalColor);
        }

        protected override void UpdatePointer(GameObject pointerObj, bool isHit, Vector3 hitPosition, float hitDistance)
        {
            // Converts world distance into the parent's local units and reads only the x scale;
            // with a parent scaled 2, a hit 4 m away gives a local length of 2.
            var parentScale = 1.0f / this.transform.parent.lossyScale.x;
            if (isHit == true)
            {
                var arcDistance = (hitPosition - pointerObj.transform.position).magnitude *parentScale;
                pointerObj.transform.localScale = new Vector3(beamThickness, beamThickness, arcDistance);
                var p = pointer.transform.localPosition;
                // Pulls the beam back by startOffset for each unit of length past 1; a length of 3
                // gives z = -2 × startOffset, and a length of 1 leaves it at 0.
                p.z = -(arcDistance - 1) * beam.startOffset;
                pointer.transform.localPosition = p;
            }
            else
            {
                pointerObj.transform.localScale = new Vector3(beamThickness, beamThickness, collapsedBeamLength);
                pointer.transform.localPosition = Vector3.zero;
            }

            // The colour is reapplied every frame, so a new SetColorProfile shows on the next
            // update.
            if (HandTrackingSystem.instance.Input.GetPinch(handId))
            {
                SetColor(pinchColor);
            }
            else
            {
                SetColor(normalColor);
            }
        }

        protected override void SetColor(Color laserPointerColor)
        {
            currentColor = laserPointerColor;
            beam.GetComponent<MeshRenderer>().material.SetColor("_Color", currentColor);
        }

        private void InitializePointerBeam(GameObject pointerParent)
        {
            // Returns early once a beam exists, so a second call does not load another prefab.
            if (beam != null)
            {
                return;
            }
			pointer = Instantiate(Resources.Load("VRSystem/Beam", typeof(GameObject))) as GameObject;
            pointer.transform.parent = pointerParent.transform;
            pointer.transform.localPosition = new Vector3(0, 0, 0);
            pointer.transform.localRotation = Quaternion.identity;
            pointer.layer = ILaserPointer.MeshRendererLayerMask;
            beam = pointer.GetComponent<Beam>();
        }
       
    }

}
