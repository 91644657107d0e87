/*
 * Builds and maintains the list of bookmark buttons in a web browser panel. Each bookmark's URL is
 * its dictionary key. AddBookmark creates and wires a button, keeps it only if the URL is new and
 * destroys it otherwise, and RemoveBookmark destroys the button stored for a URL. Each new button
 * starts with a default icon, and a coroutine replaces it with a favicon downloaded for the URL's
 * domain. Hovering a button with a hand shows the scroll collider, and leaving hides it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting;
using VRMeeting.Enums;
using VRMeeting.SyncUiObj;
using Callback = System.Action<VRMeeting.PDS.UI.Panel.PDSPanelWebBrowserView>;
using SelteRen;

using UUID = System.String;

namespace VRMeeting.PDS.UI { namespace Panel {
	public class PDSPanelWebBrowserView : PDSUiStackObjView {

		[SerializeField]
		private GameObject	bookmarkBtnPrefab				= null;
		[SerializeField]
		private GameObject	bookMarkBtnRoot				    = null;
		[SerializeField]
		private Dictionary< string, PDSPanelWebBrowserBookmarkBtnController >	bookmarkBtns = new Dictionary< string, PDSPanelWebBrowserBookmarkBtnController >(	);
		[SerializeField]
		private RectTransform	bookmarkViewportRect				= null;
		[SerializeField]
		private BoxCollider scrollCollider = null;

		[SerializeField]
		private VRMeeting.SyncUiObj.PDSCurvedUiHelper scrollbarUIHelper;
		[SerializeField]
		private VRMeeting.SyncUiObj.PDSCurvedUiHelper scrollbarHandleUIHelper;

		public void ShowBookmartList(List<SelteRen.WebViewContentHandler.WebViewData> bookmarkList) {
			for (int i = 0; i < bookmarkList.Count; i++ ) {
				AddBookmark(bookmarkList[i]);
			}
		}

		/// <summary>
		/// Both scrollbar curve helpers are updated after the base call has changed the blocker.
		/// </summary>
		public override void SetBlockerActive( bool inActive, bool inWithLoadingCircle = true ) {
			base.SetBlockerActive( inActive, inWithLoadingCircle );
			scrollbarUIHelper.UpdateCurveObjs();
			scrollbarHandleUIHelper.UpdateCurveObjs();
		}

		public void AddBookmark(SelteRen.WebViewContentHandler.WebViewData data) {
			Debug.Log("[PDSPanelWebBrowserView::AddBookmark][Enter] data url : " + data.Url);

			// The button is fully set up, with its icon download started and hover listeners
			// added, before the duplicate check decides whether to keep it.
			GameObject btn = Instantiate( bookmarkBtnPrefab );
			PDSPanelWebBrowserBookmarkBtnController btnController = btn.GetComponent< PDSPanelWebBrowserBookmarkBtnController >( );
			SetBookmarkButtonByUrl(btnController, data);
			Debug.Log("[PDSPanelWebBrowserView::AddBookmark] after SetBookmarkButtonByUrl");

			btnController.SetViewPortRect(bookmarkViewportRect);

			btnController.SetBookmarkData(data);
			btnController.SetTitleText(data.Title);
			
			Debug.Log("[PDSPanelWebBrowserView::AddBookmark] after SetTitleText");

			btnController.SetParentWebBrowserPanelGo(gameObject);

			if(null != btnController.GetHoverInteractable()) {
				Debug.Log("[PDSPanelWebBrowserView::AddBookmark] hoverInteractable is not null");
				btnController.GetHoverInteractable().everySingleHandHoverEnterEvents.AddListener(OnEverySingleHandEnterEnter);
				btnController.GetHoverInteractable().everySingleHandHoverStayEvents.AddListener(OnEverySingleHandStayEnter);
				btnController.GetHoverInteractable().everySingleHandHoverExitEvents.AddListener(OnEverySingleHandExitEnter);
			} else {
				Debug.LogError("[PDSPanelWebBrowserView::AddBookmark]GetHoverInteractable is null");
			}

			// Only the first button for a URL is parented under the list root and stored. A later
			// one with the same URL is destroyed, and the existing button is left unchanged.
			if(!bookmarkBtns.Any(boomark => boomark.Key == data.Url)) {
				Debug.Log("[PDSPanelWebBrowserView::AddBookmark] not exist in list, add it");
				btn.transform.SetParent( bookMarkBtnRoot.transform, false );

				bookmarkBtns.Add( data.Url, btnController );
			} else {
				Debug.LogWarning("[PDSPanelWebBrowserView::AddBookmark] already exist in list, skip it " + data.Url);
				Destroy(btn);
			}

			Debug.Log("[PDSPanelWebBrowserView::AddBookmark][Leave]");
		}

		/// <summary>
		/// Enter and stay both turn the scroll collider on, and exit turns it off, so the collider
		/// follows a hand's hover over bookmark buttons.
		/// </summary>
		public void OnEverySingleHandEnterEnter(CommonComponent.Hand	hand, InputInfo info) {
			scrollCollider.gameObject.SetActive(true);
		}
		public void OnEverySingleHandStayEnter(CommonComponent.Hand	hand, InputInfo info) {
			scrollCollider.gameObject.SetActive(true);
		}
		public void OnEverySingleHandExitEnter(CommonComponent.Hand	hand, InputInfo info) {
			scrollCollider.gameObject.SetActive(false);
		}
		

		public void RemoveBookmark( SelteRen.WebViewContentHandler.WebViewData data ) {
			if ( !bookmarkBtns.ContainsKey( data.Url ) ) {
				Debug.LogError( "[PDSPanelWebBrowserView::RemoveBookmark] url is not exist " + data.Url );
				return;
			}

			// The game object is read from the dictionary before the entry is removed, because it
			// can no longer be reached by URL afterwards.
			GameObject deleteBtn = bookmarkBtns[ data.Url ].gameObject;
			bookmarkBtns.Remove( data.Url  );
			Destroy( deleteBtn );
		}

		private void SetBookmarkButtonByUrl( PDSPanelWebBrowserBookmarkBtnController btnController, SelteRen.WebViewContentHandler.WebViewData webviewData ) {
			// Set As Diefault Icon First
			btnController.SetTexture( null );

			string domin = GetDominByUrl( webviewData.Url );
			try {
				StartCoroutine( GetIconTexture( btnController, domin ) );
			} catch( Exception e ) {
				Debug.LogError( string.Format( "[PDSPanelWebBrowserView::SetBookmarkButtonByUrl] exception: {0} ", e ) );
			}
		}

		/// <summary>
		/// Keeps the scheme, host and any port, and drops the path, query and fragment. new Uri
		/// throws for a relative or malformed URL.
		/// </summary>
		private string GetDominByUrl( string url ) {
			return new Uri( url ).GetLeftPart( UriPartial.Authority );
		}

		private IEnumerator GetIconTexture( PDSPanelWebBrowserBookmarkBtnController btnController, string domin ) {

			// Requests a 64-pixel favicon for the domain. On a network or HTTP error, only the
			// error text is logged and the default icon stays.
			var www = UnityWebRequestTexture.GetTexture("https://www.google.com/s2/favicons?sz=64&domain_url="+domin);
			yield return www.SendWebRequest();

			if( www.isNetworkError || www.isHttpError ) {
				Debug.Log( www.error );
			} else {
				Texture image = ((DownloadHandlerTexture)www.downloadHandler).texture;
				btnController.SetTexture( image );
			}

		}

		public void SetAllBookMarkBtnsEnable( bool inEnable ) {
			foreach( KeyValuePair< string, PDSPanelWebBrowserBookmarkBtnController > item in bookmarkBtns ) {
				// An entry whose button has been destroyed compares equal to null in Unity and is
				// skipped.
				if( ( null != item.Value ) ) {
					item.Value.VRButton.SetBtnEnable( inEnable );
				}
			}
		}
	}
} }
