/*
 * Groups position, rotation and scale predictors behind one object and records when any of them
 * last received a value. Each Set call forwards to its predictor and stamps the time in Unix
 * milliseconds. Override calls change only the predictor's current value and leave the timestamp
 * alone. The constructor installs the None predictors, so behavior depends entirely on those
 * classes unless a subclass replaces the protected fields. VelocityPredictor is a single-channel
 * wrapper of the same kind.
 */
using System;
using UnityEngine;

namespace CommonComponent
{
    public class TransformPredictor
    {
        protected IPositionPrediction positionPrediction;
        protected IRotationPrediction rotationPrediction;
        protected IScalePrediction scalePrediction;
        /// <summary>
        /// Unix milliseconds of the latest Set call of any kind; 0 until the first one.
        /// </summary>
        protected long timestamp;

        public TransformPredictor()
        {
            positionPrediction = new NonePositionPrediction();
            rotationPrediction = new NoneRotationPrediction();
            scalePrediction = new NoneScalePrediction();
            timestamp = 0;
        }

        public bool IsValid()
        {
            // True only when all three predictors are valid, so having a position alone is not
            // enough.
            return positionPrediction.IsValid() && 
                    rotationPrediction.IsValid() &&
                    scalePrediction.IsValid();
        }

        public void SetCurrentPosition(Vector3 position)
        {
            positionPrediction.SetPosition(position);
            timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public void OverrideCurrentPosition(Vector3 position)
        {
            positionPrediction.OverrideCurrentPosition(position);
        }

        /// <summary>
        /// Delegates to GetPosition, which for smoothing predictors such as
        /// SimplePositionPrediction also advances the smoothing on each call.
        /// </summary>
        public Vector3 GetCurrentPosition()
        {
            return positionPrediction.GetPosition();
        }

        public Vector3 GetCurrentSourcePosition()
        {
            return positionPrediction.GetSourcePosition();
        }

        public void SetCurrentRotation(Quaternion rotation)
        {
            rotationPrediction.SetRotation(rotation);
            timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public void OverrideCurrentRotation(Quaternion rotation)
        {
            rotationPrediction.OverrideCurrentRotation(rotation);
        }

        public Quaternion GetCurrentRotation()
        {
            return rotationPrediction.GetRotation();
        }

        public Quaternion GetCurrentSourceRotation()
        {
            return rotationPrediction.GetSourceRotation();
        }

        public void SetCurrentScale(Vector3 scale)
        {
            scalePrediction.SetScale(scale);
            timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public Vector3 GetCurrentScale()
        {
            return scalePrediction.GetScale();
        }

        public Vector3 GetCurrentSourceScale()
        {
            return scalePrediction.GetSourceScale();
        }
        public long GetTimestamp()
        {
            return timestamp;
        }
    }

    public class VelocityPredictor
    {
        protected IVelocityPrediction velocityPrediction;

        public VelocityPredictor()
        {
            // The field is protected, so a subclass can swap in another IVelocityPrediction.
            velocityPrediction = new NoneVelocityPrediction();
        }

        public bool IsValid()
        {
            return velocityPrediction.IsValid();
        }
        public void SetCurrentVelocity(Vector3 velocity)
        {
            velocityPrediction.SetVelocity(velocity);
        }

        public Vector3 GetCurrentVelocity()
        {
            return velocityPrediction.GetVelocity();
        }
    }
}
