/*
 * Maintains two parallel sets of HMD and controller transforms, each under its own scene root.
 * Update copies the avatar controller's origin poses onto the modified set, then runs
 * OnPostUpdate, where other code may adjust those copies. The replaced set is only created here,
 * each wrapped with its flag off. Deinitialize tears both sets down and should follow the last
 * Update, because Update writes to the modified transforms without checking them.
 */
using System;
using UnityEngine;

namespace VRAvatar
{
	public class InputModifier
	{
		private VRAvatarController avatarController = null;

		private Transform modifiedInputTransformRoot = null;
		private Transform modifiedHmd = null;
		private Transform modifiedLeftController = null;
		private Transform modifiedRightController = null;

		private Transform replacedInputTransformRoot = null;
		private InputTransform replacedHmd = null;
		private InputTransform replacedLeftController = null;
		private InputTransform replacedRightController = null;
        private Action onPostUpdate = null;

		public Transform ModifiedHmd { get { return modifiedHmd; } }
		public Transform ModifiedLeftController { get { return modifiedLeftController; } }
		public Transform ModifiedRightController { get { return modifiedRightController; } }
		public InputTransform ReplacedHmd { get { return replacedHmd; } }
		public InputTransform ReplacedLeftController { get { return replacedLeftController; } }
		public InputTransform ReplacedRightController { get { return replacedRightController; } }
        public Action OnPostUpdate {
            get { return onPostUpdate; }
            set { onPostUpdate = value; }
        }

		public InputModifier (Transform root, VRAvatarController avatarController)
		{
			this.avatarController = avatarController;

			// Both roots are created with no parent, so they sit at the scene's top level, apart
			// from the avatar's own hierarchy.
			modifiedInputTransformRoot = CreateTransform (root.name + " Modified Input Transform Root", null);
			modifiedHmd = CreateTransform (root.name + "HMD", modifiedInputTransformRoot);
			modifiedLeftController = CreateTransform (root.name + "Left Controller", modifiedInputTransformRoot);
			modifiedRightController = CreateTransform (root.name + "Right Controller", modifiedInputTransformRoot);

			replacedInputTransformRoot = CreateTransform (root.name + " Replaced Input Transform Root", null);
			replacedHmd = new InputTransform (CreateTransform ("HMD", replacedInputTransformRoot), false);
			replacedLeftController = new InputTransform (CreateTransform ("Left Controller", replacedInputTransformRoot), false);
			replacedRightController = new InputTransform (CreateTransform ("Right Controller", replacedInputTransformRoot), false);
		}

		public void Deinitialize ()
		{
			if (modifiedInputTransformRoot != null)
				GameObject.Destroy (modifiedInputTransformRoot.gameObject);

			if (replacedInputTransformRoot != null)
				GameObject.Destroy (replacedInputTransformRoot.gameObject);
		}

		public void Update ()
		{
			// Each pose is copied only when its origin exists. A missing origin leaves the copy at
			// its last written pose, or at its root's pivot if it was never written.
			if (avatarController.OriginHmd != null)
			{
				modifiedHmd.position = avatarController.OriginHmd.position;
				modifiedHmd.rotation = avatarController.OriginHmd.rotation;
			}

			if (avatarController.OriginLeftController != null)
			{
				modifiedLeftController.position = avatarController.OriginLeftController.position;
				modifiedLeftController.rotation = avatarController.OriginLeftController.rotation;
			}

			if (avatarController.OriginRightController != null)
			{
				modifiedRightController.position = avatarController.OriginRightController.position;
				modifiedRightController.rotation = avatarController.OriginRightController.rotation;
			}

            // Runs after all three copies are written, so the callback sees this call's poses.
            if (onPostUpdate != null)
            {
                onPostUpdate();
            }
		}

		private Transform CreateTransform (string name, Transform parent)
		{
			// A new GameObject starts at the world origin. Setting the parent and then zeroing the
			// local pose places it at the parent's pivot, or at the world origin when parent is
			// null.
			Transform trf = new GameObject (name).transform;
			trf.parent = parent;
			trf.localPosition = Vector3.zero;
			trf.localRotation = Quaternion.identity;

			return trf;
		}

		/// <summary>
		/// Pairs a transform with a flag. The constructor's two parameters fill ReplacedTransform
		/// and IsReplaceInput in that order.
		/// </summary>
		public class InputTransform
		{
			public Transform ReplacedTransform;
			public bool IsReplaceInput;

			public InputTransform (Transform modifiedTransform, bool isModifyInput)
			{
				ReplacedTransform = modifiedTransform;
				IsReplaceInput = isModifyInput;
			}
		}
	}
}
