/*
 * Drives one row in a list of personal office rooms. SetRoomItemInfo caches the room's id, title,
 * owner, codes, token and status, and shows the owner name through the attached view. Selecting
 * the row reports the room through callback, passing the id, guest code and token.
 * SetRoomDisplayMode(true) shows a second edit toggle and disables the item toggle, so changes go
 * to editToggleCallback instead. Toggle listeners are attached in OnEnable and removed in
 * OnDisable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR
{
	public class ViewerPersonalOfficeRoomItemController : MenuController
	{
		private ViewerPersonalOfficeRoomItemView roomItemView;
		[SerializeField]private Toggle itemToggle;
		[SerializeField]private Toggle editToggle;
		/// <summary>
		/// Set only by SetRoomDisplayMode. While true, item-toggle changes are logged but do not
		/// invoke callback, and edit-toggle changes do invoke editToggleCallback.
		/// </summary>
		private bool isEditorMode = false;
		
		private string roomId;
		private string roomTitle;
		private string ownerName;
		private string roomHostCode;
		private string roomGuestCode;
		private string roomToken;
		private PersonalOfficeRoomStatus roomStatus;
		public string RoomId { get => roomId; }
		public string RoomTitle { get => roomTitle; }
		public string OwnerName { get => ownerName; }
		public string RoomHostCode { get => roomHostCode; }
		public string RoomGuestCode { get => roomGuestCode; }
		public string RoomToken { get => roomToken; }
		public bool IsToggleOn
		{
			get => itemToggle.isOn;
			set
			{
				// Listeners are removed before isOn is written and added back after, so a change
				// made from code updates the toggle without invoking callback.
				if (itemToggle.isOn != value)
				{
					StopListenToggleEvent();
					itemToggle.isOn = value;
					ListenToggleEvent();
				}
			}
		}

		/// <summary>
		/// Reads false when no edit toggle is assigned.
		/// </summary>
		public bool IsEditorToggleOn { get => editToggle != null && editToggle.isOn;}
		
		public PersonalOfficeRoomStatus RoomStatus { get => roomStatus; set => roomStatus = value; }
		
        /// <summary>
        /// Receives roomId, roomGuestCode and roomToken in that order; the host code is never
        /// passed.
        /// </summary>
        public Action<string, string, string> callback = null;
        public Action editToggleCallback = null;
		protected override void CreateMenuModel()
		{

		}

		protected override void SetMenuView(MenuView view)
		{
			roomItemView = view as ViewerPersonalOfficeRoomItemView;
		}

		private void OnEnable()
		{
			ListenToggleEvent();
			OnLanguageChange();
		}

		private void OnDisable()
		{
			StopListenToggleEvent();
		}
        
        public void SetRoomItemInfo(PersonalOfficeRoomInfo info)
        {
            roomId = info.roomId;
            ownerName = info.ownerName;
            roomTitle = info.title;
			roomHostCode = info.hostCode;
			roomGuestCode = info.guestCode;
			roomToken = info.token;
			roomStatus = info.roomStatus;
            // A reused row starts with the edit toggle hidden and unchecked, but isEditorMode
            // keeps its old value, so SetRoomDisplayMode must be called again to show the edit
            // toggle.
            if (editToggle != null)
            {
                SetGameObjectActive(editToggle.gameObject, false);
                editToggle.isOn = false;
            }
            
            if (roomItemView != null)
            {
	            roomItemView.UpdateInfo(ownerName);
            }
            else
            {
	            Debug.LogError("[ViewerPersonalOfficeRoomItemController::SetRoomItemInfo] Can't find view.");
            }
        }

        public void SetRoomDisplayMode(bool isEditorMode)
        {
	        this.isEditorMode = isEditorMode;
			
			// Disabling the Toggle component stops user clicks from changing it; isEditorMode also
			// blocks callback in OnToggleValueChanged.
			if (itemToggle != null)
			{
				itemToggle.enabled = !isEditorMode;
			}
            if (editToggle != null)
            {
                SetGameObjectActive(editToggle.gameObject, isEditorMode);
				// If listeners are attached, editor mode is on and the toggle was checked,
				// clearing it here fires editToggleCallback through OnToggleValueChanged.
				editToggle.isOn = false;
            }
        }
        
		private void ListenToggleEvent()
		{
			// Each call adds new listeners without removing earlier ones. A second call without
			// StopListenToggleEvent in between would run OnToggleValueChanged twice per change.
			if (itemToggle != null)
			{
				itemToggle.onValueChanged.AddListener((a) => {OnToggleValueChanged(itemToggle);});
			}
			if (editToggle != null)
			{
				editToggle.onValueChanged.AddListener((a) => {OnToggleValueChanged(editToggle);});
			}
		}

		private void StopListenToggleEvent()
		{
			// RemoveAllListeners clears every runtime listener on these toggles, including ones
			// added elsewhere; persistent listeners set in the Inspector stay.
			if (itemToggle != null)
			{
				itemToggle.onValueChanged.RemoveAllListeners();
			}
			if (editToggle != null)
			{
				editToggle.onValueChanged.RemoveAllListeners();
			}
		}

		private void OnToggleValueChanged(Toggle changeToggle)
		{
			// Instance IDs tell the two toggles apart, because both listeners route to this one
			// method.
			if (changeToggle.GetInstanceID() == itemToggle.GetInstanceID())
			{
				Debug.Log("[ViewerPersonalOfficeRoomItemController::OnToggleValueChanged] roomId:" + roomId + ", " + changeToggle.isOn);
				if (!isEditorMode)
				{
					callback?.Invoke(roomId, roomGuestCode, roomToken);
				}
			}
			else if (changeToggle.GetInstanceID() == editToggle.GetInstanceID() && isEditorMode)
			{
				editToggleCallback?.Invoke();
			}
		}

		/// <summary>
		/// Unlike item-toggle changes, this invokes callback even in editor mode.
		/// </summary>
		public void OnItemClick()
		{
            Debug.Log("[ViewerPersonalOfficeRoomItemController::OnItemClick] roomId:" + roomId);
            callback?.Invoke(roomId, roomGuestCode, roomToken);
		}

		public void OnLanguageChange()
		{
            if (roomItemView != null)
            {
	            roomItemView.UpdateInfo(ownerName);
	            roomItemView.OnLanguageChange();
            }
            else
            {
	            Debug.LogWarning("[ViewerPersonalOfficeRoomItemController::OnLanguageChange] Can't find view.");
            }
		}
		
		/// <summary>
		/// Skips a null object and only calls SetActive when the active state actually changes.
		/// </summary>
		private void SetGameObjectActive(GameObject obj, bool value)
		{
			if (obj != null && obj.activeSelf != value)
			{
				obj.SetActive(value);
			}
		}

	}
}
