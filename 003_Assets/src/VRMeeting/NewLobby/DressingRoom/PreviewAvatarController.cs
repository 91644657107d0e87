/*
 * Shows a page of avatar previews in a fixed set of scene slots and lets the user pick one. An
 * Initialize method fills avatarDataList, either with filtered caller data or with eight
 * synthesised defaults, and works out the page count. SpawnAvatars then clears the slots one per
 * frame, assigns the page's data and starts generation through GenerateAvatar, whose load callback
 * OnAvatarLoaded places each result in its slot. These three share generatingCount, which limits
 * how many loads are in flight. Slot clicks update currentAvatarId and go to the listener set by
 * AddListener; paging respawns the page unless the creator reports expired data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VRAvatar;
using VRAvatar.AvatarData;
using VRAvatar.AvatarCreator;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NewLobby.DressingRoom
{
    public class PreviewAvatarController : MonoBehaviour
    {
        #region Parameters

        /// <summary>
        /// Fixed scene slots; each page uses the first AvatarSpawnPosCount of them. The GUI helpers
        /// never pick a count above this array's length.
        /// </summary>
        [SerializeField] private AvatarSpawnSlot[] avatarSpawnPosArray;

        [SerializeField] private InteractButton prevBtn;

        [SerializeField] private InteractButton nextBtn;

        [SerializeField] private InteractButton refreshBtn;

        [SerializeField] private TextMeshProUGUI textSlash;

        [SerializeField] private TextMeshProUGUI textCurrentPage;

        [SerializeField] private TextMeshProUGUI textMaxPage;

        #endregion Parameters

        private readonly string Tag = nameof(PreviewAvatarController);

        /// <summary>
        /// Number of built-in avatars that InitializeDefaultAvatar synthesises, with ids and model
        /// indices 0 to 7.
        /// </summary>
        private readonly int DefaultAvatarSize = 8;

        /// <summary>
        /// Cap on avatars counted as in flight at once in SpawnAvatars; with a cap of 1, the
        /// avatars load one after another.
        /// </summary>
        private readonly int MaxGeneratingCount = 1;

        private readonly AvatarGenerateLod lod = AvatarGenerateLod.SIZE_S;

        /// <summary>
        /// Choices offered for AvatarSpawnPosCount by OnGUIUpdate and NextSpawnAvatarCount.
        /// </summary>
        private readonly int[] SpawnCounts = new int[]{1, 2, 4, 5, 10, 15};

        /// <summary>
        /// Static, so a change made through the GUI helpers applies to every instance and to later
        /// page computations.
        /// </summary>
        public static int AvatarSpawnPosCount = 4;

        private int pageIdx;

        private int maxPage;

        private List<VRAvatarData> avatarDataList = new List<VRAvatarData>();

        private List<AvatarSpawnSlot> avatarSpawnSlotList = new List<AvatarSpawnSlot>();

        /// <summary>
        /// Generations started but not yet finished. SpawnAvatars raises it; a load success or a
        /// failure that is not retried lowers it.
        /// </summary>
        [SerializeField] private int generatingCount;

        #region Callback

        private Action<long> onAvatarClicked;

        private long currentAvatarId;

        private Action onAvatarDataExpired;

        #endregion  Callback

        #region Private parameters

        /// <summary>
        /// False in non-VR mode. There the Initialize methods still fill avatarDataList, so
        /// AvatarCount works, but they skip paging and spawning.
        /// </summary>
        private bool generatePreviewAvatar = true;

        #endregion

        private void Start()
        {
            // Page text and all three buttons stay hidden or disabled until a spawn pass finishes.
            SetTextActive(false);
            SetButtonEnable(prevBtn, false);
            SetButtonEnable(nextBtn, false);
            SetButtonEnable(refreshBtn, false);

            generatePreviewAvatar = !CommonComponent.VRSystem.instance.IsNonVRMode;
        }

        /// <summary>
        /// Keeps every non-default entry plus default entries whose AvatarIndex is negative, then
        /// pages them with ceiling division. For example, 10 kept avatars at 4 per page give 10 / 4
        /// = 2, plus 1 for the remainder of 2, so 3 pages. With nothing kept, maxPage is 0, pageIdx
        /// falls back to 0 and the label reads 1 / 0.
        /// </summary>
        public void InitializeCustomAvatar(List<VRAvatarData> avatarDataList, long currentAvatarId)
        {
            this.currentAvatarId = currentAvatarId;

            this.avatarDataList.Clear();

            foreach(VRAvatarData avatarData in avatarDataList)
            {
                if(avatarData.DataType != AvatarType.DEFAULT ||
                avatarData.ModelData.AvatarIndex < 0)
                {
                    this.avatarDataList.Add(avatarData);
                }
            }

            if(generatePreviewAvatar == false) return;

            // Totol page size
            maxPage = this.avatarDataList.Count / AvatarSpawnPosCount;

            if(this.avatarDataList.Count % AvatarSpawnPosCount > 0)
            {
                maxPage += 1;
            }

            // Keeps the page from an earlier call if it still exists; otherwise returns to the
            // first page.
            if(pageIdx >= maxPage)
            {
                pageIdx = 0;
            }

            SetTextActive(true);
            textCurrentPage.text = (pageIdx + 1).ToString();
            textMaxPage.text = maxPage.ToString();

            StartCoroutine(SpawnAvatars(pageIdx));
        }

        /// <summary>
        /// Builds 8 default entries in place of passed-in data; at 4 per page, 8 / 4 = 2 with no
        /// remainder gives 2 pages.
        /// </summary>
        public void InitializeDefaultAvatar(long currentAvatarId)
        {
            this.currentAvatarId = currentAvatarId;

            this.avatarDataList.Clear();

            // 創建自訂義的預設角色資料
            for(int i = 0; i < DefaultAvatarSize; ++i)
            {
                VRAvatarIndexWithModelData modelData = new VRAvatarIndexWithModelData(i, null);
                VRAvatarData avatarData = new VRAvatarData(i, null, null, AvatarType.DEFAULT, modelData, 0);

                avatarDataList.Add(avatarData);
            }

            if(generatePreviewAvatar == false) return;

            // Totol page size
            maxPage = DefaultAvatarSize / AvatarSpawnPosCount;

            if(DefaultAvatarSize % AvatarSpawnPosCount > 0)
            {
                maxPage += 1;
            }

            if(pageIdx >= maxPage)
            {
                pageIdx = 0;
            }

            SetTextActive(true);
            textCurrentPage.text = (pageIdx + 1).ToString();
            textMaxPage.text = maxPage.ToString();

            StartCoroutine(SpawnAvatars(pageIdx));
        }

        private IEnumerator SpawnAvatars(int pageIdx)
        {
            // All three buttons stay disabled for the whole pass and are only re-enabled when
            // every slot has finished.
            SetButtonEnable(prevBtn, false);
            SetButtonEnable(nextBtn, false);
            SetButtonEnable(refreshBtn, false);

            foreach (AvatarSpawnSlot avatarSpawnSlot in avatarSpawnPosArray)
            {
                avatarSpawnSlot.Clear();
                // 等待上一個顯示角色清除完畢
                yield return null;
            }

            avatarSpawnSlotList.Clear();

            // First data index of the page: page index 1 at 4 per page starts at entry 4. The last
            // page may fill fewer slots, and the remaining slots stay cleared.
            int globalIdx = pageIdx * AvatarSpawnPosCount;

            for(int i = 0; i < AvatarSpawnPosCount; ++i)
            {
                if(i + globalIdx >= avatarDataList.Count) break;

                AvatarSpawnSlot avatarSpawnSlot = avatarSpawnPosArray[i];

                VRAvatarData avatarData = avatarDataList[i + globalIdx] ;

                avatarSpawnSlot.Initialize(avatarData);
                avatarSpawnSlot.AddListener(OnAvatarClick);
                avatarSpawnSlotList.Add(avatarSpawnSlot);
            }

            generatingCount = 0;

            // Polls every frame. Slots that are not generating, loaded or failed are started while
            // the in-flight count is below MaxGeneratingCount. The pass ends once every filled
            // slot is LoadSucceed or GenerateFailed; with no filled slots it ends on the first
            // check and enables only refresh.
            while(true)
            {
                int generatingDoneCount = 0;

                foreach(AvatarSpawnSlot avatarSpawnSlot in avatarSpawnSlotList)
                {
                    SpawnState spawnState = avatarSpawnSlot.SpawnState;

                    if((spawnState != SpawnState.Generating &&
                    spawnState != SpawnState.LoadSucceed &&
                    spawnState != SpawnState.GenerateFailed) &&
                    generatingCount < MaxGeneratingCount)
                    {
                        generatingCount++;

                        avatarSpawnSlot.GenerateAvatar();
                        StartCoroutine(GenerateAvatar(avatarSpawnSlot));
                    }
                    else if(spawnState == SpawnState.LoadSucceed ||
                    spawnState == SpawnState.GenerateFailed)
                    {
                        generatingDoneCount++;
                    }
                }

                // Spwan all avatar
                if(generatingDoneCount >= avatarSpawnSlotList.Count)
                {
                    Debug.Log($"[{Tag}:SpawnAvatars] Spwan all avatars done!");
                    // Paging buttons are enabled only when there is more than one page.
                    if(maxPage > 1)
                    {
                        SetButtonEnable(prevBtn, true);
                        SetButtonEnable(nextBtn, true);
                    }
                    
                    SetButtonEnable(refreshBtn, true);
                    // End coroutine
                    yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Matches the loaded data to a slot by id. If no slot matches, for example because
        /// SpawnAvatars rebuilt the slot list for another page while the request was in flight, the
        /// object is destroyed rather than left in the scene.
        /// </summary>
        private void OnAvatarLoaded(GameObject avatarObj, VRAvatarData avatarData)
        {
            foreach(AvatarSpawnSlot avatarSpawnSlot in avatarSpawnSlotList)
            {
                if(avatarSpawnSlot.AvatarId == avatarData.Id)
                {
                    generatingCount--;

                    // Calibrates the avatar to the stored height, then disables the controller,
                    // and the model's LODGroup when present, before parenting.
                    VRAvatarController vrAvatarController =
                    avatarObj.GetComponent<VRAvatarController>();

                    vrAvatarController.CalibrateAvatar(avatarData.ModelData.CustomizationData.height);
                    vrAvatarController.enabled = false;

                    AvatarBase avatarBase = avatarObj.GetComponent<AvatarBase>();

                    if(avatarBase != null && avatarBase.ModelRoot != null)
                    {
                        LODGroup lodGroup = avatarBase.ModelRoot.GetComponent<LODGroup>();

                        if(lodGroup != null)
                        {
                            lodGroup.enabled = false;
                        }
                    }

                    // worldPositionStays false plus a zeroed local pose puts the avatar exactly at
                    // the slot origin, aligned with the slot's rotation.
                    avatarObj.transform.SetParent(avatarSpawnSlot.transform, false);
                    avatarObj.transform.localPosition = Vector3.zero;
                    avatarObj.transform.localEulerAngles = Vector3.zero;

                    avatarSpawnSlot.OnAvatarGenerateSuccess(currentAvatarId, avatarObj);
                    return;
                }
            }

            Debug.LogError($"[{Tag}:OnAvatarLoaded] Could not found matched id in avatar " +
            "spawn slot! Destroy avatar immediately!");

            Destroy(avatarObj);
        }

        #region Event handler
        /// <summary>
        /// Records the chosen id, lets every slot on the page update against it, then reports it to
        /// the listener. AvatarId is read with .Value, so the clicked slot must hold an id.
        /// </summary>
        private void OnAvatarClick(AvatarSpawnSlot targetAvatarSpawnSlot)
        {
            currentAvatarId = targetAvatarSpawnSlot.AvatarId.Value;

            Debug.Log($"[{Tag}:OnAvatarClick] Set activate avatar id: {currentAvatarId}");

            foreach(AvatarSpawnSlot avatarSpawnSlot in avatarSpawnSlotList)
            {
                avatarSpawnSlot.UpdateState(currentAvatarId);
            }

            onAvatarClicked?.Invoke(currentAvatarId);
        }
        #endregion  Event handler

        #region GenerateAvatar

        /// <summary>
        /// Requests one avatar at the slot's pose with SIZE_S. A "Sharing violation" error restarts
        /// this coroutine, including another 0.5 s wait, and leaves generatingCount unchanged, so
        /// the slot stays counted as in flight. Any other error releases the count and marks the
        /// slot failed, so SpawnAvatars can finish.
        /// </summary>
        private IEnumerator GenerateAvatar(AvatarSpawnSlot avatarSpawnSlot)
        {
            // Sleep a while to avoid share vilation
            yield return new WaitForSeconds(0.5f);

            Debug.Log($"[{Tag}:GenerateAvatar] Avatar id: {avatarSpawnSlot.AvatarId}");

            VRMeetingAvatarCreatorManager.instance.GenerateAvatar(avatarSpawnSlot.AvatarData,
                                        lod, avatarSpawnSlot.transform.position, 
                                        avatarSpawnSlot.transform.rotation,
                                        (GameObject avatarObj, VRAvatarData avatarData) => {
                                            OnAvatarLoaded(avatarObj, avatarData);
                                        },
                                        (string errorString) => {
                                            // Generate avatar error
                                            Debug.LogError($"[{Tag}:GenerateAvatar] Failed to generate avatar. Error: {errorString}");

                                            if(errorString.Contains("Sharing violation"))
                                            {
                                                StartCoroutine(GenerateAvatar(avatarSpawnSlot));
                                            }
                                            else
                                            {
                                                generatingCount--;
                                                avatarSpawnSlot.OnAvatarGenerateFailed();
                                            }
                                        });
        }

        #endregion

        #region Public API

        public int AvatarCount
        {
            get{return avatarDataList.Count;}
        }

        public void AddListener(Action<long> onClicked, Action onDataExpired)
        {
            // Resets to the first page so the next Initialize call starts there.
            pageIdx = 0;

            onAvatarClicked = onClicked;
            onAvatarDataExpired = onDataExpired;
        }

        public void RemoveListener()
        {
            onAvatarClicked = null;
            onAvatarDataExpired = null;
        }

        /// <summary>
        /// Wraps from the first page to the last, so 0 becomes maxPage - 1. When the creator
        /// reports expired data, the index still moves, but nothing is spawned, the label is left
        /// unchanged, and the expiry callback runs instead.
        /// </summary>
        public void OnPrevPageBtnClick()
        {
            pageIdx--;

            if(pageIdx < 0)
            {
                pageIdx = maxPage - 1;
            }

            if(VRMeetingAvatarCreatorManager.instance.IsDataExpired)
            {
                onAvatarDataExpired?.Invoke();
            }
            else
            {
                textCurrentPage.text = (pageIdx + 1).ToString();
                StartCoroutine(SpawnAvatars(pageIdx));
            }
        }

        /// <summary>
        /// Wraps from the last page back to 0; expired data is handled as in OnPrevPageBtnClick.
        /// </summary>
        public void OnNextPageBtnClick()
        {
            pageIdx++;

            if(pageIdx >= maxPage)
            {
                pageIdx = 0;
            }

            if(VRMeetingAvatarCreatorManager.instance.IsDataExpired)
            {
                onAvatarDataExpired?.Invoke();
            }
            else
            {
                textCurrentPage.text = (pageIdx + 1).ToString();
                StartCoroutine(SpawnAvatars(pageIdx));
            }
        }

        public void RemoveAllAvatars()
        {
            StartCoroutine(CoroutineRemoveAvatars());
        }

        #endregion Public API

        #region Private method

        /// <summary>
        /// Clears one slot per frame, as SpawnAvatars does, then empties the slot list, so any
        /// OnAvatarLoaded call that arrives later finds no match.
        /// </summary>
        private IEnumerator CoroutineRemoveAvatars()
        {
            foreach(AvatarSpawnSlot avatarSpawnPos in avatarSpawnPosArray)
            {
                avatarSpawnPos.Clear();
                // 等待上一個顯示角色清除完畢
                yield return null;
            }

            avatarSpawnSlotList.Clear();
        }

        private void SetButtonEnable(InteractButton btn, bool isEnable)
        {
            btn.SetBtnEnable(isEnable);
            btn.SetColliderEnable(isEnable);
        }

        private void SetTextActive(bool isActive)
        {
            textSlash.gameObject.SetActive(isActive);
            textCurrentPage.gameObject.SetActive(isActive);
            textMaxPage.gameObject.SetActive(isActive);
        }

        #endregion Private method

        #region OnGUI

        /// <summary>
        /// Debug GUI meant to run inside an OnGUI pass. It shows one button for each choice that
        /// fits the slot array and differs from the current count.
        /// </summary>
        public void OnGUIUpdate()
        {
            int count = AvatarSpawnPosCount;
            GUILayout.Label("SpawnAvatarPosCount:" + count.ToString());
            GUILayout.Label("==================================");
            GUILayout.BeginHorizontal();
            foreach(int c in SpawnCounts)
            {
                if(c <= avatarSpawnPosArray.Length &&
                count != c && GUILayout.Button("x" + c.ToString()))
                {
                    AvatarSpawnPosCount = c;
                }
            }
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Cycles through SpawnCounts while staying within the slot array's length. With 5 slots,
        /// stepping forward from 5 meets 10 &gt; 5 and wraps to 1, and stepping backward from 1
        /// starts at 15 and scans down to 5. A current count that is not in SpawnCounts is left
        /// unchanged.
        /// </summary>
        public void NextSpawnAvatarCount(bool isForward)
        {
            int count = AvatarSpawnPosCount;

            for(int i = 0; i < SpawnCounts.Length; ++i)
            {
                if(count == SpawnCounts[i])
                {
                    // Get next count.
                    if(isForward)
                    {
                        if(i >= SpawnCounts.Length - 1)
                        {
                            AvatarSpawnPosCount = SpawnCounts[0];
                        }
                        else
                        {
                            int nextCount = SpawnCounts[i + 1];

                            if(nextCount > avatarSpawnPosArray.Length)
                            {
                                AvatarSpawnPosCount = SpawnCounts[0];
                            }
                            else
                            {
                                AvatarSpawnPosCount = nextCount;
                            }
                        }
                    }
                    // Get pervious count.
                    else
                    {
                        int index = i == 0 ? SpawnCounts.Length - 1 : i - 1;

                        for(int j = index; j >= 0; --j)
                        {
                            if(SpawnCounts[j] <= avatarSpawnPosArray.Length)
                            {
                                AvatarSpawnPosCount = SpawnCounts[j];
                                return;
                            }
                        }
                    }
                    break;
                }
            }
        }

        #endregion OnGUI
    }
}
