/*
 * Shows and enables the keyboard's control-bar buttons according to where the keyboard is used.
 * The Set...KeyboardControlBtn presets first record the place, then call the individual setters.
 * The voice and change-language setters read that place and can override the value they are given,
 * while the settings button is forced off in non-VR mode. Close-button handlers are collected in
 * one delegate and run when the close button is clicked.
 */
using UnityEngine;
using System;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu
{
	public class KeyboardControlBtnController : MonoBehaviour
	{
		[SerializeField]
		GameObject controlBarRootObject;
		
		[SerializeField]
		InteractButton changeLanguageBtn;

		[SerializeField]
		InteractButton settingBtn;

		[SerializeField]
		InteractButton voiceBtn;

		[SerializeField]
		InteractButton closeBtn;

		[SerializeField]
		InteractButton clearStringBtn;

		[SerializeField]
		InteractButton visibleBtn;

		[SerializeField]
		InteractButton inVisibleBtn;

		[SerializeField]
		InteractButton escBtn;

		[SerializeField]
		GameObject visibleBtnRoot;

		private Action OnCloseKeyboardEvent = null;

		/// <summary>
		/// Written by the presets and read by SetVoiceBtnEnabled and SetChangeLanguageBtnEnabled,
		/// so a preset must run before those setters give place-specific results.
		/// </summary>
		private CurrentKeyboardPlace currentKeyboardPlace;

		private void Awake()
		{
			// Settings is disabled at startup in non-VR mode; SetSettingBtnEnabled repeats this
			// check so later calls cannot re-enable it.
			if(CommonComponent.VRSystem.instance != null && CommonComponent.VRSystem.instance.IsNonVRMode)
			{
				if(settingBtn != null)
				{
					settingBtn.SetBtnEnable(false);
				}
			}
		}

		public void SetControlBarActive(bool value)
		{
			// Calls SetActive and logs only when the state actually changes.
			if(controlBarRootObject != null && controlBarRootObject.activeSelf != value)
			{
				Debug.Log(string.Format("[KeyboardControlBtnController::SetControlBarActive] value:{0}", value));
				controlBarRootObject.SetActive(value);
			}
		}

		public void SetSettingBtnEnabled (bool active)
		{
			if (settingBtn == null)
				return;
				
			if (CommonComponent.VRSystem.instance != null && CommonComponent.VRSystem.instance.IsNonVRMode)
			{
				settingBtn.SetBtnEnable(false);
			}
			else
			{
				settingBtn.SetBtnEnable(active);
			}
		}

		public void SetVoiceBtnEnabled (bool active)
		{
			if (voiceBtn == null)
				return;
			// Lobby and meeting-description places force the button off, Room and VirtualDesktop
			// follow the argument, and any other place leaves it unchanged.
			switch (currentKeyboardPlace)
			{
				case CurrentKeyboardPlace.Lobby:
					voiceBtn.SetBtnEnable(false);
					break;
				case CurrentKeyboardPlace.CreateMeetingDescription:
					voiceBtn.SetBtnEnable(false);
					break;
				case CurrentKeyboardPlace.Room:
					voiceBtn.SetBtnEnable(active);
					break;
				case CurrentKeyboardPlace.VirtualDesktop:
					voiceBtn.SetBtnEnable(active);
					break;
				default:
					break;
	
			}
		}

		public void SetChangeLanguageBtnEnabled(bool active)
		{
			if (changeLanguageBtn == null)
				return;
			
			// A stored keyboard language of 0 overrides the argument to false.
			if (PDSSettingsUtils.GetKeyboardLanguage() == 0)
				active = false;
			
			// Lobby forces the button off, the listed places use the possibly overridden value,
			// and places not listed keep their current state.
			switch(currentKeyboardPlace)
			{
				case CurrentKeyboardPlace.Lobby:
					changeLanguageBtn.SetBtnEnable(false);
					break;
				case CurrentKeyboardPlace.CreateMeetingName:
				case CurrentKeyboardPlace.CreateMeetingDescription:
				case CurrentKeyboardPlace.NickName:
				case CurrentKeyboardPlace.Room:
					changeLanguageBtn.SetBtnEnable(active);
					break;
			}
		}

		public void SetVisible(bool isVisible)
		{
			Debug.Log(string.Format("KeyboardControlBtnController::SetVisible: Private button:{0}",isVisible));

			// Exactly one of the two visibility buttons is shown at a time.
			inVisibleBtn.gameObject.SetActive(! isVisible);
			visibleBtn.gameObject.SetActive(isVisible);
		}

		public void SetPrivateMode (bool isPrivateMode)
		{
			Debug.Log(string.Format("KeyboardControlBtnController::SetPrivateMode: {0}",isPrivateMode));

			// In private mode the visibility toggle is shown and the clear button is hidden.
			visibleBtnRoot.SetActive(isPrivateMode);
			clearStringBtn.gameObject.SetActive(! isPrivateMode);
		}

		public void OnCloseBtnClicked()
		{
			// Handlers run only if at least one was added; ClearOnCloseBtnClickedCallback removes
			// them all at once.
			if (OnCloseKeyboardEvent != null)
			{
				OnCloseKeyboardEvent();
			}
		}

		public void AddOnCloseBtnClickedCallback(Action callback)
		{
			OnCloseKeyboardEvent += callback;
		}

		public void RemoveOnCloseBtnClickedCallback(Action callback)
		{
			OnCloseKeyboardEvent -= callback;
		}

		public void ClearOnCloseBtnClickedCallback()
		{
			OnCloseKeyboardEvent = null;
		}

		public void SetClearStringBtnActive(bool active)
		{
			clearStringBtn.gameObject.SetActive(active);
		}

		public void SetClearStringBtnEnabled(bool isEmpty)
		{
			// The argument says whether the input is empty, so it is inverted: an empty input
			// disables the clear button.
			clearStringBtn.SetBtnEnable(! isEmpty);
		}

		public void SetESCBtnActive(bool active)
		{
			escBtn.gameObject.SetActive(active);
		}

		public void SetCreateRoomDescriptionKeyboardControlBtn()
		{
			// The place is set first because the setters below read it; here the voice button
			// stays off whatever value is passed.
			currentKeyboardPlace = CurrentKeyboardPlace.CreateMeetingDescription;

			SetClearStringBtnActive(true);
			SetChangeLanguageBtnEnabled(true);
			SetSettingBtnEnabled(true);
			SetVoiceBtnEnabled(false);
        	SetESCBtnActive(false);
		}

		public void SetInRoomKeyboardControlBtn()
		{
			currentKeyboardPlace = CurrentKeyboardPlace.Room;
			SetChangeLanguageBtnEnabled(true);
			SetSettingBtnEnabled(true);
			SetVoiceBtnEnabled(true);
			SetClearStringBtnActive(true);
			SetChangeLanguageBtnEnabled(true);
			SetESCBtnActive(false);
		}

		public void SetVirtualDesktopKeyboardControlBtn()
		{
			currentKeyboardPlace = CurrentKeyboardPlace.Room;
			SetChangeLanguageBtnEnabled(true);
			SetSettingBtnEnabled(true);
			SetVoiceBtnEnabled(true);
			SetClearStringBtnActive(true);
			SetChangeLanguageBtnEnabled(true);
			SetESCBtnActive(true);
		}

		public void SetLobbyKeyboardControlBtn()
		{
			currentKeyboardPlace = CurrentKeyboardPlace.Lobby;
        	SetClearStringBtnActive(true);
           	SetChangeLanguageBtnEnabled(false);
            SetSettingBtnEnabled(false);
           	SetVoiceBtnEnabled(false);
            SetESCBtnActive(false);
		}
	}
}
