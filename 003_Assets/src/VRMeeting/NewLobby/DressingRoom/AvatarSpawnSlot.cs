using System;
using UnityEngine;
using UnityEngine.UI;
using VRAvatar.AvatarData;

namespace VRMeeting.NewLobby.DressingRoom
{
    /// <summary>
    /// A place in the dressing room where one of the user's avatars is shown; clicking it selects the avatar
    /// </summary>
    public class AvatarSpawnSlot : MonoBehaviour
    {
        [SerializeField]
        private Button selectButton;

        [SerializeField]
        private GameObject selectedMark;

        [SerializeField]
        private GameObject loadingObj;

        [SerializeField]
        private GameObject failedObj;

        private VRAvatarData avatarData;
        private GameObject avatarObj;
        private SpawnState spawnState = SpawnState.Idle;
        private Action<AvatarSpawnSlot> onClick;

        public VRAvatarData AvatarData { get { return avatarData; } }
        /// <summary>
        /// Null when the slot has no data or the data has no id; such a slot is never marked
        /// selected.
        /// </summary>
        public long? AvatarId { get { return avatarData != null ? avatarData.Id : null; } }
        internal SpawnState SpawnState { get { return spawnState; } }

        public void Initialize(VRAvatarData data)
        {
            // Clear also drops the click listeners, so AddListener must be called after
            // Initialize, not before.
            Clear();
            avatarData = data;
            gameObject.SetActive(true);
        }

        public void AddListener(Action<AvatarSpawnSlot> listener)
        {
            // Removing first keeps the same listener from being added twice when this is called
            // again.
            onClick -= listener;
            onClick += listener;
        }

        /// <summary>
        /// The avatar of this slot is being generated
        /// </summary>
        public void GenerateAvatar()
        {
            spawnState = SpawnState.Generating;
            SetActive(loadingObj, true);
            SetActive(failedObj, false);
        }

        public void OnAvatarGenerateSuccess(long currentAvatarId, GameObject generatedAvatar)
        {
            // Kept so Clear can destroy the generated avatar when the slot is reset or reused.
            avatarObj = generatedAvatar;
            spawnState = SpawnState.LoadSucceed;
            SetActive(loadingObj, false);
            UpdateState(currentAvatarId);
        }

        public void OnAvatarGenerateFailed()
        {
            spawnState = SpawnState.GenerateFailed;
            SetActive(loadingObj, false);
            SetActive(failedObj, true);
        }

        /// <summary>
        /// Mark the slot when its avatar is the selected one
        /// </summary>
        public void UpdateState(long currentAvatarId)
        {
            SetActive(selectedMark, AvatarId.HasValue && AvatarId.Value == currentAvatarId);
        }

        /// <summary>
        /// Returns the slot to Idle and destroys its generated avatar, but leaves the slot's own
        /// GameObject active.
        /// </summary>
        public void Clear()
        {
            if (avatarObj != null)
            {
                Destroy(avatarObj);
                avatarObj = null;
            }
            avatarData = null;
            spawnState = SpawnState.Idle;
            onClick = null;
            SetActive(selectedMark, false);
            SetActive(loadingObj, false);
            SetActive(failedObj, false);
        }

        private void Awake()
        {
            if (selectButton != null)
            {
                selectButton.onClick.AddListener(OnSelectClicked);
            }
        }

        private void OnDestroy()
        {
            if (selectButton != null)
            {
                selectButton.onClick.RemoveListener(OnSelectClicked);
            }
        }

        private void OnSelectClicked()
        {
            // Clicks count only once the avatar has loaded; a slot that is idle, generating or
            // failed ignores them.
            if (avatarData != null && spawnState == SpawnState.LoadSucceed)
            {
                onClick?.Invoke(this);
            }
        }

        private static void SetActive(GameObject obj, bool isActive)
        {
            if (obj != null)
            {
                obj.SetActive(isActive);
            }
        }
    }
}
