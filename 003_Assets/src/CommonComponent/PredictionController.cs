/*
 * Smoothing predictors that ease a reported position or rotation toward the latest value received.
 * SetPosition or SetRotation stores the target and snaps the current value to it on the first
 * call. Each later GetPosition or GetRotation call moves the current value a fixed fraction toward
 * the target, so how fast it converges depends on how often the getter is called.
 */
using UnityEngine;

namespace CommonComponent
{
    public class SimplePositionPrediction : IPositionPrediction
    {
        private Vector3 curPosition;
        private float lerpSpeed = 0.2f;
        public SimplePositionPrediction()
        {
            isValid = false;
        }

        public override bool IsValid()
        {
            return isValid;
        }

        /// <summary>
        /// Moves the smoothed value without changing the target, so the next GetPosition eases from
        /// here.
        /// </summary>
        public override void OverrideCurrentPosition(Vector3 position)
        {
            curPosition = position;
        }

        public override void SetPosition(Vector3 position)
        {
            if (isValid == false)
                curPosition = position;
            isValid = true;
            latestPosition = position;
        }

        public override Vector3 GetPosition()
        {
            // With lerpSpeed 0.2, a current value of 0 and a latest value of 10, successive calls
            // return 2, 3.6 and 4.88; a lerpSpeed of 1 snaps straight to the target.
            curPosition = Vector3.Lerp(curPosition, latestPosition, lerpSpeed);
            return curPosition;
        }

        public override Vector3 GetSourcePosition()
        {
            return latestPosition;
        }

        public void SetLerpSpeed(float lerpSpeed)
        {
            this.lerpSpeed = lerpSpeed;
        }
    }

    public class SimpleRotationPrediction : IRotationPrediction
    {
        private Quaternion curRotation;
        private float lerpSpeed = 0.2f;
        public SimpleRotationPrediction()
        {
            isValid = false;
        }

        public override bool IsValid()
        {
            return isValid;
        }

        public override void OverrideCurrentRotation(Quaternion rotation)
        {
            curRotation = rotation;
        }

        public override void SetRotation(Quaternion rotation)
        {
            if (isValid == false)
                curRotation = rotation;
            isValid = true;
            latestRotation = rotation;
        }

        public override Quaternion GetRotation()
        {
            // Slerp keeps the interpolated rotation normalized while moving the same fraction of
            // the remaining angle.
            curRotation = Quaternion.Slerp(curRotation, latestRotation, lerpSpeed);
            return curRotation;
        }

        public override Quaternion GetSourceRotation()
        {
            return latestRotation;
        }

        public void SetLerpSpeed(float lerpSpeed)
        {
            this.lerpSpeed = lerpSpeed;
        }
    }
}
