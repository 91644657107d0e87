/*
 * Builds and maintains a scrollable list of track buttons, keyed by YouTube video id, with
 * localized hint labels and a keyword filter over the buttons' titles. ShowPlaylist stops any
 * unfinished build and destroys the current buttons, then a coroutine adds one button per frame
 * through AddPlaylist. AddPlaylist wires the click and delete callbacks and the hand-hover
 * listeners that toggle the scroll collider. The playlistBtns dictionary is the shared state that
 * removal, filtering and IsPlaylistEmpty read. Hint texts are applied in Start and again on each
 * language settings event received while the view is enabled.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.SyncUiObj;
using TMPro;
using VRMeeting.Events.PDS;
using VRMeeting.Lofi;

namespace VRMeeting.PDS.UI.ContentWindow {
    public class PDSContentWebpageMusicEditView : MonoBehaviour {
        [SerializeField] private GameObject playlistBtnPrefab;
        [SerializeField] private GameObject playlistBtnRoot;
        [SerializeField] private RectTransform playlistViewportRect;
        [SerializeField] private BoxCollider scrollCollider;
        [SerializeField] private PDSCurvedUiHelper scrollbarUIHelper;
        [SerializeField] private PDSCurvedUiHelper scrollbarHandleUIHelper;
        [SerializeField] private TextMeshProUGUI playlistMenuText;
        [SerializeField] private TextMeshProUGUI searchText;
        [SerializeField] private TextMeshProUGUI refreshBtnHintText;
        [SerializeField] private TextMeshProUGUI editPlaylistBtnHintText;
        [SerializeField] private TextMeshProUGUI closeBtnHintText;
        [SerializeField] private TextMeshProUGUI hintBtnHintText;
        [SerializeField] private TextMeshProUGUI addTrackBtnHintText;
        /// <summary>
        /// Maps each video id to its button controller; entries are added only by AddPlaylist,
        /// which keeps ids unique.
        /// </summary>
        [SerializeField]
        private Dictionary<string, PDSPanelWebBrowserPlaylistBtnController> playlistBtns =
            new Dictionary<string, PDSPanelWebBrowserPlaylistBtnController>();

        /// <summary>
        /// Kept so a later ShowPlaylist can stop an unfinished build before clearing; otherwise the
        /// old build would keep appending items to the new list.
        /// </summary>
        private Coroutine addPlaylistsCoroutine;

        protected void Start() {
            this.SetupL10nHintTexts();
        }

        /// <summary>
        /// Paired with OnDisable, so language changes that happen while the view is disabled are
        /// not applied.
        /// </summary>
        protected void OnEnable() {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        protected void OnDisable() {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        protected void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent) {
            //Language
            if (inEvent != null && inEvent.settingItemId == SettingsItemId.Language) {
                this.SetupL10nHintTexts();
            }
        }

        /// <summary>
        /// Each label is optional; unassigned references are skipped.
        /// </summary>
        protected virtual void SetupL10nHintTexts() {
            Debug.Log("[PDSContentWebpagePlaylistView][SetupL10nHintTexts][Enter]");
            if (null != this.playlistMenuText) {
                this.SetTextByKey(this.playlistMenuText, "STRING_Lofi_Playlist_BtnHint");
            }

            if (null != this.refreshBtnHintText) {
                this.SetTextByKey(this.refreshBtnHintText, "STRING_Btn_Refresh");
            }
            
            if (null != this.editPlaylistBtnHintText) {
                this.SetTextByKey(this.editPlaylistBtnHintText, "STRING_Btn_Edit");
            }
            
            if (null != this.closeBtnHintText) {
                this.SetTextByKey(this.closeBtnHintText, "STRING_ContentWindow_CloseBtn_HintText");
            }
            
            if (null != this.hintBtnHintText) {
                // The true flag also collects inactive children. TextMeshPro creates TMP_SubMeshUI
                // children for extra font materials, so they are removed before the new language's
                // text is set. DestroyImmediate is used because Destroy is deferred to the end of
                // the frame, after the ForceMeshUpdate in SetTextByKey.
                TMP_SubMeshUI[] subMesh = this.hintBtnHintText.GetComponentsInChildren<TMP_SubMeshUI>(true);
                foreach (var oneSubMesh in subMesh) {
                    DestroyImmediate(oneSubMesh.gameObject);
                }

                this.SetTextByKey(this.hintBtnHintText, "STRING_ContentWindow_WebPage_PlaylistManagement_Hint");
            }
            
            if (null != this.addTrackBtnHintText) {
                this.SetTextByKey(this.addTrackBtnHintText, "STRING_Lofi_Playlist_AddTrack_Btn");
            }
            
            if (null != this.searchText) {
                this.SetTextByKey(this.searchText, "STRING_Lofi_Playlist_Search_Placeholder");
            }
            
            Debug.Log("[PDSContentWebpagePlaylistView][SetupL10nHintTexts][Leave]");
        }

        /// <summary>
        /// Falls back to the key itself when the lookup gives null or empty, so a missing entry
        /// shows text such as STRING_Btn_Edit on screen. The label is hidden while its text and
        /// mesh are rebuilt, then shown again.
        /// </summary>
        private void SetTextByKey(TextMeshProUGUI textObj, string key) {
            textObj.gameObject.SetActive(false);
            var tmpText = SmartLocalization.LanguageManager.Instance.GetTextValue(key);
            if (!string.IsNullOrEmpty(tmpText)) {
                textObj.text = tmpText;
            } else {
                textObj.text = key;
            }

            textObj.ForceMeshUpdate();
            textObj.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Counts only buttons created so far, so it can return true while a build coroutine still
        /// has tracks pending.
        /// </summary>
        public bool IsPlaylistEmpty() {
            return playlistBtns.Count == 0;
        }

        /// <summary>
        /// The order matters: stop the old build, clear the buttons, then start the new build.
        /// </summary>
        public void ShowPlaylist(List<Music> nowMusics, Action<Music> onClickedCallback,
            Action<Music> onDeleteClickedCallback) {
            if (this.addPlaylistsCoroutine != null) {
                StopCoroutine(this.addPlaylistsCoroutine);
            }
            RemoveAllPlaylist();
            this.addPlaylistsCoroutine = StartCoroutine(AddPlaylistsCourtine(nowMusics, onClickedCallback, onDeleteClickedCallback));
        }

        /// <summary>
        /// The list is read by index on each step, so changes the caller makes between frames are
        /// seen. With 3 tracks, the first button is added during StartCoroutine and the last one
        /// two frames later.
        /// </summary>
        private IEnumerator AddPlaylistsCourtine(List<Music> nowMusics, Action<Music> onClickedCallback,
            Action<Music> onDeleteClickedCallback) {
            for (var i = 0; i < nowMusics.Count; ++i) {
                AddPlaylist(nowMusics[i], onClickedCallback, onDeleteClickedCallback);
                yield return null;
            }
        }

        /// <summary>
        /// Both helper fields must be assigned.
        /// </summary>
        public void UpdateScrollbarCurveObjs() {
            Debug.Log("[PDSContentWebpagePlaylistView][UpdateScrollbarCurveObjs]");
            this.scrollbarUIHelper.UpdateCurveObjs();
            this.scrollbarHandleUIHelper.UpdateCurveObjs();
        }

        public void ResetScrollbar() {
            // Returns the content root to a zero anchored position, which resets the list's scroll
            // offset.
            this.playlistBtnRoot.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }

        /// <summary>
        /// The button is built and wired before the duplicate check. A second track with the same
        /// YouTubeVId is therefore fully configured and then destroyed. The prefab must carry a
        /// PDSPanelWebBrowserPlaylistBtnController.
        /// </summary>
        public void AddPlaylist(Music data, Action<Music> onClickedCallback,
            Action<Music> onDeleteClickedCallback) {
            GameObject go = Instantiate(this.playlistBtnPrefab);
            PDSPanelWebBrowserPlaylistBtnController controller = go.GetComponent<PDSPanelWebBrowserPlaylistBtnController>();
            controller.SetViewPortRect(this.playlistViewportRect);
            controller.SetMusicData(data);
            controller.SetTitleText(data.title, data.url);
            controller.OnClicked = onClickedCallback;
            controller.OnDeleteClicked = onDeleteClickedCallback;
            if (controller.GetHoverInteractable() != null) {
                controller.GetHoverInteractable().everySingleHandHoverEnterEvents
                    .AddListener(this.OnEverySingleHandEnterEnter);
                controller.GetHoverInteractable().everySingleHandHoverStayEvents
                    .AddListener(this.OnEverySingleHandStayEnter);
                controller.GetHoverInteractable().everySingleHandHoverExitEvents
                    .AddListener(this.OnEverySingleHandExitEnter);
            } else {
                Debug.LogError("[PDSContentWebpagePlaylistView::AddPlaylist]GetHoverInteractable is null");
            }

           
            // This linear scan matches the dictionary's key test. A null YouTubeVId would make
            // Dictionary.Add throw.
            if (!this.playlistBtns.Any(boomark => boomark.Key == data.YouTubeVId)) {
                // Passing false keeps the prefab's local layout under the list root.
                go.transform.SetParent(this.playlistBtnRoot.transform, false);
                this.playlistBtns.Add(data.YouTubeVId, controller);
            } else {
                Debug.LogWarning(
                    $"[PDSContentWebpagePlaylistView::AddPlaylist] already exist in list, skip it {data.YouTubeVId}");
                Destroy(go);
            }
        }

        /// <summary>
        /// Enter and stay enable the collider and exit disables it. Stay events re-enable it after
        /// one button's exit when the hand is already over another button.
        /// </summary>
        public void OnEverySingleHandEnterEnter(Hand hand, InputInfo info) {
            this.scrollCollider.gameObject.SetActive(true);
        }

        public void OnEverySingleHandStayEnter(Hand hand, InputInfo info) {
            this.scrollCollider.gameObject.SetActive(true);
        }

        public void OnEverySingleHandExitEnter(Hand hand, InputInfo info) {
            this.scrollCollider.gameObject.SetActive(false);
        }

        public void RemovePlaylist(Music nowMusic) {
            Debug.Log($"[PDSContentWebpageBookmarksView::RemovePlaylist] {nowMusic.YouTubeVId}");
            // The cast to a nullable pair makes FirstOrDefault return null when no entry matches,
            // instead of a default pair with a null value.
            var go = this.playlistBtns.Where(e => e.Key == nowMusic.YouTubeVId).Select(e => (KeyValuePair<string, PDSPanelWebBrowserPlaylistBtnController>?) e).FirstOrDefault();
            if (go != null) {
                Debug.Log($"[PDSContentWebpageBookmarksView::RemovePlaylist] find and remove -- {nowMusic.YouTubeVId}");
                // Destroy is deferred, but the dictionary entry is removed at once, so later
                // lookups no longer see the button.
                Destroy((go.HasValue ? go.GetValueOrDefault().Value : null).gameObject);
                this.playlistBtns.Remove(go.HasValue ? go.GetValueOrDefault().Key : null);
            } else {
                Debug.LogWarning($"[PDSContentWebpageBookmarksView::RemovePlaylist] not find -- {nowMusic.YouTubeVId}");
            }
        }

        public void RemoveAllPlaylist() {
            // The dictionary is cleared only after the loop, because changing it during
            // enumeration would throw.
            foreach (var playlist in this.playlistBtns) {
                Destroy(playlist.Value.gameObject);
            }

            this.playlistBtns.Clear();
        }

        /// <summary>
        /// Returns the text as displayed, which is the localized placeholder when no keyword is
        /// entered.
        /// </summary>
        public string GetKeywordText() {
            return this.searchText.text;
        }

        public void ResetFilter() {
            Debug.Log("[PDSContentWebpagePlaylistView][ResetFilter]");
            this.FilterByKeyword("");
        }

        /// <summary>
        /// A null or whitespace-only keyword shows the gray placeholder and becomes "", and
        /// Contains("") matches every title, so all buttons are shown. Otherwise the keyword is
        /// shown in black and matched case-insensitively: "lofi" matches "Chill LOFI Beats".
        /// </summary>
        public void FilterByKeyword(string keyword) {
            this.searchText.gameObject.SetActive(false);
            if (string.IsNullOrWhiteSpace(keyword)) {
                //User has not type any
                this.SetTextByKey(this.searchText, "STRING_Lofi_Playlist_Search_Placeholder");
                keyword = "";
                searchText.color = Color.gray;
            } else {
                this.searchText.text = keyword;
                searchText.color = Color.black;
            }

            this.searchText.ForceMeshUpdate(true);
            this.searchText.gameObject.SetActive(true);
            Debug.Log("[PDSContentWebpagePlaylistView][FilterByKeyword]");
            //Filter
            foreach (var playlist in this.playlistBtns) {
                // GetTitle must not return null here.
                if (playlist.Value.GetTitle().ToLower().Contains(keyword.ToLower())) {
                    playlist.Value.gameObject.SetActive(true);
                } else {
                    playlist.Value.gameObject.SetActive(false);
                }
            }
        }

    }
}
