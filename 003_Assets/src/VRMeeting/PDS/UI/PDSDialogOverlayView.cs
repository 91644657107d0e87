/*
 * Shows a dialog whose title, content, cancel and confirm labels are localized text looked up by
 * key. Each label's type, text component and key live in one entry of a serialized array.
 * SetTextKeyByType stores a new key and writes its resolved text, and UpdateText re-applies every
 * stored key. That re-application runs once in Awake and again on each language settings change
 * from the event bus, which is subscribed only while the component is enabled. Callers can also
 * toggle the cancel button, show a sized sprite and force a layout rebuild after changing content.
 */
using TMPro;
using System;
using System.Linq;
using CommonComponent;
using PDS;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using VRMeeting.Events.PDS;


namespace VRMeeting.PDS.UI { namespace Panel {
	public class PDSDialogOverlayView : MonoBehaviour {

		[Serializable]
		public enum UITextType {
			Title = 0,
			Content = 1,
			Cancel = 2,
			Confirm = 3,
		}

		[Serializable]
		private class SmartLocalizationData {
			public UITextType	type;
			public TMP_Text		textMesh;
			public string		key;

			public SmartLocalizationData( UITextType type, TMP_Text textMesh, string key ) {
				this.type = type;
				this.textMesh = textMesh;
				this.key = key;
			}
		}

		/// <summary>
		/// Entries are matched by type, so each UITextType may appear at most once, because
		/// SingleOrDefault throws when two entries match. Keys start empty until set.
		/// </summary>
		[SerializeField]
		private SmartLocalizationData[] smartLocalizationDatas = {
			new SmartLocalizationData( UITextType.Title, null, string.Empty ),
			new SmartLocalizationData( UITextType.Content, null, string.Empty ),
			new SmartLocalizationData( UITextType.Cancel, null, string.Empty ),
			new SmartLocalizationData( UITextType.Confirm, null, string.Empty ),
		};

		[SerializeField]
		private GameObject cancelBtn				= null;

		[SerializeField]
		private Image image							= null;

		private void Awake() {
			UpdateText();
		}

		private void OnEnable() {
			EventBus.StartListeningEvent< PDSSettingsChangedEvent >( OnPDSSettingsChanged );
		}

		private void OnDisable() {
			EventBus.StopListeningEvent< PDSSettingsChangedEvent >( OnPDSSettingsChanged );
		}

		public bool SetTextKeyByType( UITextType textType, string key ) {
			var data = smartLocalizationDatas.SingleOrDefault( match => match.type == textType );
			if( data == null ) {
				return false;
			}

			// When the key has no translation, the raw key is shown instead and an error is
			// logged.
			string textValue = LanguageManager.Instance.GetTextValue( key );
			if( null == textValue ) {
				textValue = key;
				Debug.LogError( "SmartLocalization text not found! key:" + key );
			}

			data.key = key;
			data.textMesh.text = textValue;

			return true;
		}

		public void Refresh() {
			RefreshLayoutGroupsImmediateAndRecursive();
		}

		private void RefreshLayoutGroupsImmediateAndRecursive() {
			var groups = gameObject.GetComponentsInChildren< LayoutGroup >();
			foreach( var layoutGroup in groups ) {
				LayoutRebuilder.ForceRebuildLayoutImmediate( layoutGroup.GetComponent< RectTransform >() );
			}
		}

		private void OnPDSSettingsChanged( PDSSettingsChangedEvent theEvent ) {

			if( theEvent.settingItemId == SettingsItemId.Language ) {
				UpdateText();
			}
		}

		public void UpdateText() {

			smartLocalizationDatas.ToList().ForEach( ( nowData ) => {

				SetTextKeyByType( nowData.type, nowData.key );
			} );
		}

		public void SetCancelBtnShow( bool isShow ) {
			cancelBtn.SetActive( isShow );
		}

		public void SetImage( bool isShow, int width, int height, Sprite sprite ) {

			image.rectTransform.sizeDelta = new Vector2( width, height );
			image.sprite = sprite;
			image.gameObject.SetActive( isShow );
		}

	}
} }
