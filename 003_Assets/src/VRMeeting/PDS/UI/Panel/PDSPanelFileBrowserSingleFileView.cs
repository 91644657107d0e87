/*
 * Displays one row of a file browser list: a file name, an update time text, and an icon chosen
 * from the file's extension, with hover and selected color states. Each frame, Update tests the
 * row's colliders against a clipping collider given through SetValidArea, hiding the visuals and
 * disabling colliders that fall outside it. SetSelected and SetUnSelected set the selection state,
 * and the hover handlers recolor the row. Whenever the file name color changes, a coroutine
 * rebuilds the text's sub meshes, using a cached sub mesh array and a coroutine handle shared by
 * those methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CallbackDefs;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events.UI;
using VRMeeting.PDS.CoreLogic;
using VRMeeting.PDS.UI.Panel;

namespace VRMeeting.PDS.UI.Panel
{
	public class PDSPanelFileBrowserSingleFileView : MonoBehaviour {
		[SerializeField] private Image bgImg;
		[SerializeField] private GameObject selectedBgRoot;
		[SerializeField] private Image selectedBgImg;
		[SerializeField] private TextMeshProUGUI filenameText;
		[SerializeField] private TextMeshProUGUI fileUpdateTimeText;
		[SerializeField] private Image fileTypeIcon;
		[SerializeField] private Color bgHoverColor;
		[SerializeField] private Color bgHoverColorWhenSelected;
		[SerializeField] private Color textHoverColor;
		[SerializeField] private Color iconHoverColor;
		[SerializeField] private Color textHoverColorWhenSelected;
		[SerializeField] private Color iconHoverColorWhenSelected;
		[SerializeField] private Color bgNormalColor;
		[SerializeField] private Color textNormalColor;
		[SerializeField] private Color iconNormalColor;
		[SerializeField] private Color textNormalColorWhenSelected;
		[SerializeField] private Color iconNormalColorWhenSelected;
		/// <summary>
		/// Each collider is enabled only while its bounds overlap validArea, so a row outside that
		/// area cannot be hit.
		/// </summary>
		[SerializeField] private Collider[] buttonColliders;
		[SerializeField] private Sprite pptIcon;
		[SerializeField] private Sprite pdfIcon;
		[SerializeField] private Sprite picIcon;
		[SerializeField] private Sprite modelIcon;
		[SerializeField] private Sprite movIcon;
		[SerializeField] private Sprite mov360Icon;
		[SerializeField] private Sprite polygonStreamingIcon;
		[SerializeField] private Sprite genericIcon;

		/// <summary>
		/// Each extension list is matched with EndsWith against the lowercased file name, so
		/// 'Photo.JPG' matches '.jpg'.
		/// </summary>
		private readonly string[] picFilenameExtensions = {
			".jpg", ".jpeg", ".png", ".bmp"
		};

		private readonly string[] pptFilenameExtensions = {
			".ppt", "pptx"
		};

		private readonly string[] hlsFilenameExtensions = {
			".ts", ".264", ".avi", ".mp4", ".mpg", ".mov", ".wmv", ".m3u8"
		};

		private readonly string[] pdfFilenameExtensions = {
			".pdf"
		};

		private readonly string[] modelFilenameExtensions = {
			".zip", ".ab", ".fbx", ".obj", ".glb", ".gltf"
		};

		/// <summary>
		/// Assigned by SetValidArea. While it is null and buttonColliders is not empty, Update logs
		/// an error and does nothing else that frame.
		/// </summary>
		private Collider validArea = null;
		/// <summary>
		/// Holds the TMP_SubMeshUI children of filenameText, looked up lazily before a rebuild. The
		/// coroutine resets it to null after destroying them, so the next color change looks them
		/// up again.
		/// </summary>
		private TMP_SubMeshUI[] filenameTextSubMeshes;
		private bool isSelected = false;

		/// <summary>
		/// The setter only changes the flag; the background and colors change only through
		/// SetSelected and SetUnSelected.
		/// </summary>
		public bool IsSelected {
			get => isSelected;
			set => isSelected = value;
		}

		/// <summary>
		/// Handle of the running DelayRegeneareTextSubMeshes coroutine, kept so a new color change
		/// can stop the previous run before starting another.
		/// </summary>
		private Coroutine delayRegeneareTextSubMeshes;

		private void Update() {
			for (int i = 0; i < buttonColliders.Length; ++i) {
				if (null == validArea) {
					Debug.LogError("[PDSPanelFileBrowserSingleFileView][Update] Please assign validArea");
					return;
				}

				// Bounds.Intersects compares axis-aligned world boxes, not exact collider shapes.
				// SetEnableVisual runs once per collider, so with several colliders the visuals
				// end in the state of the last one checked.
				if (buttonColliders[i].bounds.Intersects(validArea.bounds)) {
					SetEnableVisual(true);
					if (!buttonColliders[i].enabled) {
						buttonColliders[i].enabled = true;
					}
				}
				else {
					SetEnableVisual(false);
					if (buttonColliders[i].enabled) {
						buttonColliders[i].enabled = false;
					}
				}
			}
		}

		public void SetFileName(string inFilename) {
			filenameText.text = inFilename;
			// Resets the name to the unselected normal color; a selected row needs SetSelected
			// again to get its selected text color back.
			filenameText.color = textNormalColor;
		}

		/// <summary>
		/// Types are checked in a fixed order (PPT, 3D model, movie, picture, PDF) and the first
		/// match wins; a name matching none gets genericIcon. Example: 'Tour.MP4' with inIs360Video
		/// true lowercases to 'tour.mp4', fails the PPT and model lists, matches '.mp4' and gets
		/// mov360Icon. inIs360Video is read only for movie files.
		/// </summary>
		public void SetTypeIcon(string inFilename, bool inIs360Video = false, FileOpUiEvents.FileBlobInfoData inBlobData = null) {
			if (IsPptFile(inFilename)) {
				Debug.Log("[PDSPanelFileBrowserSingleFileView][SetTypeIcon] PPT file");
				fileTypeIcon.sprite = pptIcon;
			}
			else if (Is3DModelFile(inFilename)) {
				Debug.Log("[PDSPanelFileBrowserSingleFileView][SetTypeIcon] 3D model file");
				fileTypeIcon.sprite = modelIcon;
				// A model switches to polygonStreamingIcon only when the URL of its first blob
				// service entry contains the polygon streaming marker. A null blob, a null array
				// or an empty array keeps modelIcon.
				if (inBlobData != null
				    && inBlobData.blobServiceURL != null
				    && inBlobData.blobServiceURL.Length > 0
				    && IsPolygonStreamingUrl(inBlobData.blobServiceURL[0].url)) {
					fileTypeIcon.sprite = polygonStreamingIcon;
				}
			}
			else if (IsMovFile(inFilename)) {
				Debug.Log("[PDSPanelFileBrowserSingleFileView][SetTypeIcon] Movie file");
				if (inIs360Video) {
					fileTypeIcon.sprite = mov360Icon;
				}
				else {
					fileTypeIcon.sprite = movIcon;
				}
			}
			else if (IsPictureFile(inFilename)) {
				Debug.Log("[PDSPanelFileBrowserSingleFileView][SetTypeIcon] Picture file");
				fileTypeIcon.sprite = picIcon;
			}
			else if (IsPdfFile(inFilename)) {
				Debug.Log("[PDSPanelFileBrowserSingleFileView][SetTypeIcon] PDF file");
				fileTypeIcon.sprite = pdfIcon;
			}
			else {
				Debug.Log("[PDSPanelFileBrowserSingleFileView][SetTypeIcon] Unknown type file");
				fileTypeIcon.sprite = genericIcon;
			}
		}

		public void SetLastWriteTime(long inTimestamp) {
		}

		/// <summary>
		/// Shows the selected background and switches the text and icon to selected colors. Unlike
		/// SetUnSelected, it does not rebuild the file name sub meshes.
		/// </summary>
		public void SetSelected() {
			isSelected = true;
			selectedBgRoot.SetActive(true);
			fileUpdateTimeText.color = textNormalColorWhenSelected;
			fileTypeIcon.color = iconNormalColorWhenSelected;
			filenameText.color = textNormalColorWhenSelected;
		}

		public void SetUnSelected() {
			isSelected = false;
			selectedBgRoot.SetActive(false);
			fileUpdateTimeText.color = textNormalColor;
			fileTypeIcon.color = iconNormalColor;
			filenameText.color = textNormalColor;
			// bgImg is reset here because hovering may have left it at bgHoverColor.
			bgImg.color = bgNormalColor;
			if (filenameTextSubMeshes == null) {
				filenameTextSubMeshes = filenameText.gameObject.GetComponentsInChildren<TMP_SubMeshUI>();
			}

			// The rebuild always restarts here, because the name color was set directly without
			// comparing it to the old one.
			if (null != filenameTextSubMeshes) {
				if (delayRegeneareTextSubMeshes != null) {
					StopCoroutine(delayRegeneareTextSubMeshes);
					delayRegeneareTextSubMeshes = null;
				}

				delayRegeneareTextSubMeshes = StartCoroutine(DelayRegeneareTextSubMeshes());
			}
		}

		public void SetValidArea(Collider inCollider) {
			validArea = inCollider;
		}

		/// <summary>
		/// While the row is selected, hover recolors selectedBgImg instead of bgImg. The file name
		/// is recolored, and its sub meshes rebuilt, only when its color actually differs, so
		/// repeated calls in the same state start no new coroutine.
		/// </summary>
		public void OnEverySingleHandHoverStay(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo) {
			if (isSelected) {
				selectedBgImg.color = bgHoverColorWhenSelected;
				fileUpdateTimeText.color = textHoverColorWhenSelected;
				fileTypeIcon.color = iconHoverColorWhenSelected;
			}
			else {
				bgImg.color = bgHoverColor;
				fileUpdateTimeText.color = textHoverColor;
				fileTypeIcon.color = iconHoverColor;
			}

			var textColor = textHoverColor;
			if (isSelected) {
				textColor = textHoverColorWhenSelected;
			}

			if (filenameText.color != textColor) {
				filenameText.color = textColor;
				if (filenameTextSubMeshes == null) {
					filenameTextSubMeshes = filenameText.gameObject.GetComponentsInChildren<TMP_SubMeshUI>();
				}

				// Empty and create again, because setting the face color of the sub meshes doesn't work
				if (null != filenameTextSubMeshes) {
					if (delayRegeneareTextSubMeshes != null) {
						StopCoroutine(delayRegeneareTextSubMeshes);
						delayRegeneareTextSubMeshes = null;
					}

					delayRegeneareTextSubMeshes = StartCoroutine(DelayRegeneareTextSubMeshes());
				}
			}
		}

		/// <summary>
		/// Hides the text object and waits one frame. It then destroys each cached sub mesh object,
		/// clears the cache and shows the text again, so the text can create its sub meshes anew
		/// with the current color.
		/// </summary>
		private IEnumerator DelayRegeneareTextSubMeshes() {
			filenameText.gameObject.SetActive(false);
			yield return null;
			for (int i = 0; i < filenameTextSubMeshes.Length; ++i) {
				if (null != filenameTextSubMeshes[i]) {
					// DestroyImmediate removes the objects before SetActive(true) below runs in
					// the same frame, so the re-enabled text no longer finds the old ones.
					DestroyImmediate(filenameTextSubMeshes[i].gameObject);
				}
			}

			filenameTextSubMeshes = null;
			filenameText.gameObject.SetActive(true);
		}

		/// <summary>
		/// Restores the normal colors, or the selected set while the row is selected. As with hover
		/// stay, the file name sub meshes are rebuilt only when its color changes.
		/// </summary>
		public void OnEverySingleHandHoverExit(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo) {
			if (isSelected) {
				selectedBgImg.color = bgHoverColor;
				fileUpdateTimeText.color = textNormalColorWhenSelected;
				fileTypeIcon.color = iconNormalColorWhenSelected;
			}
			else {
				bgImg.color = bgNormalColor;
				fileUpdateTimeText.color = textNormalColor;
				fileTypeIcon.color = iconNormalColor;
			}

			var textColor = textNormalColor;
			if (isSelected) {
				textColor = textNormalColorWhenSelected;
			}

			if (filenameText.color != textColor) {
				filenameText.color = textColor;

				if (filenameTextSubMeshes == null) {
					filenameTextSubMeshes = filenameText.gameObject.GetComponentsInChildren<TMP_SubMeshUI>();
				}

				// Empty and create again, because setting the face color of the sub meshes doesn't work
				if (null != filenameTextSubMeshes) {
					if (delayRegeneareTextSubMeshes != null) {
						StopCoroutine(delayRegeneareTextSubMeshes);
						delayRegeneareTextSubMeshes = null;
					}

					delayRegeneareTextSubMeshes = StartCoroutine(DelayRegeneareTextSubMeshes());
				}
			}
		}

		// Filename Extension Checker

		private bool IsPptFile(string inFilename) {
			for (int i = 0; i < pptFilenameExtensions.Length; ++i) {
				if (inFilename.ToLower().EndsWith(pptFilenameExtensions[i])) {
					return true;
				}
			}

			return false;
		}

		private bool Is3DModelFile(string inFilename) {
			for (int i = 0; i < modelFilenameExtensions.Length; ++i) {
				if (inFilename.ToLower().EndsWith(modelFilenameExtensions[i])) {
					return true;
				}
			}

			return false;
		}

		private bool IsPictureFile(string inFilename) {
			for (int i = 0; i < picFilenameExtensions.Length; ++i) {
				if (inFilename.ToLower().EndsWith(picFilenameExtensions[i])) {
					return true;
				}
			}

			return false;
		}

		private bool IsPdfFile(string inFilename) {
			for (int i = 0; i < pdfFilenameExtensions.Length; ++i) {
				if (inFilename.ToLower().EndsWith(pdfFilenameExtensions[i])) {
					return true;
				}
			}

			return false;
		}

		private bool IsMovFile(string inFilename) {
			for (int i = 0; i < hlsFilenameExtensions.Length; ++i) {
				if (inFilename.ToLower().EndsWith(hlsFilenameExtensions[i])) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Each part is toggled only when its activeSelf differs, and is skipped when unassigned.
		/// The selected background is touched only while isSelected is true, so this method never
		/// shows it on an unselected row.
		/// </summary>
		public void SetEnableVisual(bool inEnable) {
			if (null != bgImg && bgImg.gameObject.activeSelf != inEnable) {
				bgImg.gameObject.SetActive(inEnable);
			}

			if (isSelected && null != selectedBgRoot && selectedBgRoot.activeSelf != inEnable) {
				selectedBgRoot.SetActive(inEnable);
			}

			if (null != filenameText && filenameText.gameObject.activeSelf != inEnable) {
				filenameText.gameObject.SetActive(inEnable);
			}

			if (null != fileUpdateTimeText && fileUpdateTimeText.gameObject.activeSelf != inEnable) {
				fileUpdateTimeText.gameObject.SetActive(inEnable);
			}

			if (null != fileTypeIcon && fileTypeIcon.gameObject.activeSelf != inEnable) {
				fileTypeIcon.gameObject.SetActive(inEnable);
			}
		}
		
		private bool IsPolygonStreamingUrl(string inUrl) {
			// A plain substring test on the URL; a null or empty URL returns false.
			if (!string.IsNullOrEmpty(inUrl) && inUrl.Contains("polygon-streaming-service")) {
				return true;
			}

			return false;
		}
	}
}
