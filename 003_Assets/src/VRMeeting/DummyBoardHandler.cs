using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The board that stands in for an avatar that isn't drawn in full: a full body image of the avatar or a silhouette,
    /// following the user's head and facing the viewer
    /// </summary>
    public class DummyBoardHandler : MonoBehaviour
    {
        // Top and bottom tint of the dummies, one pair per gradient index
        private static readonly Color[,] GradientTintColors =
        {
            { new Color(0.42f, 0.71f, 1.00f), new Color(0.24f, 0.35f, 0.90f) },
            { new Color(1.00f, 0.66f, 0.45f), new Color(0.92f, 0.33f, 0.42f) },
            { new Color(0.55f, 0.92f, 0.70f), new Color(0.16f, 0.62f, 0.58f) },
            { new Color(0.85f, 0.62f, 1.00f), new Color(0.50f, 0.30f, 0.86f) },
        };
        // The single color effect: one tint for every dummy
        private static readonly Color SingleTintColor = new Color(0.75f, 0.75f, 0.75f);

        [SerializeField] private DummyFullBodyImage fullBodyImage;
        [SerializeField] private DummySilhouette silhouette;

        /// <summary>
        /// Head point of the board (the name card follows it)
        /// </summary>
        public Transform head;

        /// <summary>
        /// Null until SetHmd; until then LateUpdate leaves the board where it is.
        /// </summary>
        private Transform hmd;
        private string userId = string.Empty;
        private bool isFullBodyImageActive;

        private void Awake()
        {
            if (fullBodyImage == null)
            {
                fullBodyImage = GetComponentInChildren<DummyFullBodyImage>(true);
            }
            if (silhouette == null)
            {
                silhouette = GetComponentInChildren<DummySilhouette>(true);
            }
        }

        private void LateUpdate()
        {
            // The board stands on the ground under the user's head
            if (hmd != null)
            {
                // Keeps the board's own height so it stays on the ground while x and z follow the
                // head. This is in LateUpdate so it uses the head position after this frame's
                // moves.
                transform.position = new Vector3(hmd.position.x, transform.position.y, hmd.position.z);
            }
        }

        public void SetUserId(string userId)
        {
            this.userId = userId;
            fullBodyImage?.SetUserId(userId);
        }

        public void SetHmd(Transform hmd)
        {
            this.hmd = hmd;
        }

        public void SetFaceTarget(Transform faceTarget)
        {
            fullBodyImage?.SetFaceTarget(faceTarget);
            silhouette?.SetFaceTarget(faceTarget);
        }

        public void EnableSitPose(bool isSitPose)
        {
            fullBodyImage?.EnableSitPose(isSitPose);
            silhouette?.EnableSitPose(isSitPose);
        }

        public void SetGradientTintColor(bool isSingleColorEffect, int gradientIndex)
        {
            Color top = SingleTintColor;
            Color bottom = SingleTintColor;
            if (!isSingleColorEffect)
            {
                // Wraps any index into the table rows: with 4 rows, -5 gives 5 % 4 = 1.
                int index = Mathf.Abs(gradientIndex) % GradientTintColors.GetLength(0);
                top = GradientTintColors[index, 0];
                bottom = GradientTintColors[index, 1];
            }
            fullBodyImage?.SetGradientTintColor(top, bottom);
            silhouette?.SetGradientTintColor(top, bottom);
        }

        public void SetDummyFullBodyImageActive(bool active)
        {
            // Repeated calls are skipped so the texture isn't loaded again. The flag starts false,
            // so a first call with false does nothing.
            if (fullBodyImage == null || isFullBodyImageActive == active)
            {
                return;
            }
            isFullBodyImageActive = active;
            fullBodyImage.gameObject.SetActive(active);
            if (!active)
            {
                // A hidden image stops its animation and pose loop.
                fullBodyImage.EnterNoneState();
                return;
            }

            AvatarDynamicHandler handler = GetComponentInParent<AvatarDynamicHandler>();
            // The download coroutine runs on the parent handler, so deactivating the image object
            // doesn't stop it. A failed load is only logged here.
            fullBodyImage.InitTexture(handler, result =>
            {
                if (result != DummyFullBodyImage.ResultState.SUCCESS)
                {
                    Debug.LogWarning("[DummyBoardHandler::SetDummyFullBodyImageActive][" + userId + "] full body image not ready: " + result);
                }
            });
            // InitTexture may finish at once from the disk cache while the state is still None,
            // leaving the renderer off; EnterStandState turns it on.
            fullBodyImage.EnterStandState();
        }

        public void SetDummySilhouetteActive(bool active)
        {
            if (silhouette == null)
            {
                return;
            }
            // No state guard here: SetVisibility runs on every call.
            silhouette.gameObject.SetActive(active);
            silhouette.SetVisibility(active);
        }

        public bool IsFullBodyImageTextureReady()
        {
            // False when there is no full body image.
            return fullBodyImage != null && fullBodyImage.IsTextureReady();
        }
    }
}
