/*
 * Defines prediction contracts for avatar data: abstract bases for facial weights, position,
 * rotation, scale and velocity, each holding an isValid flag and the latest value received. The
 * None implementations do no prediction: a Set call stores the value and marks it valid, and every
 * getter, including the source variants, returns that stored value unchanged. AvatarPredictor
 * groups one TransformPredictor each for head, left hand and right hand.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /********************************
         * AvatarPredictor
         * AvatarPredictor for prediction in VR Animator Control.
        ********************************/
    public class AvatarPredictor
    {
        /// <summary>
        /// Created in the constructor, so subclasses never see these as null.
        /// </summary>
        protected TransformPredictor headPredictor;
        protected TransformPredictor leftHandPredictor;
        protected TransformPredictor rightHandPredictor;

        public AvatarPredictor()
        {
            this.headPredictor = new TransformPredictor();
            this.leftHandPredictor = new TransformPredictor();
            this.rightHandPredictor = new TransformPredictor();
        }
    }

    /// <summary>
    /// Base for facial weights keyed by T; subclasses share isValid and latestFacial.
    /// </summary>
    public abstract class IFacialPrediction<T>
    {
        protected bool isValid;
        protected Dictionary<T, float> latestFacial;

        public abstract bool IsValid();
        public abstract void SetFacial(Dictionary<T, float> facial);
        public abstract Dictionary<T, float> GetFacial();
    }
    public abstract class IPositionPrediction
    {
        protected bool isValid;
        protected Vector3 latestPosition;

        /// <summary>
        /// Implementations expose both GetPosition and GetSourcePosition; the None variant returns
        /// the same stored value from each.
        /// </summary>
        public abstract bool IsValid();
        public abstract void SetPosition(Vector3 position);
        public abstract Vector3 GetPosition();
        public abstract Vector3 GetSourcePosition();
        public abstract void OverrideCurrentPosition(Vector3 position);
    }

    public abstract class IRotationPrediction
    {
        protected bool isValid;
        protected Quaternion latestRotation;

        public abstract bool IsValid();
        public abstract void SetRotation(Quaternion rotation);
        public abstract Quaternion GetRotation();
        public abstract Quaternion GetSourceRotation();
        public abstract void OverrideCurrentRotation(Quaternion rotation);
    }

    public abstract class IScalePrediction
    {
        protected bool isValid;
        protected Vector3 latestScale;

        public abstract bool IsValid();
        public abstract void SetScale(Vector3 scale);
        public abstract Vector3 GetScale();
        public abstract Vector3 GetSourceScale();
    }

    public abstract class IVelocityPrediction
    {
        protected bool isValid;
        protected Vector3 latestVelocity;

        public abstract bool IsValid();
        public abstract void SetVelocity(Vector3 velocity);
        public abstract Vector3 GetVelocity();
    }

    public class NoneFacialPrediction<T> : IFacialPrediction<T>
    {
        public NoneFacialPrediction()
        {
            // Until SetFacial runs, IsValid is false and GetFacial returns null.
            this.isValid = false;
        }

        public override bool IsValid()
        {
            return this.isValid;
        }

        public override void SetFacial(Dictionary<T, float> facial)
        {
            this.isValid = true;
            // Stores the caller's dictionary reference, so later changes the caller makes to it
            // show up in GetFacial.
            this.latestFacial = facial;
        }

        public override Dictionary<T, float> GetFacial()
        {
            return this.latestFacial;
        }
    }

    public class NonePositionPrediction : IPositionPrediction
    {
        public NonePositionPrediction()
        {
            this.isValid = false;
        }

        public override bool IsValid()
        {
            return this.isValid;
        }

        public override void OverrideCurrentPosition(Vector3 position)
        {
            // Replaces the stored position without setting isValid, so an override before any
            // SetPosition still leaves IsValid false.
            this.latestPosition = position;
        }

        public override void SetPosition(Vector3 position)
        {
            this.isValid = true;
            this.latestPosition = position;
        }

        public override Vector3 GetPosition()
        {
            // Returns the last stored value, which is Vector3.zero before any set or override.
            return this.latestPosition;
        }

        public override Vector3 GetSourcePosition()
        {
            return this.latestPosition;
        }
    }

    public class NoneRotationPrediction : IRotationPrediction
    {
        public NoneRotationPrediction()
        {
            this.isValid = false;
        }

        public override bool IsValid()
        {
            return this.isValid;
        }

        public override void OverrideCurrentRotation(Quaternion rotation)
        {
            // Like OverrideCurrentPosition, this changes the value but not the validity flag.
            this.latestRotation = rotation;
        }

        public override void SetRotation(Quaternion rotation)
        {
            this.isValid = true;
            this.latestRotation = rotation;
        }

        public override Quaternion GetRotation()
        {
            // Before any set, this is default(Quaternion) with all four components zero, not
            // Quaternion.identity.
            return this.latestRotation;
        }

        public override Quaternion GetSourceRotation()
        {
            return this.latestRotation;
        }
    }

    public class NoneScalePrediction : IScalePrediction
    {
        public NoneScalePrediction()
        {
            // Scale has no override method, so only SetScale changes the stored value.
            this.isValid = false;
        }

        public override bool IsValid()
        {
            return this.isValid;
        }

        public override void SetScale(Vector3 scale)
        {
            this.isValid = true;
            this.latestScale = scale;
        }

        public override Vector3 GetScale()
        {
            return this.latestScale;
        }

        public override Vector3 GetSourceScale()
        {
            return this.latestScale;
        }
    }

    public class NoneVelocityPrediction : IVelocityPrediction
    {
        public NoneVelocityPrediction()
        {
            // Velocity has no source getter; GetVelocity returns the last SetVelocity value, which
            // is zero before any set.
            this.isValid = false;
        }

        public override bool IsValid()
        {
            return this.isValid;
        }

        public override void SetVelocity(Vector3 velocity)
        {
            this.isValid = true;
            this.latestVelocity = velocity;
        }

        public override Vector3 GetVelocity()
        {
            return this.latestVelocity;
        }
    }
}
