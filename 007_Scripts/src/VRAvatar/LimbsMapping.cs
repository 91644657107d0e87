/*
 * Turns the avatar's final HMD and controller poses into head and hand target transforms and, for
 * the local avatar, stretches the upper arm when a controller is out of reach. Update runs the pre
 * callback, corrects the final controllers' yaw, maps head and hands through the offsets in
 * AvatarData, pushes the hand targets out of zones around the chest, shoulders and head, and then
 * runs the post callback. LateUpdate uses the arm lengths measured at construction to pick a
 * stretch factor per arm and eases the elbow bones toward it. Deinitialize destroys the top-level
 * root of the mapped transforms.
 */
using UnityEngine;
using System;

namespace VRAvatar
{
	public class LimbsMapping
	{
		private Transform mappedInputTransformsRoot = null;
		public Transform MappedHead { get { return mappedHead; } }
		private Transform mappedHead = null;
		public Transform MappedLeftHand { get { return mappedLeftHand; } }
		private Transform mappedLeftHand = null;
		public Transform MappedRightHand { get { return mappedRightHand; } }
		private Transform mappedRightHand = null;

		private VRAvatarController avatarController = null;
        private Action onPreUpdate = null;
        private Action onPostUpdate = null;

        public Action OnPreUpdate {
            get { return onPreUpdate; }
            set { onPreUpdate = value; }
        }

        public Action OnPostUpdate {
            get { return onPostUpdate; }
            set { onPostUpdate = value; }
        }

		/// <summary>
		/// Shoulder-to-elbow and elbow-to-hand distances at construction, divided by the avatar's x
		/// scale so that StretchArm can rescale them with the current scale.
		/// </summary>
		private float originalRightUpperArmLength;
		private float originalRightLowerArmLength;
		private float originalLeftUpperArmLength;
		private float originalLeftLowerArmLength;

		/// <summary>
		/// LateUpdate eases the current scales toward the target scales. A value of 1 leaves the
		/// elbow where it already is.
		/// </summary>
		private float currentLeftHandScale = 1.0f;
		private float currentRightHandScale = 1.0f;
		private float currentLeftHandTargetScale = 1.0f;
		private float currentRightHandTargetScale = 1.0f;

		public LimbsMapping (VRAvatarController avatarController)
		{
			this.avatarController = avatarController;

			mappedInputTransformsRoot = CreateTransform (avatarController.name + " Mapped Input Transforms", null);
			mappedHead = CreateTransform ("Mapped Head", mappedInputTransformsRoot);
			mappedLeftHand = CreateTransform ("Mapped Left Hand", mappedInputTransformsRoot);
			mappedRightHand = CreateTransform ("Mapped Right Hand", mappedInputTransformsRoot);

			// Every arm bone must be mapped on the humanoid Animator: GetBoneTransform returns
			// null for a missing bone, and .position would then throw. The x scale must also be
			// non-zero.
			float scaleX = avatarController.transform.localScale.x;
			Vector3 rightUpperArmPosition = avatarController.Animator.GetBoneTransform( HumanBodyBones.RightUpperArm ).position;
			Vector3 rightLowerArmPosition = avatarController.Animator.GetBoneTransform( HumanBodyBones.RightLowerArm ).position;
			Vector3 rightHandPosition = avatarController.Animator.GetBoneTransform( HumanBodyBones.RightHand ).position;
			Vector3 leftUpperArmPosition = avatarController.Animator.GetBoneTransform( HumanBodyBones.LeftUpperArm ).position;
			Vector3 leftLowerArmPosition = avatarController.Animator.GetBoneTransform( HumanBodyBones.LeftLowerArm ).position;
			Vector3 leftHandPosition = avatarController.Animator.GetBoneTransform( HumanBodyBones.LeftHand ).position;

			this.originalRightUpperArmLength = Vector3.Magnitude( rightUpperArmPosition - rightLowerArmPosition ) / scaleX;
			this.originalRightLowerArmLength = Vector3.Magnitude( rightLowerArmPosition - rightHandPosition ) / scaleX;
			this.originalLeftUpperArmLength = Vector3.Magnitude( leftUpperArmPosition - leftLowerArmPosition ) / scaleX;
			this.originalLeftLowerArmLength = Vector3.Magnitude( leftLowerArmPosition - leftHandPosition ) / scaleX;
		}

		public void Update ()
		{
            if (onPreUpdate != null)
            {
                onPreUpdate();
            }

			if (avatarController.FinalHmd != null)
			{
				// The head offset is rotated into the HMD's frame and scaled by lossyScale.x. The
				// hand offsets below are rotated but not scaled.
				mappedHead.position = avatarController.FinalHmd.position + avatarController.FinalHmd.rotation * avatarController.AvatarData.HeadToHmdPosition * avatarController.transform.lossyScale.x;
				float pullHeadLength = 0.1f;
				Vector3 forward = avatarController.FinalHmd.forward;
				float width = Mathf.Sqrt( forward.x * forward.x + forward.z * forward.z );

				// angle is the elevation of the view direction, so for a unit forward sin(angle)
				// equals |forward.y|. Looking 30 degrees down gives forward.y = -0.5 and a pull of
				// 0.1 * 0.5 = 0.05 upward. Looking up gives a negative value that the Max below
				// clamps to zero, so the head is only ever raised.
				float angle = Mathf.Atan2( Mathf.Abs( forward.y ), width );
				float pullHeng = pullHeadLength * Mathf.Sin( angle ) * (forward.y < 0.0f ? 1 : -1);
				pullHeng = Mathf.Max( 0.0f, pullHeng );
				mappedHead.position += new Vector3( 0, pullHeng, 0 );
				mappedHead.rotation = avatarController.FinalHmd.rotation * avatarController.AvatarData.HeadToHmdRotation;
			}

			// Must run before the hands are mapped, because it rewrites the rotations of the
			// FinalLeftController and FinalRightController transforms themselves, which the
			// mapping then reads.
			MakeFinalControllerRotationNormal();

			if (avatarController.FinalLeftController != null)
			{
				mappedLeftHand.position = avatarController.FinalLeftController.position + avatarController.FinalLeftController.rotation * avatarController.AvatarData.LeftHandToAnchorPosition;
				mappedLeftHand.rotation = avatarController.FinalLeftController.rotation * avatarController.AvatarData.LeftHandToAnchorRotation;
			}

			if (avatarController.FinalRightController != null)
			{
				mappedRightHand.position = avatarController.FinalRightController.position + avatarController.FinalRightController.rotation * avatarController.AvatarData.RightHandToAnchorPosition;
				mappedRightHand.rotation = avatarController.FinalRightController.rotation * avatarController.AvatarData.RightHandToAnchorRotation;
			}

			// Runs after mapping because it reads and rewrites the mapped hand positions.
			MakeControllerPositionNormal();

            if (onPostUpdate != null)
            {
                onPostUpdate();
            }
        }

		public void LateUpdate()
		{
			// Remote avatars return here, so their scales and elbow bones are left alone.
			if (!this.avatarController.IsLocal) return;

			if (VRAvatarManager.instance.IsEnableArmStretching)
				StretchArm();

			// Forced idle or disabled stretching resets both targets after StretchArm, overriding
			// whatever it chose.
			if (this.avatarController.IsForceToIdle || !VRAvatarManager.instance.IsEnableArmStretching)
			{
				currentRightHandTargetScale = 1.0f;
				currentLeftHandTargetScale = 1.0f;
			}

			if (this.avatarController.IsForceRightHandToIdle)
			{
				currentRightHandTargetScale = 1.0f;
			}

			if (this.avatarController.IsForceLeftHandToIdle)
			{
				currentLeftHandTargetScale = 1.0f;
			}

			// Exponential easing: each call closes 10% of the gap. From 1.0 toward 1.4 the scale
			// goes 1.04, 1.076, 1.108 and so on. The rate is per call, not per second.
			this.currentRightHandScale = Mathf.Lerp( this.currentRightHandScale, this.currentRightHandTargetScale, 0.1f );
			this.currentLeftHandScale = Mathf.Lerp( this.currentLeftHandScale, this.currentLeftHandTargetScale, 0.1f );

			Transform rightLowerArm = avatarController.Animator.GetBoneTransform( HumanBodyBones.RightLowerArm );
			Transform rightShoulder = avatarController.Animator.GetBoneTransform( HumanBodyBones.RightUpperArm );
			// Moves the lower-arm bone along the shoulder-to-elbow line by the current scale. For
			// example, an elbow 0.3 from the shoulder at scale 1.2 ends up 0.36 away.
			rightLowerArm.position = rightShoulder.position + (rightLowerArm.position - rightShoulder.position) * currentRightHandScale;

			Transform leftLowerArm = avatarController.Animator.GetBoneTransform( HumanBodyBones.LeftLowerArm );
			Transform leftShoulder = avatarController.Animator.GetBoneTransform( HumanBodyBones.LeftUpperArm );
			leftLowerArm.position = leftShoulder.position + (leftLowerArm.position - leftShoulder.position) * currentLeftHandScale;
		}

		public void Deinitialize ()
		{
			if (mappedInputTransformsRoot != null)
				GameObject.Destroy (mappedInputTransformsRoot.gameObject);
		}

		private Transform CreateTransform (string name, Transform parent)
		{
			Transform trf = new GameObject (name).transform;
			trf.parent = parent;
			trf.localPosition = Vector3.zero;
			trf.localRotation = Quaternion.identity;

			return trf;
		}

		/// <summary>
		/// Sets each arm's target scale from the distance between the shoulder and a point 0.15
		/// behind the controller along its forward axis. Past full arm length, the upper arm covers
		/// the surplus while the lower arm keeps its length. With upper 0.3, lower 0.25 and
		/// distance 0.6, the target is (0.6 - 0.25) / 0.3 ≈ 1.17. At distance 0.7 it would be 1.5,
		/// which is clamped to 1.4. A missing controller leaves that side's target at its previous
		/// value.
		/// </summary>
		private void StretchArm()
		{
			float scaleX = avatarController.transform.localScale.x;

			if (avatarController.OriginRightController != null)
			{
				Vector3 shoulderPosition = avatarController.Animator.GetBoneTransform( HumanBodyBones.RightUpperArm ).position;
				Vector3 rightArmPosition = avatarController.Animator.GetBoneTransform( HumanBodyBones.RightLowerArm ).position;
				Vector3 rightControllerPosition = avatarController.OriginRightController.position
					- avatarController.OriginRightController.forward.normalized * 0.15f;

				float distShoulderToController = Vector3.Magnitude( shoulderPosition - rightControllerPosition );

				// Lengths are rescaled with the avatar's current x scale, so a scale change after
				// construction is taken into account.
				float lowerArmLength = originalRightLowerArmLength * scaleX;
				float upperArmLength = originalRightUpperArmLength * scaleX;

				if (distShoulderToController > lowerArmLength + upperArmLength)
				{
					currentRightHandTargetScale = (distShoulderToController - lowerArmLength) / upperArmLength;
				}
				else
				{
					currentRightHandTargetScale = 1.0f;
				}

				if (currentRightHandTargetScale > 1.4f)
				{
					currentRightHandTargetScale = 1.4f;
				}

				if (currentRightHandTargetScale < 1.0f)
				{
					currentRightHandTargetScale = 1.0f;
				}

				if (avatarController.IsForceRightHandToIdle || avatarController.IsForceToIdle)
				{
					currentRightHandTargetScale = 1.0f;
				}
			}

			if (avatarController.OriginLeftController != null)
			{
				Vector3 shoulderPosition = avatarController.Animator.GetBoneTransform( HumanBodyBones.LeftUpperArm ).position;
				Vector3 leftArmPosition = avatarController.Animator.GetBoneTransform( HumanBodyBones.LeftLowerArm ).position;
				Vector3 leftControllerPosition = avatarController.OriginLeftController.position
					- avatarController.OriginLeftController.forward.normalized * 0.15f;

				float distShoulderToController = Vector3.Magnitude( shoulderPosition - leftControllerPosition );

				float lowerArmLength = originalLeftLowerArmLength * scaleX;
				float upperArmLength = originalLeftUpperArmLength * scaleX;

				if (distShoulderToController > lowerArmLength + upperArmLength)
				{
					currentLeftHandTargetScale = (distShoulderToController - lowerArmLength) / upperArmLength;
				}
				else
				{
					currentLeftHandTargetScale = 1.0f;
				}

				if (currentLeftHandTargetScale > 1.4f)
				{
					currentLeftHandTargetScale = 1.4f;
				}

				if (currentLeftHandTargetScale < 1.0f)
				{
					currentLeftHandTargetScale = 1.0f;
				}

				if (avatarController.IsForceLeftHandToIdle || avatarController.IsForceToIdle)
				{
					currentLeftHandTargetScale = 1.0f;
				}
			}
		}

		/// <summary>
		/// Turns a controller that points across the body back toward the avatar's forward, by
		/// rotating it about the avatar's up axis. Remote avatars are always corrected; the local
		/// avatar is corrected only when local controller constraints are enabled.
		/// </summary>
		private void MakeFinalControllerRotationNormal()
		{
			if (avatarController.IsLocal == true && VRAvatarManager.instance.IsEnableLocalControllerConstraints == false)
				return;

           	if (avatarController.FinalLeftController != null)
			{
				Vector3 controllerPos = this.avatarController.transform.InverseTransformPoint( avatarController.FinalLeftController.position );
				Vector3 intcontrollerDir = this.avatarController.transform.InverseTransformDirection( avatarController.FinalLeftController.forward );

				// In avatar-local units, the left controller qualifies when it lies right of x =
				// -0.1 and points toward -x. finalAngle = atan2(x, z) is its heading from the
				// avatar's +z. The correction grows with position, from none at x = -0.1 to full
				// at 0.1 and beyond. For example, at x = 0 and pointing 60 degrees left, t = 0.5
				// and yaw = 30, which leaves it 30 degrees left.
				if (controllerPos.x > -0.1f && intcontrollerDir.x < 0.0f)
				{
					Vector2 dir2 = new Vector2( intcontrollerDir.x, intcontrollerDir.z );
					Vector2 avaDir = new Vector2( 0.0f, 1.0f );
					float angleCross = dir2.x * avaDir.y - avaDir.x * dir2.y;
					float angleDot = dir2.x * avaDir.x + dir2.y * avaDir.y;
					float finalAngle = Mathf.Atan2( angleCross, angleDot ) * Mathf.Rad2Deg;
					float yaw = Mathf.Lerp( 0.0f, -finalAngle, Mathf.Min( 1.0f, (controllerPos.x - (-0.1f)) / (0.1f + 0.1f) ) );

					// A rotation about the y axis keeps the vertical component, so only the
					// horizontal heading changes. LookRotation below keeps the controller's
					// existing up.
					intcontrollerDir = Quaternion.Euler( 0.0f, yaw, 0.0f ) * intcontrollerDir;
					intcontrollerDir.Normalize();
					Vector3 contollerFinalDir = avatarController.transform.TransformDirection( intcontrollerDir );

					// Skips the write for a zero direction, which LookRotation cannot turn into a
					// rotation.
					if (contollerFinalDir != Vector3.zero)
					{
						Quaternion finalRot = Quaternion.LookRotation( contollerFinalDir, avatarController.FinalLeftController.up );
						avatarController.FinalLeftController.rotation = finalRot;
					}
				}
			}

			if (avatarController.FinalRightController != null)
			{
				Vector3 controllerPos = avatarController.transform.InverseTransformPoint( avatarController.FinalRightController.position );
				Vector3 intcontrollerDir = this.avatarController.transform.InverseTransformDirection( avatarController.FinalRightController.forward );

				// Mirror of the left case: the controller qualifies left of x = 0.1 while pointing
				// toward +x, with full correction from x = -0.1 down.
				if (controllerPos.x < 0.1f && intcontrollerDir.x > 0.0f)
				{
					Vector2 dir2 = new Vector2( intcontrollerDir.x, intcontrollerDir.z );
					Vector2 avaDir = new Vector2( 0.0f, 1.0f );
					float angleCross = dir2.x * avaDir.y - avaDir.x * dir2.y;
					float angleDot = dir2.x * avaDir.x + dir2.y * avaDir.y;
					float finalAngle = Mathf.Atan2( angleCross, angleDot ) * Mathf.Rad2Deg;
					float yaw = Mathf.Lerp( 0.0f, -finalAngle, Mathf.Min( 1.0f, (0.1f - controllerPos.x) / (0.1f + 0.1f) ) );

					intcontrollerDir = Quaternion.Euler( 0.0f, yaw, 0.0f ) * intcontrollerDir;
					intcontrollerDir.Normalize();
					Vector3 contollerFinalDir = avatarController.transform.TransformDirection( intcontrollerDir );

					if (contollerFinalDir != Vector3.zero)
					{
						Quaternion finalRot = Quaternion.LookRotation( contollerFinalDir, avatarController.FinalRightController.up );
						avatarController.FinalRightController.rotation = finalRot;
					}
				}
			}
		}

		/// <summary>
		/// Moves the mapped hand targets, in the avatar's local space, out of zones behind the
		/// avatar's origin plane, across the midline, near the shoulder and near the head. It uses
		/// the same enable rule as the rotation correction.
		/// </summary>
		private void MakeControllerPositionNormal()
		{
			if (avatarController.IsLocal == true && VRAvatarManager.instance.IsEnableLocalControllerConstraints == false)
				return;

			Vector3 headPosInt = avatarController.transform.InverseTransformPoint( this.mappedHead.position );

			if (avatarController.FinalLeftController != null)
			{
				Vector3 leftHandPosInt = avatarController.transform.InverseTransformPoint( this.mappedLeftHand.position );
				// Weight for the head step below: 1 behind the avatar (z < 0), 0 from z = 0.1
				// forward, and linear between, so z = 0.04 gives 0.6. It is taken before z is
				// clamped to 0.
				float handProtectRatio = leftHandPosInt.z < 0.0f ? 1.0f :
										leftHandPosInt.z >= 0.1f ? 0.0f :
										(0.1f - leftHandPosInt.z) / 0.1f;

				if (leftHandPosInt.z < 0.0f)
				{
					leftHandPosInt.z = 0.0f;
				}

				// A left hand across the midline must be at least |x| forward, capped at 0.6, so x
				// = 0.15 with z = 0.05 becomes z = 0.15. Then x is capped at 0.2.
				if (leftHandPosInt.x > 0.0f && leftHandPosInt.z < Mathf.Min( 0.6f, Mathf.Abs( leftHandPosInt.x ) ))
				{
					leftHandPosInt.z = Mathf.Min( 0.6f, Mathf.Abs( leftHandPosInt.x ) );
				}

				float userBodyProtectRightLimit = 0.2f;

				if (leftHandPosInt.x > userBodyProtectRightLimit)
				{
					leftHandPosInt.x = userBodyProtectRightLimit;
				}

				if (avatarController.Animator != null)
				{
					Transform leftBreast = avatarController.Animator.GetBoneTransform( HumanBodyBones.LeftShoulder );

					if (leftBreast != null)
					{
						Vector3 leftBreastUp = avatarController.transform.InverseTransformPoint( leftBreast.position );
						Vector2 leftBreastPosProjDir = new Vector2( leftBreastUp.x, leftBreastUp.y );
						Vector2 leftHandPosProjDir = new Vector2( leftHandPosInt.x, leftHandPosInt.y );
						float distBreastProjToLeftHandProj = Vector2.Distance( leftBreastPosProjDir, leftHandPosProjDir );

						// Within 0.25 of the LeftShoulder bone in the x-y plane, the hand must be
						// 0.3 - d away from it along z, and if not it is set that far in front. At
						// d = 0.1 it lands 0.2 in front of the shoulder.
						if (distBreastProjToLeftHandProj <= 0.25f)
						{
							float breastProtectRightLimit = 0.3f - distBreastProjToLeftHandProj;

							if (Mathf.Abs( leftBreastUp.z - leftHandPosInt.z ) < breastProtectRightLimit)
							{
								leftHandPosInt.z = leftBreastUp.z + breastProtectRightLimit;
							}
						}
					}

					Transform leftNeck = avatarController.Animator.GetBoneTransform( HumanBodyBones.Head );

					if (leftNeck != null)
					{
						Vector3 leftNeckInt = avatarController.transform.InverseTransformPoint( leftNeck.position );
						Vector3 leftHandPosInt2 = leftHandPosInt;
						Vector3 leftHandPosInt3 = leftHandPosInt;
						Vector2 leftNeckProjDir = new Vector2( leftNeckInt.z, leftNeckInt.y );
						Vector2 leftHandProProjDir = new Vector2( leftHandPosInt.z, leftHandPosInt.y );
						float distHandPostProjToNeckProj = Vector2.Distance( leftNeckProjDir, leftHandProProjDir );

						// First head test, in the z-y plane. The bound sqrt(0.16 - d*d*16/9)
						// traces an ellipse: 0.4 at d = 0 and 0 at d = 0.3. Inside it, an x within
						// that bound of the head moves to head.x - bound. Between 0.3 and 0.4, the
						// x cap blends from head.x toward 0.2, so d = 0.35 gives halfway. Only the
						// x of leftHandPosInt3 changes.
						if (distHandPostProjToNeckProj <= 0.3f)
						{
							float neckProtectRightLimit = Mathf.Sqrt( 0.16f - distHandPostProjToNeckProj * distHandPostProjToNeckProj * (16.0f / 9.0f) );

							if (Mathf.Abs( leftNeckInt.x - leftHandPosInt.x ) < neckProtectRightLimit)
							{
								leftHandPosInt3.x = leftNeckInt.x - neckProtectRightLimit;
							}
						}
						else if (distHandPostProjToNeckProj > 0.3f && distHandPostProjToNeckProj <= 0.4f)
						{
							float neckProtectLeftLimitRatio = (0.4f - distHandPostProjToNeckProj) / 0.1f;
							float neckProtectLeftLimit = userBodyProtectRightLimit + (leftNeckInt.x - userBodyProtectRightLimit) * neckProtectLeftLimitRatio;
							leftHandPosInt3.x = Mathf.Min( neckProtectLeftLimit, leftHandPosInt.x );
						}

						Vector2 leftNeckXyProjDir = new Vector2( leftNeckInt.x, leftNeckInt.y );
						Vector2 leftHandPosXyProjDir = new Vector2( leftHandPosInt.x, leftHandPosInt.y );
						float distNeckProjToHandPosProj = Vector2.Distance( leftNeckXyProjDir, leftHandPosXyProjDir );

						// Second head test: sqrt(0.1225 - d*d) is the depth of a sphere of radius
						// 0.35 around the head. A hand inside that sphere has only the z of
						// leftHandPosInt2 moved to the sphere's front surface.
						if (distNeckProjToHandPosProj <= 0.35f)
						{
							float neckProtectRightLimit = Mathf.Sqrt( 0.1225f - distNeckProjToHandPosProj * distNeckProjToHandPosProj );

							if (Mathf.Abs( leftNeckInt.z - leftHandPosInt.z ) < neckProtectRightLimit)
							{
								leftHandPosInt2.z = leftNeckInt.z + neckProtectRightLimit;
							}
						}

						// Both candidates start from the same point, so this blends the sideways
						// fix (weight handProtectRatio) with the forward fix. Hands behind the
						// body move only sideways, and hands 0.1 or more forward move only
						// forward. Without a Head bone, neither fix applies.
						leftHandPosInt = leftHandPosInt3 * handProtectRatio + leftHandPosInt2 * (1.0f - handProtectRatio);
					}
				}

				this.mappedLeftHand.position = avatarController.transform.TransformPoint( leftHandPosInt );
			}

			if (avatarController.FinalRightController != null)
			{
				Vector3 rightHandPosInt = avatarController.transform.InverseTransformPoint( this.mappedRightHand.position );
				float handProtectRatio = rightHandPosInt.z < 0.0f ? 1.0f :
										 rightHandPosInt.z >= 0.1f ? 0.0f :
										 (0.1f - rightHandPosInt.z) / 0.1f;

				if (rightHandPosInt.z < 0.0f)
				{
					rightHandPosInt.z = 0.0f;
				}

				// Mirror of the left side: a hand at negative x is pushed forward by |x| up to
				// 0.6, and x is floored at -0.2.
				if (rightHandPosInt.x < 0.0f && rightHandPosInt.z < Mathf.Min( 0.6f, Mathf.Abs( rightHandPosInt.x ) ))
				{
					rightHandPosInt.z = Mathf.Min( 0.6f, Mathf.Abs( rightHandPosInt.x ) );
				}

				float userBodyProtectRightLimit = -0.2f;

				if (rightHandPosInt.x < userBodyProtectRightLimit)
				{
					rightHandPosInt.x = userBodyProtectRightLimit;
				}

				if (avatarController.Animator != null)
				{
					Transform rightBreast = avatarController.Animator.GetBoneTransform( HumanBodyBones.RightShoulder );

					if (rightBreast != null)
					{
						Vector3 rightBreastUp = avatarController.transform.InverseTransformPoint( rightBreast.position );
						Vector2 rightBreastPosProjDir = new Vector2( rightBreastUp.x, rightBreastUp.y );
						Vector2 rightHandPosProjDir = new Vector2( rightHandPosInt.x, rightHandPosInt.y );
						float distBreastProjToRightHandProj = Vector2.Distance( rightBreastPosProjDir, rightHandPosProjDir );

						// Same shoulder test as the left hand, but here the required z gap is 0.25
						// - d, so at d = 0.1 the hand lands 0.15 in front.
						if (distBreastProjToRightHandProj <= 0.25f)
						{
							float breastProtectRightLimit = 0.25f - distBreastProjToRightHandProj;

							if (Mathf.Abs( rightBreastUp.z - rightHandPosInt.z ) < breastProtectRightLimit)
							{
								rightHandPosInt.z = rightBreastUp.z + breastProtectRightLimit;
							}
						}
					}

					Transform rightNeck = avatarController.Animator.GetBoneTransform( HumanBodyBones.Head );

					if (rightNeck != null)
					{
						Vector3 rightNeckInt = avatarController.transform.InverseTransformPoint( rightNeck.position );
						Vector3 rightHandPosInt2 = rightHandPosInt;
						Vector3 rightHandPosInt3 = rightHandPosInt;
						Vector2 rightNeckProjDir = new Vector2( rightNeckInt.z, rightNeckInt.y );
						Vector2 rightHandProProjDir = new Vector2( rightHandPosInt.z, rightHandPosInt.y );
						float distHandPostProjToNeckProj = Vector2.Distance( rightNeckProjDir, rightHandProProjDir );

						// Mirrored head tests: an x inside the ellipse moves to head.x + bound,
						// and in the 0.3 to 0.4 band x is floored by a bound blending from head.x
						// toward -0.2.
						if (distHandPostProjToNeckProj <= 0.3f)
						{
							float neckProtectRightLimit = Mathf.Sqrt( 0.16f - distHandPostProjToNeckProj * distHandPostProjToNeckProj * (16.0f / 9.0f) );

							if (Mathf.Abs( rightNeckInt.x - rightHandPosInt.x ) < neckProtectRightLimit)
							{
								rightHandPosInt3.x = rightNeckInt.x + neckProtectRightLimit;
							}
						}
						else if (distHandPostProjToNeckProj > 0.3f && distHandPostProjToNeckProj <= 0.4f)
						{
							float neckProtectRightLimitRatio = (0.4f - distHandPostProjToNeckProj) / 0.1f;
							float neckProtectRightLimit = userBodyProtectRightLimit + (rightNeckInt.x - userBodyProtectRightLimit) * neckProtectRightLimitRatio;
							rightHandPosInt3.x = Mathf.Max( neckProtectRightLimit, rightHandPosInt.x );
						}

						Vector2 rightNeckXyProjDir = new Vector2( rightNeckInt.x, rightNeckInt.y );
						Vector2 rightHandPosXyProjDir = new Vector2( rightHandPosInt.x, rightHandPosInt.y );
						float distNeckProjToHandPosProj = Vector2.Distance( rightNeckXyProjDir, rightHandPosXyProjDir );

						if (distNeckProjToHandPosProj <= 0.35f)
						{
							float neckProtectRightLimit = Mathf.Sqrt( 0.1225f - distNeckProjToHandPosProj * distNeckProjToHandPosProj );

							if (Mathf.Abs( rightNeckInt.z - rightHandPosInt.z ) < neckProtectRightLimit)
							{
								rightHandPosInt2.z = rightNeckInt.z + neckProtectRightLimit;
							}
						}

						rightHandPosInt = rightHandPosInt3 * handProtectRatio + rightHandPosInt2 * (1.0f - handProtectRatio);
					}
				}

				this.mappedRightHand.position = avatarController.transform.TransformPoint( rightHandPosInt );
			}
		}
	}
}
