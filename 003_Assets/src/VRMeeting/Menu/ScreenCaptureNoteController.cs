/*
 * Turns a captured render texture into a standalone note image and decides when that note goes
 * away. SetTexture copies the pixels, mirrors them in selfie mode, forces full opacity, hands the
 * result to the view through the Texture2D setter and records its PNG size. Save and Share first
 * ask the web service how much storage is used; its callbacks either show a storage dialog or run
 * UploadImageToServer, which destroys the image and closes the note. While no laser hovers, Update
 * closes the note after five seconds and hides its buttons after three. A static list shared by
 * all instances closes the oldest registered note whenever a second one wakes.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Dialog;
using VRMeeting.Events.Note;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UI;
using VRMeeting.Localization;
using VRMeeting.ScreenCapture;
using VRMeeting.Session;
using VRMeeting.SyncMenu.Tool;

namespace VRMeeting.Menu
{
	public class ScreenCaptureNoteController : NoteController
	{
		/// <summary>
		/// Write-only: stores the image this controller owns and later destroys, and forwards it to
		/// the view. The view comes from SetMenuView, so it must be set before any assignment,
		/// including the null written on close and destroy; otherwise only an error is logged,
		/// though the field still changes.
		/// </summary>
		public Texture2D Texture2D
		{
			set
			{
				texture2D = value;
				if (noteView != null)
				{
					noteView.RenderTexture2D = value;
				}
				else
				{
					Debug.LogError("[ScreenCaptureNoteController:Texture2D] ScreenCaptureNoteView is null");
				}
			}
		}
		
		private ScreenCaptureNoteView noteView;

		/// <summary>
		/// Seconds of un-hovered time before Update calls UploadImageToServer, which closes the
		/// note.
		/// </summary>
		private float autoSaveScreenCaptureTime = 5f;

		private float autoSaveScreenCaptureTimer;

		private bool pauseSaveScreenCaptureTimer;

		/// <summary>
		/// Seconds of un-hovered time before Update hides the view's buttons.
		/// </summary>
		private float hideButtonsTime = 3f;

		private float hideButtonsTimer;

		private bool pauseHideButtonsTimer;
		
		/// <summary>
		/// Set once the share flow starts its delayed close; it stops both timers and keeps
		/// hovering from showing the buttons again.
		/// </summary>
		private bool toBeClosed;
		/// <summary>
		/// Byte size of the PNG encoding of the final image, added to the used storage in
		/// OnGetUploadedSizeSucceed.
		/// </summary>
		private int pngDataSizeInByte;
		/// <summary>
		/// Remember which button started the storage check, because the answer arrives later in a
		/// callback; both can be set if both buttons were clicked.
		/// </summary>
		private bool isSaveButtonClicked;
		private bool isShareButtonClicked;

		/// <summary>
		/// Takes ownership of renderTexture and destroys it after copying. ReadPixels reads from
		/// whichever RenderTexture is active, so the capture is made active for the read and the
		/// previously active one is restored afterwards.
		/// </summary>
		public void SetTexture(RenderTexture renderTexture, ScreenCaptureMode currentScreenCaptureMode)
		{
			RenderTexture renderTexture2D = RenderTexture.active;
			RenderTexture.active = renderTexture;
			bool mipChain = false;
			Texture2D texture2D = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, mipChain);
			texture2D.name = "CameraCapturedTexture";
			texture2D.ReadPixels(new Rect(0f, 0f, texture2D.width, texture2D.height), 0, 0);
			texture2D.Apply();
			Destroy(renderTexture);
			RenderTexture.active = renderTexture2D;

			// Selfie captures are mirrored left to right into a new texture and the unmirrored
			// copy is destroyed; other modes reuse the copy in place. In both paths every pixel's
			// alpha becomes 1.
			if (currentScreenCaptureMode == ScreenCaptureMode.SelfieMode)
			{
				Texture2D tempTexture2D = new Texture2D(texture2D.width, texture2D.height);
				int width = texture2D.width;
				int height = texture2D.height;
				Color[] pixels = texture2D.GetPixels();

				// Fix image alpha 0 problem
				for (int pixelIndex = 0; pixelIndex < pixels.Length; pixelIndex++)
				{
					pixels[pixelIndex].a = 1;
				}

				for (int y = 0; y < height; y++)
				{
					// Swaps columns from both ends toward the middle of each row. With width 4 the
					// pairs are (0,3) and (1,2); with width 5 they are (0,4) and (1,3) and column
					// 2 stays put.
					for (int x = 0, x2 = width - 1; x < x2; ++x, --x2)
					{
						Color color = pixels[y * width + x];
						pixels[y * width + x] = pixels[y * width + x2];
						pixels[y * width + x2] = color;
					}
				}

				tempTexture2D.SetPixels(pixels);
				tempTexture2D.Apply();
				Destroy(texture2D);
				Texture2D = tempTexture2D;
			}
			else
			{
				Color[] pixels = texture2D.GetPixels();

				// Fix image alpha 0 problem
				for (int pixelIndex = 0; pixelIndex < pixels.Length; pixelIndex++)
				{
					pixels[pixelIndex].a = 1;
				}

				texture2D.SetPixels(pixels);
				texture2D.Apply();
				Texture2D = texture2D;
			}
			
			// The PNG bytes serve only to measure the upload size; the encoded data itself is not
			// kept.
			byte[] bytes = this.texture2D.EncodeToPNG();
			pngDataSizeInByte = bytes.Length;
			Debug.Log("[ScreenCaptureNoteController::SetTexture] Capture byte data size: " + bytes.Length + " bytes = " +
			          bytes.Length / 1024f + "KB =" +bytes.Length / 1024f / 1024f + "MB");
		}
		
		protected override void CreateMenuModel()
		{
		}

		protected override void SetMenuView(MenuView view)
		{
			noteView = view as ScreenCaptureNoteView;
		}

		/// <summary>
		/// Save and Share do not act directly: they set a flag and start the asynchronous storage
		/// check, whose callbacks carry out the action.
		/// </summary>
		public override void OnSaveButtonClick()
		{
			EventBus.TriggerEvent(new ClickEvent());
			isSaveButtonClicked = true;
			CheckStorageEnough();
		}
		public override void OnShareButtonClick()
		{
			EventBus.TriggerEvent(new ClickEvent());
			isShareButtonClicked = true;
			CheckStorageEnough();
		}
		public override void OnCloseButtonClick()
		{
			EventBus.TriggerEvent(new ScreenCaptureNoteCloseEvent());
			EventBus.TriggerEvent(new ClickEvent());
            
			Destroy(texture2D);
			Texture2D = null;
            
			base.OnCloseButtonClick();
		}
		/// <summary>
		/// Delayed close for the share flow, leaving the loading circle visible for two seconds.
		/// </summary>
		private IEnumerator WaitToCloseNote()
		{
			yield return new WaitForSeconds(2);
			base.OnCloseButtonClick();
		}
		
		/// <summary>
		/// For each hand whose selected tool controller is the camera one, calls SelectOnTool on it
		/// with a default second argument; hands holding another tool or none are left alone.
		/// </summary>
		private void CloseScreenCaptureTool()
		{
			if (PDSIToolButtonMenuController.leftSelectedToolMenuController != null &&
			    PDSIToolButtonMenuController.leftSelectedToolMenuController is PDSCameraButtonMenuController)
			{
				PDSIToolButtonMenuController.leftSelectedToolMenuController
					.SelectOnTool(Hand.LEFT, default);
			}

			if (PDSIToolButtonMenuController.rightSelectedToolMenuController != null &&
			    PDSIToolButtonMenuController.rightSelectedToolMenuController is PDSCameraButtonMenuController)
			{
				PDSIToolButtonMenuController.rightSelectedToolMenuController
					.SelectOnTool(Hand.RIGHT, default);
			}
		}

		/// <summary>
		/// Registers in the list shared by all instances. When that leaves two or more entries, the
		/// earliest registered note gets UploadImageToServer(false, true), which destroys its image
		/// and closes it.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			activeImageNoteControllers.Add(this);
			if (activeImageNoteControllers.Count > 1)
			{
				activeImageNoteControllers[0].UploadImageToServer(false,true);
			}
		}

		/// <summary>
		/// Refreshes the text for the current language on every enable, because language changes
		/// raised while disabled are not heard.
		/// </summary>
		private void OnEnable()
		{
			noteView.ChangeLanguage();
			EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
		}

		private void OnDisable()
		{
			EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
		}

		/// <summary>
		/// While hovered, both timers are held at zero each frame. Otherwise, until the share close
		/// begins, they accumulate: the auto-save timer calls UploadImageToServer at 5 s, closing
		/// the note. The hide timer is not reset after passing 3 s, so HideButtons runs again every
		/// frame until a hover resets it.
		/// </summary>
		private void Update()
		{
			if (pauseSaveScreenCaptureTimer)
			{
				autoSaveScreenCaptureTimer = 0;
			}
			else if (!toBeClosed) // Only do Update before the final close.
			{
				autoSaveScreenCaptureTimer += Time.deltaTime;
				if (autoSaveScreenCaptureTimer >= autoSaveScreenCaptureTime)
				{
					UploadImageToServer(false, true);
					autoSaveScreenCaptureTimer = 0;
				}
			}

			if (pauseHideButtonsTimer)
			{
				hideButtonsTimer = 0;
			}
			else if (!toBeClosed) // Only do Update before the final close.
			{
				hideButtonsTimer += Time.deltaTime;
				if (hideButtonsTimer >= hideButtonsTime)
				{
					noteView.HideButtons();
				}
			}

			// The share button's look follows the private picture limit, rechecked every frame
			// whatever the hover or closing state.
			if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePicNumberLimit())
			{
				noteView.SetShareButtonLimitState();
			}
			else
			{
				noteView.SetShareButtonActiveState();
			}
		}

		/// <summary>
		/// Leaves the shared list before freeing the image, so a later note's Awake never picks
		/// this instance.
		/// </summary>
		protected override void OnDestroy()
		{
			activeImageNoteControllers.Remove(this);
			Destroy(texture2D);
			Texture2D = null;
			base.OnDestroy();
		}

		private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
		{
			if (theEvent.settingItemId == SettingsItemId.Language)
			{
				noteView.ChangeLanguage();
			}
		}

		/// <summary>
		/// Destroys the owned image and clears the view's reference; with closeWindowImmediate true
		/// it also runs the base close at once. The share flow passes false and closes later
		/// through WaitToCloseNote.
		/// </summary>
		public void UploadImageToServer(bool showContentWindow, bool closeWindowImmediate = true)
		{
			Vector3 rotation = transform.rotation.eulerAngles + new Vector3(0, 180, 0);
			
			Destroy(texture2D);
			Texture2D = null;
			
			if (closeWindowImmediate)
			{
				base.OnCloseButtonClick();
			}
		}

		/// <summary>
		/// Hovering resets and pauses both timers, so after OnLaserHoverExit the note gets a full 5
		/// s and 3 s again.
		/// </summary>
		public void OnLaserHoverEnter(Hand hand, InputInfo inputInfo)
		{
			autoSaveScreenCaptureTimer = 0;
			pauseSaveScreenCaptureTimer = true;
			
			hideButtonsTimer = 0;
			pauseHideButtonsTimer = true;

			if (!toBeClosed) // Only show buttons before the final close.
			{
				noteView.ShowButtons();
			}
		}

		public void OnLaserHoverExit(Hand hand, InputInfo inputInfo)
		{
			pauseSaveScreenCaptureTimer = false;
			pauseHideButtonsTimer = false;
		}

		/// <summary>
		/// Asks the web service for used and allowed storage; the answer lands in one of the two
		/// callbacks below.
		/// </summary>
		private void CheckStorageEnough()
		{
			VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
			vrMeetingWebServiceHelper.GetUploadedSize(OnGetUploadedSizeSucceed, OnGetUploadedSizeFailed);
		}

		private void OnGetUploadedSizeSucceed(GetUploadedSizeResponseData inData)
		{
			Debug.Log("[ScreenCaptureNoteController::OnGetUploadedSizeSucceed] UploadedSize: " + inData.UploadedSize + " Bytes = " + inData.UploadedSize / 1024f / 1024f + " MB");
			Debug.Log("[ScreenCaptureNoteController::OnGetUploadedSizeSucceed] SizeLimit: " + inData.SizeLimit + " Bytes = " + inData.SizeLimit / 1024f / 1024f + " MB");
			Debug.Log("[ScreenCaptureNoteController::OnGetUploadedSizeSucceed] pngDataSizeInByte: " + pngDataSizeInByte + " Bytes = " + pngDataSizeInByte / 1024f / 1024f + " MB");
			if (inData.UploadedSize + pngDataSizeInByte > inData.SizeLimit)
			{
				Debug.Log("[ScreenCaptureNoteController::OnGetUploadedSizeSucceed] Storage not enough.");
				// Show out of limit message.
				string tempMsgL10nKey = "STRING_MessageMenu_Message_exceed_storage_limitation_Lite";

				// The message key follows the account limit: from 1073741824 bytes (1 GiB) it
				// becomes the Pro key, from 5368709120 bytes (5 GiB) the Enterprise key, and below
				// that it stays Lite. A 2 GiB limit passes only the first test and shows the Pro
				// text.
				if (inData.SizeLimit >= 1073741824)
				{
					tempMsgL10nKey = "STRING_MessageMenu_Message_exceed_storage_limitation_Pro";
				}
                        
				if (inData.SizeLimit >= 5368709120)
				{
					tempMsgL10nKey = "STRING_MessageMenu_Message_exceed_storage_limitation_Enterprise";
				}
				                    
				Debug.Log("[OnGetUploadedSizeSucceed] tempMsgL10nKey : " + tempMsgL10nKey);
						
				// The note is closed without calling UploadImageToServer, then the dialog opens.
				base.OnCloseButtonClick();
						
				VRMeetingDialogManager.instance.OpenDialog(
					"DialogOptionOk",
					VRMeetingDialogManager.DialogPriority.Error,
					VRMeetingDialogManager.DialogType.AltatroConfirm, 
					"STRING_MessageMenu_Title_exceed_storage_limitation",
					tempMsgL10nKey,
					"STRING_MessageMenu_Btn_OK", 
					"",
					OnDialogConfirmed);
			}
			else
			{
				// Save closes at once. Share keeps the note visible with a loading circle, ends
				// the camera tool, stops the timers and button display through toBeClosed, and
				// closes two seconds later.
				if (isSaveButtonClicked)
				{
					UploadImageToServer(false, true);
				}
                        
				if (isShareButtonClicked)
				{
					UploadImageToServer(true, false);
					CloseScreenCaptureTool();
					toBeClosed = true;
					noteView.HideButtons();
					noteView.ShowLoadingCircle();
					StartCoroutine(WaitToCloseNote());
				}
			}
		}
		
		/// <summary>
		/// The count starts at 0 and is never reset for this instance, so failures 1 to 4 each send
		/// another request and the fifth gives up, running the same save or share steps as when
		/// storage suffices.
		/// </summary>
		private void OnGetUploadedSizeFailed(string errorMessage)
		{
			Debug.LogError("[ScreenCaptureNoteController::OnGetUploadedSizeFailed]");
			getStorageInfoFailedCount++;
			if (getStorageInfoFailedCount < 5)
			{
				Debug.LogError("[ScreenCaptureNoteController::OnGetUploadedSizeFailed] Retry count: " + getStorageInfoFailedCount);
				CheckStorageEnough();
			}
			else
			{
				Debug.LogError("[ScreenCaptureNoteController::OnGetUploadedSizeFailed] Give up! Directly try uploading.");
				if (isSaveButtonClicked)
				{
					UploadImageToServer(false, true);
				}
                        
				if (isShareButtonClicked)
				{
					UploadImageToServer(true, false);
					CloseScreenCaptureTool();
					toBeClosed = true;
					noteView.HideButtons();
					noteView.ShowLoadingCircle();
					StartCoroutine(WaitToCloseNote());
				}
			}
		}
		
		private void OnDialogConfirmed()
		{
			Debug.Log("[ScreenCaptureNoteController::OnDialogConfirmed]");
		}

		/// <summary>
		/// Shared by every instance in registration order; Awake treats index 0 as the oldest note.
		/// </summary>
		private static List<ScreenCaptureNoteController> activeImageNoteControllers = new List<ScreenCaptureNoteController>();
		private Texture2D texture2D;
		private int getStorageInfoFailedCount;
	}
}
