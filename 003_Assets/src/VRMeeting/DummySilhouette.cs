/*
 * Shows one stand or sit silhouette texture for a user, keeps it yawed toward a face target, and
 * mirrors it by the side it moves toward. SetVisibility shows or hides the renderer and starts or
 * stops a pose coroutine that calls UpdateMoveTexture at AvatarDynamicUtils.DummyUpdateInterval.
 * SetFaceTarget must be called before it is made visible, since each tick reads the target's
 * position. There are no states or tile animation.
 */
using System.Collections;
using UnityEngine;

namespace VRMeeting
{
    public class DummySilhouette : MonoBehaviour
    {
        private Renderer mRenderer;
        [SerializeField]
        private Transform rigTransform;
        private Transform faceTarget;

        private Vector3 moveDirection = Vector3.forward;

        private float moveAngle = 0;

        private bool isMoveRight = true;
        [SerializeField]
        private Texture2D texureStand;
        [SerializeField]
        private Texture2D textureSit;
        [SerializeField]
        private bool isSitPose = false;

        private IEnumerator updatePoseCoroutine;
        private float preUpdatePoseTime;
        private Vector3 prePosition = Vector3.zero;

        private void Awake()
        {
            mRenderer = GetComponent<Renderer>();
            if(isSitPose)
            {
                mRenderer.material.mainTexture = textureSit;
            }
            else
            {
                mRenderer.material.mainTexture = texureStand;
            }
            // The parent always replaces whatever was assigned to rigTransform in the inspector.
            rigTransform = transform.parent;
        }

        /// <summary>
        /// Swaps the texture only when the value changes; before Awake only the flag is stored, and
        /// Awake then uses it.
        /// </summary>
        public void EnableSitPose(bool bValue)
        {
            if(isSitPose != bValue)
            {
                isSitPose = bValue;
                if(mRenderer)
                {
                    if(isSitPose)
                    {
                        mRenderer.material.mainTexture = textureSit;
                    }
                    else
                    {
                        mRenderer.material.mainTexture = texureStand;
                    }
                }
            }
        }

        public void SetGradientTintColor(Color colorA, Color colorB)
        {
            mRenderer.material.SetColor("_TopGradientTintColor", colorA);
            mRenderer.material.SetColor("_BottomGradientTintColor", colorB);
        }

        private void StartUpdatePose()
        {
            if (updatePoseCoroutine == null)
            {
                updatePoseCoroutine = UpdatePoseCoroutine();
                StartCoroutine(updatePoseCoroutine);
            }
        }

        private void StopUpdatePose()
        {
            if (updatePoseCoroutine != null)
            {
                StopCoroutine(updatePoseCoroutine);
                updatePoseCoroutine = null;
            }
        }

        /// <summary>
        /// Each tick compares against the time and position recorded at the end of the previous
        /// tick.
        /// </summary>
        private IEnumerator UpdatePoseCoroutine()
        {
            while (true)
            {
                UpdateMoveTexture();
                preUpdatePoseTime = Time.unscaledTime;
                prePosition = transform.position;
                yield return new WaitForSeconds(AvatarDynamicUtils.DummyUpdateInterval);
            }
        }

        public void SetFaceTarget(Transform tf)
        {
            faceTarget = tf;
        }

        /// <summary>
        /// Speed comes from the position change over the elapsed time since the last tick. Only
        /// motion above the threshold updates the direction used for mirroring.
        /// </summary>
        public void UpdateMoveTexture()
        {
            LookAt(faceTarget.position);

            float updateInterval = Time.unscaledTime - preUpdatePoseTime;

            float moveSpeed = Vector3.Distance(transform.position, prePosition) / updateInterval;
            if (moveSpeed > AvatarDynamicUtils.DUMMY_ANIMATE_CLIP_THRESHOLD)
            {
                moveDirection = transform.position - prePosition;
            }

            moveAngle = Vector3.SignedAngle(moveDirection, new Vector3(faceTarget.position.x - rigTransform.position.x, 0,
                            faceTarget.position.z - rigTransform.position.z), Vector3.up);

            // The x scale sign is kept equal to isMoveRight, so the silhouette flips when the move
            // direction crosses the line to the target.
            if (isMoveRight != (moveAngle > 0))
            {
                isMoveRight = !isMoveRight;
                if ((transform.localScale.x > 0) != isMoveRight)
                {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                }
            }
        }

        public void LookAt(Vector3 forwardPosition)
        {
            rigTransform.LookAt(new Vector3(forwardPosition.x, rigTransform.position.y, forwardPosition.z));
        }

        public void SetVisibility(bool visibility)
        {
            mRenderer.enabled = visibility;
            if (visibility == true)
                StartUpdatePose();
            else
                StopUpdatePose();
        }

        /// <summary>
        /// Material instances created through the renderer are not freed with the object, so each
        /// one is destroyed here.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[DummySilhouette::OnDestroy]");
            foreach(Material material in mRenderer.materials)
            {
                Debug.Log("Destroy Material of Renderer, name:" + material.name);
                Destroy(material);
            }
        }
    }
}
