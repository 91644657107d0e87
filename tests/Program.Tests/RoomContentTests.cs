using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Backend;
using CommonComponent;
using Photon.Pun;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Session;
using Xunit;

namespace Program.Tests
{
    // The content shared in the room: each test enters the room as the app does, then only does what
    // the user does there (the sync menu's buttons raise their events, the windows' buttons are pressed).
    public class RoomContentTests : IDisposable
    {
        private readonly BackendServer backend = new BackendServer();
        private AppSession session;

        public void Dispose()
        {
            // the app quits, leaving the room at once
            PhotonNetwork.ApplicationQuit();
            EngineHost.RunFrames(10);
            session?.Dispose();
        }

        // Into the room: the app started with the account signed in on the platform, the lobby reached, and the room's ID and
        // password typed into the lobby's login menu; the app runs until the online room has created its devices. given: what the
        // room holds before.
        private void EnterRoom(string accountId = "alice-id", RuntimePlatform platform = RuntimePlatform.LinuxPlayer, string headset = null, Action<BackendServer> given = null)
        {
            session = AppSession.Boot(backend, accountId, "Alice", platform: platform, headset: headset);
            backend.AddRoom("room-1", "pw", accountId);
            given?.Invoke(backend);
            session.EnterLobby();
            session.JoinRoom("room-1", "pw");
            EngineHost.RunFrames(30);
        }

        private string RoomToken => VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

        // The placed objects panel (the roles panel's button opens it) lists my picture, published on an earlier visit, with
        // its type's icon (a document's); the room owner picks a visible group in the panel: the room's display group is saved on the
        // backend and sent to the room; another user's change that comes in is applied to the room. The panel's performance switch
        // shows the frame-rate info on the room's canvas and closes the panel; opened again, it hides the info.
        [Fact]
        public void DisplayGroupPickedInThePlacedObjectsPanelIsSavedAndOthersChangesApplied()
        {
            EnterRoom(given: b => b.AddPublishedWindow(b.GetRoom("room-1").Token, "alice-id", "pic",
                new Newtonsoft.Json.Linq.JObject { ["name"] = "photo.jpg", ["s3Key"] = "alice-id/photo.jpg" }.ToString()));
            var placed = OpenPlacedObjectsPanel(session);
            session.RunUntil(() => UnityEngine.Object.FindObjectsOfType<VRMeeting.PlacedObjects.PlacedObjectsPanelListUnit>().Any(unit =>
                unit.GetInfo()?.type == VRMeeting.PlacedObjects.PlacedObjectType.Document
                && AppSession.Part<UnityEngine.UI.Image>(unit, "iconImage").sprite?.name == "Document"), "the panel does not list the picture");
            var group1 = UnityEngine.Object.FindObjectsOfType<VRMeeting.PlacedObjects.GroupDropDownItem>()
                .Single(item => AppSession.Part<TMPro.TextMeshProUGUI>(item, "itemText").text == "Group1");

            Press(group1, "interactButton");
            session.RunUntil(() => backend.GetDisplayGroup(RoomToken) == "Group1", "the display group saved", 20000);
            session.RunUntil(() => VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup == "Group1", "the room's display group");

            // Bob's client sends his change to the others in the room, as the room's multiplayer manager sends it
            var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
            PhotonNetwork.NetworkingClient.RpcFrom(bob, UnityEngine.Object.FindObjectOfType<PhotonNetworkManager>().photonView.ViewID, "RpcSynMessage",
                (int)NetworkTargets.OTHERS, (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeRoomDisplayGroupEvent,
                SerializationHelper<VRMeetingMultiplayerChangeRoomDisplayGroupMessage>.SerializeToBytes(new VRMeetingMultiplayerChangeRoomDisplayGroupMessage("bob-id", 1, "Group2")));
            session.RunUntil(() => VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup == "Group2", "Bob's display group");

            var fps = AppSession.Part<GameObject>(UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.UICanvas.OnlineRoomStateCanvasView>(), "fpsInfoGo");
            Assert.False(fps.activeSelf);
            Press(placed, "switchShowingPerfInfoOffBtn");
            EngineHost.RunFrame();
            Assert.True(fps.activeSelf && placed == null);
            Press(OpenPlacedObjectsPanel(session), "switchShowingPerfInfoOnBtn");
            Assert.False(fps.activeSelf);
        }

        // In viewer mode the control bar's users button opens the roles panel, whose placed objects button opens the placed objects panel.
        internal static VRMeeting.PlacedObjects.PlacedObjectsPanelView OpenPlacedObjectsPanel(AppSession session)
        {
            MeetingPlatformTests.Click(UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.UICanvas.ViewerInRoomControlBarController>(), "inRoomUsersButton");
            MeetingPlatformTests.Click(session.Find<VRMeeting.HostControl.UI.RolesAndPermissionsPanelController>(), "PlacedObjectBtnClick");
            return session.Find<VRMeeting.PlacedObjects.PlacedObjectsPanelView>();
        }

        // The file browser panel of the sync menu lists the files of the account's cloud storage, each in the list of its
        // category: the documents first, the pictures under their tab. Its upload hint, which the user has not closed yet, opens
        // the web page window (where files are uploaded) and closes for good: the account's saved data keeps it closed.
        [Fact]
        public void FileBrowserListsTheAccountsFiles()
        {
            EnterRoom();
            backend.AddFile("alice-id", "spec.pdf", "document", 1000);
            backend.AddFile("alice-id", "photo.jpg", "image", 2000);
            var panel = OpenFileBrowserFromTheControlBar();
            ShowCategory(session, panel, "document");
            Assert.Equal(new[] { "spec.pdf" }, Listed(panel));
            ShowCategory(session, panel, "image");
            Assert.Equal(new[] { "photo.jpg" }, Listed(panel));

            var hint = panel.GetComponentInChildren<PDSPanelFileBrowserHintController>();
            MeetingPlatformTests.Click(hint, "HintTextClick");
            session.RunUntil(() => !hint.gameObject.activeSelf, "the hint closed", 20000);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWebPageMenuController>());
            session.RunUntil(() => (backend.GetPersonalData("alice-id") ?? "").Contains("\"ClosedUploadFileHint\":true"), "the closed hint was not saved");
        }

        // A file picked in the file browser opens in its content window: a PDF shows its first page (its pages as the file
        // service made them), a picture its own window; the next page button shows the second page; the publish
        // button shares the window with the room on the backend; a published picture locked and set flat unlocks and unflats from
        // its flat form's buttons; a PDF the file service couldn't read gives the file request error.
        [Fact]
        public void FilesOpenInContentWindowsAPageTurnsAndAPublishSharesTheWindow()
        {
            EnterRoom();
            backend.AddFile("alice-id", "spec.pdf", "document", 1000, Picture(40, 60), Picture(60, 40));
            backend.AddFile("alice-id", "photo.jpg", "image", 2000, Picture(30, 20));
            backend.AddFile("alice-id", "broken.pdf", "document", 500);
            int fileErrors = 0;
            session.Listen<VRMeeting.Events.UI.FileRequestErrorEvent>(e => fileErrors++);

            var pdf = Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPdf, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPdfMenuController>(session, "spec.pdf", "document", d => Press(d, "openBtn"));
            var page = pdf.GetComponentInChildren<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPdf>(true);
            session.RunUntil(() => page.CurrentTexture != null, "the first page", 20000);
            Assert.Equal((2, 40), (pdf.TotalPage, page.CurrentTexture.width));
            Press(pdf, "nextPageBtn");
            session.RunUntil(() => page.CurrentTexture != null && page.CurrentTexture.width == 60, "the second page", 20000);
            Assert.Equal(2, pdf.CurrentPage);

            Press(pdf, "publishBtn");
            session.RunUntil(() => pdf.IsPublished, "the window published", 20000);
            var shared = Assert.Single(backend.GetPublishedWindows(RoomToken));
            Assert.Equal("pdf", shared.Type);
            Assert.Contains("spec.pdf", shared.Data);

            var picture = Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPic, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPicMenuController>(session, "photo.jpg", "image", d => Press(d, "openBtn"));
            var shown = picture.GetComponentInChildren<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPic>(true);
            session.RunUntil(() => shown.CurrentTexture != null, "the picture", 20000);
            Assert.Equal(30, shown.CurrentTexture.width);
            // shown on the 360 sphere, the picture's bar stays while the hand is on it and hides a while after it leaves; the
            // bar's publish shares the window, its exit sets the picture back in its window
            Press(picture, "make360ModeBtn");
            var sphere = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDS360ImageSphereObjController>();
            var bar = AppSession.Part<GameObject>(sphere, "statusBarGo");
            AppSession.Part<HoverInteractable>(sphere, "barMesh").firstHandHoverEnterEvents.Invoke(Hand.RIGHT, new InputInfo());
            EngineHost.RunFrames(400);
            Assert.True(bar.activeSelf);
            AppSession.Part<HoverInteractable>(sphere, "barMesh").lastHandHoverExitEvents.Invoke(Hand.RIGHT, new InputInfo());
            session.RunUntil(() => !bar.activeSelf, "the bar hidden", 400);
            Press(sphere, "publishBtn");
            session.RunUntil(() => picture.IsPublished, "the picture published", 20000);
            MeetingPlatformTests.Click(sphere, "Exit360ModeBtnClick");
            Assert.True(sphere == null && picture.transform.localScale.x > 0.001f);
            // locked and set flat on a wall, the picture's flat form unlocks and is set back to its window
            MeetingPlatformTests.Click(picture, "LockedBtnClick");
            session.RunUntil(() => picture.MyPublishedContentWindowData.isLocked, "the picture locked", 20000);
            Press(picture, "setFlatBtn");
            VRMeeting.PDS.UI.ContentWindow.PdsFlatUiContentWindowPicController flat = null;
            session.RunUntil(() => (flat = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PdsFlatUiContentWindowPicController>()) != null && !picture.gameObject.activeSelf, "the flat picture", 20000);
            // the pointer on the view, the mouse button held on its manipulator's move handle drags it until the button is let go
            AppSession.Part<UnityEngine.EventSystems.EventTrigger>(UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.NoneVRAvatarMoveController>(), "imageRectTrans")
                .OnPointerEnter(new UnityEngine.EventSystems.PointerEventData(null));
            Input.SetKey(KeyCode.Mouse0, true);
            PressHit(flat.TransformManipulater, "MoveFrontXYPlaneBtnPressDown");
            Assert.True(flat.IsDragging);
            Input.SetKey(KeyCode.Mouse0, false);
            session.RunUntil(() => !flat.IsDragging && flat.transform.parent == null, "the flat picture let go", 60);
            Press(flat, "unlockBtn");
            session.RunUntil(() => !picture.MyPublishedContentWindowData.isLocked, "the flat picture unlocked", 20000);
            // the hand leaving the flat picture for its lock button keeps its buttons; leaving the button, they hide a while later
            var unflat = AppSession.Part<GameObject>(flat, "unflatBtn");
            AppSession.Part<HoverInteractable>(flat, "hoverCollider").lastHandHoverExitEvents.Invoke(Hand.RIGHT, new InputInfo());
            AppSession.Part<HoverInteractable>(flat, "lockBtn").firstHandHoverEnterEvents.Invoke(Hand.RIGHT, new InputInfo());
            EngineHost.RunFrames(400);
            Assert.True(unflat.activeSelf);
            AppSession.Part<HoverInteractable>(flat, "lockBtn").lastHandHoverExitEvents.Invoke(Hand.RIGHT, new InputInfo());
            session.RunUntil(() => !unflat.activeSelf, "the flat picture's buttons hidden", 400);
            AppSession.Part<HoverInteractable>(flat, "hoverCollider").firstHandHoverEnterEvents.Invoke(Hand.RIGHT, new InputInfo());
            Assert.True(unflat.activeSelf);
            Press(flat, "unflatBtn");
            session.RunUntil(() => !picture.MyPublishedContentWindowData.isFlat && picture.gameObject.activeSelf, "the picture's window back", 20000);

            Assert.Equal(0, fileErrors);
            Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPdf, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPdfMenuController>(session, "broken.pdf", "document", d => Press(d, "openBtn"));
            session.RunUntil(() => fileErrors > 0, "the file request error", 20000);
        }

        // On a headset, my picture set flat on a wall is dragged with its manipulator's move handle, pressed with the
        // laser, until the trigger is let go; the others in the room are told of the drag.
        [Fact]
        public void FlatPictureIsDraggedWithItsManipulatorsMoveHandleUntilTheTriggerIsLetGo()
        {
            EnterRoomWithHeadset();
            backend.AddFile("alice-id", "photo.jpg", "image", 2000, Picture(30, 20));
            OpenFileBrowser();
            var picture = Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPic, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPicMenuController>(session, "photo.jpg", "image", d => Press(d, "openBtn"));
            Press(picture, "publishBtn");
            session.RunUntil(() => picture.IsPublished, "the picture published", 20000);
            Press(picture, "setFlatBtn");
            VRMeeting.PDS.UI.ContentWindow.PdsFlatUiContentWindowPicController flat = null;
            session.RunUntil(() => (flat = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PdsFlatUiContentWindowPicController>())?.TransformManipulater != null, "the flat picture", 20000);
            int mark = PhotonNetwork.NetworkingClient.SentRpcs.Count;

            PressHit(flat.TransformManipulater, "MoveFrontXYPlaneBtnPressDown");
            Assert.True(flat.IsDragging && flat.transform.parent == flat.TransformManipulater.transform);
            session.RunUntil(() => PhotonNetwork.NetworkingClient.SentRpcs.Skip(mark).Any(rpc => rpc.Value.Length > 2
                && Equals(rpc.Value[1], (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartDragContentWindow)), "the room not told of the drag");
            // the hand points 30 cm aside in the handle's plane: the picture follows it there and stays as the trigger lets it go
            Transform handle = flat.TransformManipulater.transform;
            Vector3 to = flat.transform.position + handle.right * 0.3f;
            RightController.ControllerObj.transform.SetPositionAndRotation(handle.position + handle.right * 0.3f - handle.forward, handle.rotation);
            RightController.SetButtonPressed(ButtonId.TRIGGER, true);
            EngineHost.RunFrames(2);
            RightController.SetButtonPressed(ButtonId.TRIGGER, false);
            session.RunUntil(() => !flat.IsDragging && flat.transform.parent == null, "the flat picture let go", 60);
            Assert.True(Vector3.Distance(to, flat.transform.position) < 0.01f, "moved " + Vector3.Distance(to, flat.transform.position));
        }

        // A PDF window's status bar: its zoom-in button zooms the page in, the scale menu's 2x button doubles the
        // window; published, its lock button locks the window's place on the backend. Bob's request for its control, accepted,
        // makes him its co-owner (rejected first, he is not).
        [Fact]
        public void PdfWindowsStatusBarZoomsThePageScalesAndLocksTheWindow()
        {
            EnterRoom();
            backend.AddFile("alice-id", "spec.pdf", "document", 1000, Picture(40, 60));
            var pdf = Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPdf, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPdfMenuController>(session, "spec.pdf", "document", d => Press(d, "openBtn"));
            session.RunUntil(() => pdf.GetComponentInChildren<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPdf>(true).CurrentTexture != null, "the first page", 20000);
            var zoom = AppSession.Part<VRMeeting.PDS.UI.PDSUiTwoHandsZoomHelper>(pdf, "uiZoomHelper");
            Press(pdf, "zoomInBtn");
            Assert.True(zoom.GetControlledTransformScale().x > 1f, session.Trace());

            Press(pdf, "openScaleMenuBtn");
            MeetingPlatformTests.Click(pdf, "2XBtnClick");
            Assert.Equal(2f, pdf.transform.localScale.x, 3);

            Press(pdf, "publishBtn");
            session.RunUntil(() => pdf.IsPublished, "the window published", 20000);
            Press(pdf, "lockTransformBtn");
            session.RunUntil(() => pdf.MyPublishedContentWindowData.isLockTransform, "the window locked", 20000);
            Assert.True(Assert.Single(backend.GetPublishedWindows(RoomToken)).LockTransform);

            // Bob asks for the control of the window (his client tells me); its request's accept makes him a co-owner
            var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
            VRMeeting.PDS.UI.PDSRequestWindowControlUiController Asked()
            {
                PhotonNetwork.NetworkingClient.RpcFrom(bob, UnityEngine.Object.FindObjectOfType<PhotonNetworkManager>().photonView.ViewID, "RpcSynMessage",
                    (int)NetworkTargets.OTHERS, (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSRequestControlContentWindow,
                    SerializationHelper<VRMeetingMultiplayerPDSRequestControlContentWindowMessage>.SerializeToBytes(
                        new VRMeetingMultiplayerPDSRequestControlContentWindowMessage("bob-id", 1, pdf.MyPublishedContentWindowData.guid, "bob-id")));
                return session.Find<VRMeeting.PDS.UI.PDSRequestWindowControlUiController>();
            }
            var request = Asked();
            // asked again while the request shows, I tell him the window (by its guid) is under a request
            int mark = PhotonNetwork.NetworkingClient.SentRpcs.Count;
            Asked();
            session.RunUntil(() => PhotonNetwork.NetworkingClient.SentRpcs.Skip(mark).Any(rpc => rpc.Key == bob.ActorNumber && rpc.Value.Length > 2
                && Equals(rpc.Value[1], (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSUnderRequestingControlContentWindow)
                && SerializationHelper<VRMeetingMultiplayerPDSUnderRequestingControlContentWindowMessage>.DeserializeFromBytes((byte[])rpc.Value[2]).guid == pdf.MyPublishedContentWindowData.guid), "the window's guid not sent", 2000);
            Press(request, "cancelBtn");
            session.RunUntil(() => !request.gameObject.activeSelf, "the request rejected", 20000);
            Assert.False(pdf.MyPublishedContentWindowData.HasCoOwnerId("bob-id"));
            Press(request = Asked(), "acceptBtn");
            session.RunUntil(() => !request.gameObject.activeSelf, "the request answered", 20000);
            Assert.True(pdf.MyPublishedContentWindowData.HasCoOwnerId("bob-id"), session.Trace());
        }

        // Opens the file browser with the control bar's file button (unless it is open), picks the file in its category's list and presses the open button of its
        // preview once it is enabled; the new content window.
        internal static TWindow Open<TDisplayer, TWindow>(AppSession session, string name, string category, Action<TDisplayer> open) where TDisplayer : Component where TWindow : Component
        {
            var before = UnityEngine.Object.FindObjectsOfType<TWindow>();
            EngineHost.RunFrame();
            var panel = UnityEngine.Object.FindObjectOfType<PDSPanelFileBrowserController>();
            panel = panel ?? OpenFileBrowserFromTheControlBar();
            ShowCategory(session, panel, category);
            Pick(panel, name);
            var preview = panel.GetComponentInChildren<TDisplayer>();
            session.RunUntil(() => AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(preview, "openBtn").IsEnable, "the preview's open button");
            open(preview);
            return UnityEngine.Object.FindObjectsOfType<TWindow>().Except(before).SingleOrDefault();
        }

        // A button of a window or panel pressed (its part of that name).
        internal static void Press(Component owner, string button)
        {
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(owner, button).OnPressDown(Hand.RIGHT, new InputInfo());
        }

        // The hit target of that name of a window or panel pressed (the laser's press on it).
        private static void PressHit(Component owner, string hitTarget)
        {
            AppSession.Part<HoverInteractable>(owner, hitTarget).buttonPressDownEvents.Invoke(Hand.RIGHT, new InputInfo());
        }

        // In viewer mode the control bar's file button opens the file browser.
        private static PDSPanelFileBrowserController OpenFileBrowserFromTheControlBar()
        {
            MeetingPlatformTests.Click(UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.UICanvas.ViewerInRoomControlBarController>(), "fileBrowserButton");
            return UnityEngine.Object.FindObjectOfType<PDSPanelFileBrowserController>();
        }

        // Once the file browser has listed the account's files (its loading blocker gone), the tab of the category pressed.
        internal static void ShowCategory(AppSession session, PDSPanelFileBrowserController panel, string category)
        {
            session.RunUntil(() => !AppSession.Part<GameObject>(panel, "blocker").activeSelf, "the files listed", 20000);
            AppSession.Part<VRMeeting.PDS.UI.PDSFileCategoryTabBtn>(panel, category + "Tab").OnPressDown(Hand.RIGHT, new InputInfo());
        }

        // The names of the files that the file browser shows.
        private static string[] Listed(PDSPanelFileBrowserController panel)
        {
            return panel.GetComponentsInChildren<PDSPanelFileBrowserSingleFileController>().Select(file => AppSession.Part<TMPro.TextMeshProUGUI>(file, "filenameText").text).ToArray();
        }

        // A press on the file that the file browser shows under the name: its preview shows.
        private static void Pick(PDSPanelFileBrowserController panel, string name)
        {
            var file = panel.GetComponentsInChildren<PDSPanelFileBrowserSingleFileController>().First(f => AppSession.Part<TMPro.TextMeshProUGUI>(f, "filenameText").text == name);
            file.OnPressDown();
            file.OnPressUp();
        }

        // A picture of the given size, as the file service serves a picture or a PDF page.
        internal static byte[] Picture(int width, int height)
        {
            return new Texture2D(width, height).EncodeToPNG();
        }

        // On a PC, whose web view plugin the app's web view sets up: the sync menu's web button opens the web panel
        // with the account's bookmarks from the backend; a bookmark opens its page in a web page window (where the hand points on
        // it, the trigger clicks it); the zoom-in button zooms the page in.
        [Fact]
        public void WebPanelsBookmarkOpensItsPageWhichTheTriggerClicksAndTheZoomInZooms()
        {
            backend.AddBookmark("alice-id", "Docs", "https://docs.example.com/");
            EnterRoomWithHeadset(RuntimePlatform.WindowsPlayer);
            SyncMenuAndDialogTests.PressWedge(AppSession.Part<VRMeeting.SyncMenu.Panel.PDSWebPanelButtonMenuController>(OpenSyncMenu(), "Web"));
            VRMeeting.PDS.UI.Panel.PDSPanelWebBrowserBookmarkBtnController bookmark = null;
            session.RunUntil(() => (bookmark = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.Panel.PDSPanelWebBrowserBookmarkBtnController>()) != null,
                "the bookmarks listed", 20000);
            PressHit(bookmark, "hoverInteractable");
            var window = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWebPageMenuController>();
            var webView = window.GetComponentInChildren<SelteRen.WebView>(true);
            session.RunUntil(() => webView.GetNowUrl() == "https://docs.example.com/", "the bookmarked page", 2000);
            // the right hand on the (curved) page's upper right quarter: the trigger clicks the page there
            var screen = AppSession.Part<HoverInteractable>(window, "meshCollider");
            var onPage = new InputInfo();
            onPage.RightControl.raycastHit = new RaycastHit { textureCoord = new Vector2(0.75f, 0.75f) };
            screen.everySingleHandHoverEnterEvents.Invoke(Hand.RIGHT, onPage);
            screen.everySingleHandHoverStayEvents.Invoke(Hand.RIGHT, onPage);
            Press(ButtonId.TRIGGER);
            Assert.True(session.Logged("VuplexWebView:Click mousePos: (0.75, 0.75)"), session.Trace());
            screen.everySingleHandHoverExitEvents.Invoke(Hand.RIGHT, onPage);
            var zoom = window.GetComponentInChildren<VRMeeting.PDS.UI.PDSUiTwoHandsZoomHelper>(true);
            Press(window, "zoomInBtn");
            Assert.True(zoom.GetControlledTransformScale().x > 1f, session.Trace());
        }

        // On the headset itself (Android), whose web view takes the default plugin: a bookmark of the web panel opens its page.
        [Fact]
        public void WebPanelsBookmarkOpensItsPageOnTheHeadset()
        {
            backend.AddBookmark("alice-id", "Docs", "https://docs.example.com/");
            EnterRoomWithHeadset(RuntimePlatform.Android);
            SyncMenuAndDialogTests.PressWedge(AppSession.Part<VRMeeting.SyncMenu.Panel.PDSWebPanelButtonMenuController>(OpenSyncMenu(), "Web"));
            VRMeeting.PDS.UI.Panel.PDSPanelWebBrowserBookmarkBtnController bookmark = null;
            session.RunUntil(() => (bookmark = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.Panel.PDSPanelWebBrowserBookmarkBtnController>()) != null,
                "the bookmarks listed", 20000);
            PressHit(bookmark, "hoverInteractable");
            var window = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWebPageMenuController>();
            var webView = window.GetComponentInChildren<SelteRen.WebView>(true);
            session.RunUntil(() => webView.GetNowUrl() == "https://docs.example.com/", "the bookmarked page", 2000);
        }

        // With a headset (VR mode, the controllers' input on) into the room.
        private void EnterRoomWithHeadset(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, Action<BackendServer> given = null)
        {
            EnterRoom(platform: platform, headset: "VIVE Focus 3", given: given);
            session.RunUntil(() => UnityEngine.Object.FindObjectOfType<VRMeeting.SyncMenu.PDSSyncMenuPocDevice>() != null, "no sync menu device");
            EngineHost.RunFrames(150);
        }

        private static IControllerManager RightController => VRSystem.instance.RightControllerManager;

        // A press of the right controller's button.
        private static void Press(ButtonId button)
        {
            RightController.SetButtonPressed(button, true);
            EngineHost.RunFrames(3);
            RightController.SetButtonPressed(button, false);
            EngineHost.RunFrames(2);
        }

        // The sync menu: the right controller's menu key opens it unless it is open.
        private VRMeeting.SyncMenu.PDSSyncMenuController OpenSyncMenu()
        {
            EngineHost.RunFrame();
            return UnityEngine.Object.FindObjectOfType<VRMeeting.SyncMenu.PDSSyncMenuController>() ?? SyncMenuAndDialogTests.OpenSyncMenu(session);
        }

        // The file browser that the sync menu's file button opens.
        private PDSPanelFileBrowserController OpenFileBrowser()
        {
            SyncMenuAndDialogTests.PressWedge(AppSession.Part<VRMeeting.SyncMenu.Panel.PDSFilePanelButtonMenuController>(OpenSyncMenu(), "File"));
            return UnityEngine.Object.FindObjectOfType<PDSPanelFileBrowserController>();
        }

        // The right hand moves along the path (frame by frame), then away from it.
        private static void Move(Vector3 from, Vector3 step, int steps, Vector3 away)
        {
            for (int i = 0; i < steps; i++)
            {
                RightController.ControllerObj.transform.position = from + step * i;
                EngineHost.RunFrame();
            }
            RightController.ControllerObj.transform.position = away;
            EngineHost.RunFrames(5);
        }

        // In the file browser the model is picked in the models' list; its preview's open button starts placing it: the right hand
        // points down at the floor and its trigger puts the model there.
        private void PlaceModel(PDSPanelFileBrowserController panel, string name)
        {
            ShowCategory(session, panel, "model");
            Pick(panel, name);
            Press(panel.GetComponentInChildren<PDSFileDisplayerForModel>(), "openBtn");
            RightController.ControllerObj.transform.SetPositionAndRotation(new Vector3(0f, 1.2f, 0f), Quaternion.Euler(30f, 0f, 0f));
            EngineHost.RunFrames(5);
            Press(ButtonId.TRIGGER);
        }

        // In viewer mode: the control bar's web button opens a web page window with its bookmark list shown; the list's
        // own button hides it (the window shows the search page), the window's bookmark button keeps that page as a bookmark on
        // the backend, its bookmark list button shows the list again, and the list's row of a bookmark opens its page.
        [Fact]
        public void ViewerWebWindowKeepsItsPageAndItsBookmarkListOpensABookmark()
        {
            backend.AddBookmark("alice-id", "Docs", "https://docs.example.com/");
            var window = OpenViewerWebWindow();
            var webView = window.GetComponentInChildren<SelteRen.WebView>(true);
            var bookmarks = window.GetComponentInChildren<VRMeeting.PDS.UI.ContentWindow.PDSContentWebpageBookmarksController>(true);
            MeetingPlatformTests.Click(bookmarks, "ShowHideBookmarkMenuClicked");
            Assert.False(bookmarks.gameObject.activeInHierarchy);
            session.RunUntil(() => webView.GetNowUrl() == SelteRen.WebViewSettings.GetDefaultSearchUrl(), "the search page", 2000);
            Press(window, "bookmarkBtn");
            session.RunUntil(() => backend.GetBookmarks("alice-id").Count == 2, "the bookmark kept", 20000);
            Assert.Equal(SelteRen.WebViewSettings.GetDefaultSearchUrl(), backend.GetBookmarks("alice-id")[1]);
            Press(window, "bookmarkMenuBtn");
            Assert.True(bookmarks.gameObject.activeInHierarchy);
            PressHit(bookmarks.GetComponentsInChildren<VRMeeting.PDS.UI.Panel.PDSPanelWebBrowserBookmarkBtnController>().First(row => row.BookmarkData?.Url == "https://docs.example.com/"), "hoverInteractable");
            session.RunUntil(() => webView.GetNowUrl() == "https://docs.example.com/", "the bookmarked page", 2000);
        }

        // In viewer mode: in the web page window that the control bar's web button opens (its bookmark list hidden), a
        // YouTube, a Vimeo link and the QQ player page typed on the viewer keyboard in its address bar load and go to their handlers.
        [Fact]
        public void ViewerWebWindowLoadsVideoLinksTypedInItsAddressBarWithTheirHandlers()
        {
            var window = OpenViewerWebWindow();
            var webView = window.GetComponentInChildren<SelteRen.WebView>(true);
            MeetingPlatformTests.Click(window.GetComponentInChildren<VRMeeting.PDS.UI.ContentWindow.PDSContentWebpageBookmarksController>(true), "ShowHideBookmarkMenuClicked");
            session.RunUntil(() => webView.GetNowUrl() == SelteRen.WebViewSettings.GetDefaultSearchUrl(), "the search page", 2000);
            var links = new Dictionary<string, Type>
            {
                { "https://www.youtube.com/watch?v=dQw4w9WgXcQ", typeof(SelteRen.YoutubeWebViewActionHandler) },
                { "https://vimeo.com/76979871", typeof(SelteRen.VimeoWebViewActionHandler) },
                { "https://player.example.com/file/qqV2.html?vid=x0033", typeof(SelteRen.QQVideoWebViewActionHandler) },
            };
            foreach (var link in links)
            {
                TypeAddress(window, link.Key);
                session.RunUntil(() => webView.CurrentSetUrl == link.Key && webView.CurrentTitle == link.Key, link.Key, 2000);
                Assert.IsType(link.Value, webView.GetActionHandler());
            }
        }

        // In viewer mode on a PC (whose web view plugin the app's web view sets up) into the room: the control bar's web button
        // (under its tools) opens a web page window.
        private VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWebPageMenuController OpenViewerWebWindow()
        {
            EnterRoom(platform: RuntimePlatform.WindowsPlayer);
            var controlBar = UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.UICanvas.ViewerInRoomControlBarController>();
            AppSession.Part<UnityEngine.UI.Toggle>(controlBar, "toolsToggle").isOn = true;
            MeetingPlatformTests.Click(controlBar, "webViewButton");
            VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWebPageMenuController window = null;
            session.RunUntil(() => (window = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWebPageMenuController>()) != null, "no web page window", 20000);
            return window;
        }

        // An address typed in the web page window's address bar as a viewer does: the pointer on the address bar shows the view's
        // search button, which opens the viewer keyboard; its keys (caps lock for the upper case) type the address, and its enter,
        // pressed twice, goes (the first hands the typed text over and empties the keyboard, the second loads the address).
        private void TypeAddress(VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWebPageMenuController window, string address)
        {
            var view = window.GetComponent<VRMeeting.PDS.UI.PDSStatusBarForWebPageWindowView>();
            AppSession.Part<HoverInteractable>(view, "searchGroupOnHoverInteractable").everySingleHandHoverEnterEvents.Invoke(Hand.RIGHT, new InputInfo());
            Assert.True(AppSession.Part<GameObject>(view, "searchKeywordBtn").activeSelf && !AppSession.Part<GameObject>(view, "editUrlBtn").activeSelf, session.Trace());
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(view, "searchKeywordBtn").OnPressDown(Hand.RIGHT, new InputInfo());
            var keys = session.Find<VRMeeting.Menu.ViewerCanvasKeyboardController>();
            foreach (char c in address)
            {
                if (char.IsLetter(c) && char.IsUpper(c) != AppSession.Part<GameObject>(keys, "upperCaseKeysRoot").activeSelf) MeetingPlatformTests.Click(keys, "CaplocksBtnClicked");
                AppSession.TypeOnKeys(keys, c.ToString());
            }
            AppSession.TypeOnKeys(keys, "\n\n");
        }

        // The sync menu's file browser lists the model under the models tab (not among the documents shown first); placed
        // on the floor where the hand points, the room keeps it on the backend and loads it from the file there. Its auto-rotate
        // switch sets it rotating, kept on the backend too. Bob's request for its control, accepted, makes him a co-owner.
        [Fact]
        public void ModelPickedInTheFileBrowserIsPlacedOnTheFloorKeptAndLoaded()
        {
            EnterRoomWithHeadset();
            backend.AddFile("alice-id", "spec.pdf", "document", 1000);
            backend.AddFile("alice-id", "duck.glb", "model", 4096, new byte[64]);
            var panel = OpenFileBrowser();
            ShowCategory(session, panel, "document");
            Assert.Equal(new[] { "spec.pdf" }, Listed(panel));
            PlaceModel(panel, "duck.glb");

            session.RunUntil(() => VRMeeting.Gizmo3D.ModelControl.modelControls.Any(model => model != null && model.modelName == "duck.glb"), "the model loaded", 20000);
            var kept = Newtonsoft.Json.Linq.JObject.Parse(Assert.Single(backend.GetModels(RoomToken)));
            Assert.Equal("duck.glb", (string)kept["fileName"]);
            // on the floor where the hand points (the loading board's height above it)
            Assert.Equal(0.6f, (float)kept["position"]["y"], 3);
            Assert.True((float)kept["position"]["z"] > 0.5f);

            var duck = VRMeeting.Gizmo3D.ModelControl.modelControls.Single(model => model != null && model.modelName == "duck.glb");
            MeetingPlatformTests.Click(duck, "ToggleAutoRot");
            session.RunUntil(() => backend.GetModels(RoomToken).Single().Contains("utoRotating\":true"), "the auto-rotation kept", 20000);
            Assert.True(duck.IsAutoRotating);

            // Bob asks for the control of the model (his client tells me); its request's accept makes him a co-owner
            var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
            PhotonNetwork.NetworkingClient.RpcFrom(bob, UnityEngine.Object.FindObjectOfType<PhotonNetworkManager>().photonView.ViewID, "RpcSynMessage",
                (int)NetworkTargets.OTHERS, (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelRequestControl,
                SerializationHelper<VRMeetingMultiplayer3DModelRequestControlMessage>.SerializeToBytes(new VRMeetingMultiplayer3DModelRequestControlMessage("bob-id", 1, duck.ObjectId, "bob-id")));
            var request = session.Find<VRMeeting.ModelInteraction.Request3DModelControlUiController>();
            Press(request, "acceptBtn");
            session.RunUntil(() => !request.gameObject.activeSelf, "the request answered", 20000);
            Assert.True(duck.modelCoOwnerData.HasCoOwnerId("bob-id"), session.Trace());
        }

        // On a headset, in a room where I am host (its host code), with my picture published and my model placed,
        // the roles panel's placed objects button opens the placed objects panel, which lists both by name and owner (and my other
        // picture, open but not published, as mine and private) and gives the
        // host its public objects' remove-all; the picture picked, its remove asks first and, confirmed, closes the picture's
        // window and takes it off the backend; the other picture, the last of its list, removed so, its row goes with it.
        [Fact]
        public void PlacedObjectsPanelOpenedFromTheRolesPanelListsTheRoomsObjectsAndRemovesOne()
        {
            EnterRoomWithHeadset(given: b => b.GetRoom("room-1").HostCode = "pw");
            backend.AddFile("alice-id", "photo.jpg", "image", 2000, Picture(30, 20));
            backend.AddFile("alice-id", "duck.glb", "model", 4096, new byte[64]);
            backend.AddFile("alice-id", "note.jpg", "image", 1000, Picture(20, 30));
            PlaceModel(OpenFileBrowser(), "duck.glb");
            session.RunUntil(() => VRMeeting.Gizmo3D.ModelControl.modelControls.Any(model => model != null && model.modelName == "duck.glb"), "the model loaded", 20000);
            OpenFileBrowser();
            var picture = Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPic, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPicMenuController>(session, "photo.jpg", "image", d => Press(d, "openBtn"));
            OpenFileBrowser();
            var note = Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPic, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPicMenuController>(session, "note.jpg", "image", d => Press(d, "openBtn"));
            Press(picture, "publishBtn");
            session.RunUntil(() => picture.IsPublished, "the picture published", 20000);

            SyncMenuAndDialogTests.PressWedge(OpenSyncMenu().GetComponentInChildren<VRMeeting.SyncMenu.Panel.PDSHostControlPanelButtonMenuController>());
            MeetingPlatformTests.Click(session.Find<VRMeeting.HostControl.UI.RolesAndPermissionsPanelController>(), "PlacedObjectBtnClick");
            var placed = session.Find<VRMeeting.PlacedObjects.PlacedObjectsPanelView>();
            VRMeeting.PlacedObjects.PlacedObjectsPanelListUnit[] rows = null;
            session.RunUntil(() => (rows = placed.GetComponentsInChildren<VRMeeting.PlacedObjects.PlacedObjectsPanelListUnit>().Where(row => row.GetInfo() != null).ToArray()).Length == 3, "the panel lists no three objects");
            Assert.Equal(new[] { "duck.glb, Owner: Alice", "note.jpg, Owner: Alice", "photo.jpg, Owner: Alice" }, rows.Select(row => AppSession.Part<TMPro.TextMeshProUGUI>(row, "objectNameText").text
                + ", " + AppSession.Part<TMPro.TextMeshProUGUI>(row, "ownerNameText").text).OrderBy(text => text));
            Assert.True(AppSession.Part<GameObject>(placed, "removeAllBtn_Public").activeSelf);
            Assert.True(rows.Single(row => row.GetInfo().objectName == "note.jpg").GetInfo() is { isMine: true, isPublic: false });

            void Click(string button)
            {
                var pressed = AppSession.Part<IVRButton>(placed, button);
                pressed.OnPressDown(Hand.RIGHT, new InputInfo());
                pressed.OnPressUp(Hand.RIGHT, new InputInfo());
                EngineHost.RunFrames(2);
            }
            AppSession.Part<UnityEngine.UI.Toggle>(rows.Single(row => row.GetInfo().objectName == "photo.jpg"), "toggle").isOn = true;
            Click("removePreviewingObjectBtn");
            Assert.Equal("Remove object", AppSession.Part<TMPro.TextMeshProUGUI>(placed, "dialogTitle").text);
            Click("dialogPostiveBtn");
            session.RunUntil(() => picture == null && backend.GetPublishedWindows(RoomToken).Count == 0, "the picture stays", 20000);
            // the unpublished picture, the last of its list, removed: its window closes and its row goes with the list
            AppSession.Part<UnityEngine.UI.Toggle>(placed.GetComponentsInChildren<VRMeeting.PlacedObjects.PlacedObjectsPanelListUnit>().Single(row => row.GetInfo()?.objectName == "note.jpg"), "toggle").isOn = true;
            Click("removePreviewingObjectBtn");
            Click("dialogPostiveBtn");
            session.RunUntil(() => note == null, "the note's window stays", 20000);
            Assert.DoesNotContain(placed.GetComponentsInChildren<VRMeeting.PlacedObjects.PlacedObjectsPanelListUnit>(), row => row.GetInfo()?.objectName == "note.jpg");
        }

        // The sync menu's whiteboard button opens the whiteboard panel, whose create button makes a board and opens its window.
        private VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWhiteboardController CreateWhiteboard()
        {
            SyncMenuAndDialogTests.PressWedge(AppSession.Part<VRMeeting.SyncMenu.Panel.PDSWhiteboardPanelButtonMenuController>(OpenSyncMenu(), "Whiteboard"));
            EngineHost.RunFrames(5);
            MeetingPlatformTests.Click(UnityEngine.Object.FindObjectOfType<PDSPanelWhiteboardController>(), "CreateBtnClick");
            VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWhiteboardController window = null;
            session.RunUntil(() => (window = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWhiteboardController>()) != null, "the whiteboard window", 20000);
            EngineHost.RunFrames(30);
            return window;
        }

        // A stroke across the board with the pen in the right hand (the board draws where the pen touches it).
        private static void DrawStroke(VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWhiteboardController window)
        {
            PressHit(window, "penBtn");
            DrawStroke(window, 0f);
        }

        // A stroke across the board with the pen kept in hand, starting the height given above the board's middle.
        private static void DrawStroke(VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWhiteboardController window, float height)
        {
            Transform board = window.GetComponentInChildren<VRMeeting.Whiteboard.WhiteboardBoardHelper>().transform;
            Move(board.position + new Vector3(-0.15f, height, 0f), new Vector3(0.01f, 0.005f, 0f), 30, board.position - board.forward * 0.5f);
        }

        // A board made from the whiteboard panel keeps two strokes drawn in a row with the window's pen (pressed once), on
        // the backend, and each finished stroke is sent to the room; the board holds the line being drawn from its start. With the
        // pen, the window's option menu button opens the pen's options (a colour sets the pen's, the eraser puts it in erase
        // mode); the window's clear asks first (its dialog's buttons show only then): cancelled, the strokes stay; confirmed, the
        // backend's are gone and the room is told.
        [Fact]
        public void WhiteboardMadeFromThePanelKeepsTwoStrokesDrawnWithThePen()
        {
            EnterRoomWithHeadset();
            int mark = PhotonNetwork.NetworkingClient.SentRpcs.Count;
            var window = CreateWhiteboard();
            var dialog = AppSession.Part<GameObject>(window, "ClearWhiteboardCanvasDialog");
            var blocker = AppSession.Part<GameObject>(window.GetComponentInChildren<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWhiteboardDialogController>(true), "blocker");
            var buttons = new[] { "ConfirmBtnClick", "CancelBtnClick" }.Select(button => AppSession.Part<GameObject>(window, button)).ToArray();
            Assert.Equal((false, false), (dialog.activeSelf, blocker.activeSelf));
            Assert.DoesNotContain(buttons, button => button.activeInHierarchy);
            DrawStroke(window);
            DrawStroke(window, -0.2f);
            long boardId = Assert.Single(backend.GetWhiteboards(RoomToken)).Key;
            session.RunUntil(() => backend.GetWhiteboards(RoomToken)[boardId] == 2, "the two strokes saved", 20000);
            Assert.Equal(2, PhotonNetwork.NetworkingClient.SentRpcs.Skip(mark).Count(rpc => rpc.Value.Length > 2
                && Equals(rpc.Value[1], (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardLineData)
                && !SerializationHelper<VRMeetingMultiplayerWhiteboardLineDataMessage>.DeserializeFromBytes((byte[])rpc.Value[2]).isSyncData));
            Assert.False(session.Logged("Line is deleted or invalid"), session.Trace());

            Press(window, "menuBtn");
            var options = session.Find<VRMeeting.Menu.PDSWhiteboardOptionMenuController>();
            var pen = UnityEngine.Object.FindObjectOfType<VRMeeting.Whiteboard.WhiteboardDevice>();
            MeetingPlatformTests.Click(options, "red");
            Assert.Equal(Color.red, pen.PenColor);
            AppSession.Part<UnityEngine.UI.Toggle>(options, "eraserToggle").isOn = true;
            Assert.True(pen.IsEraserModeOn);

            MeetingPlatformTests.Click(window, "OpenClearCanvasDialogClick");
            Assert.Equal((true, true), (dialog.activeSelf, blocker.activeSelf));
            Assert.All(buttons, button => Assert.True(button.activeInHierarchy));
            MeetingPlatformTests.Click(window, "CancelBtnClick");
            EngineHost.RunFrames(60);
            Assert.Equal((false, false), (dialog.activeSelf, blocker.activeSelf));
            Assert.Equal(2, backend.GetWhiteboards(RoomToken)[boardId]);
            Assert.Equal(2, window.GetAllLines().Count);
            MeetingPlatformTests.Click(window, "OpenClearCanvasDialogClick");
            MeetingPlatformTests.Click(window, "ConfirmBtnClick");
            session.RunUntil(() => backend.GetWhiteboards(RoomToken)[boardId] == 0, "the board cleared", 20000);
            session.RunUntil(() => window.GetAllLines().Count == 0, "the board's lines taken off", 2000);
            Assert.Contains(PhotonNetwork.NetworkingClient.SentRpcs.Skip(mark), rpc => rpc.Value.Length > 2
                && Equals(rpc.Value[1], (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardClearCanvas));
        }

        // A board's window closed keeps its picture on the backend; the panel's open button for that board opens it again with
        // its stroke (the window's scale button brings the big board to its plain size, pressed again it doubles it). The panel makes three boards at most: a fourth is not made.
        [Fact]
        public void ClosedWhiteboardOpensAgainWithItsStrokeAndAFourthIsNotMade()
        {
            EnterRoomWithHeadset();
            var window = CreateWhiteboard();
            DrawStroke(window);
            session.RunUntil(() => backend.GetWhiteboards(RoomToken).Values.Single() == 1, "the stroke saved", 20000);
            MeetingPlatformTests.Click(window, "CloseBoardBtnClick");
            session.RunUntil(() => window == null, "the window closed", 20000);
            Assert.True(session.Logged("s3Key:alice-id/whiteboard/"), session.Trace());

            var panel = UnityEngine.Object.FindObjectOfType<PDSPanelWhiteboardController>();
            MeetingPlatformTests.Click(panel, "OpenBoardBtn1");
            session.RunUntil(() => (window = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWhiteboardController>()) != null, "the board opened", 20000);
            session.RunUntil(() => window.GetComponentInChildren<VRMeeting.Whiteboard.WhiteboardBoardHelper>().GetAllLines().Count == 1, "its stroke", 20000);
            MeetingPlatformTests.Click(window, "ScaleBoardBtnClick");
            Assert.Equal(1f, window.transform.localScale.x, 3);
            MeetingPlatformTests.Click(window, "ScaleBoardBtnClick");
            Assert.Equal(2f, window.transform.localScale.x, 3);

            for (int boards = 2; boards <= 3; boards++)
            {
                // once made, the board is in the device's list of the user's boards
                int logged = session.LogLines().Count;
                MeetingPlatformTests.Click(panel, "CreateBtnClick");
                session.RunUntil(() => session.LogLines(logged).Any(line => line.Contains("OnGetSelfWhiteboardListSucc")), "board " + boards, 20000);
            }
            MeetingPlatformTests.Click(panel, "CreateBtnClick");
            Assert.True(session.Logged("Over maximum limit for the number of whiteboard: 3"), session.Trace());
            EngineHost.RunFrames(30);
            Assert.Equal(3, backend.GetWhiteboards(RoomToken).Count);
        }

        // The whiteboard window's save button saves the board as a picture, which the note device uploads into the
        // account's files.
        [Fact]
        public void WhiteboardSavedAsAPictureIsUploadedAsANote()
        {
            EnterRoomWithHeadset();
            MeetingPlatformTests.Click(CreateWhiteboard(), "SaveAsScreenshotBtnClick");
            session.RunUntil(() => backend.GetFiles("alice-id").Count > 0, "the note uploaded", 20000);
            Assert.Matches("^whiteboard_01.*[.]png$", Assert.Single(backend.GetFiles("alice-id")));
        }

        // The sync menu's drawing pen goes into the right hand and its option button opens the pen's options; a stroke
        // drawn with the trigger held is kept for the room on the backend and sent to the others; back in the room after leaving
        // it, the user's stroke is there again, and the options' button that erases my lines takes it off the room.
        [Fact]
        public void DrawingPenFromTheSyncMenuDrawsAStrokeKeptForTheRoom()
        {
            EnterRoomWithHeadset();
            int mark = PhotonNetwork.NetworkingClient.SentRpcs.Count;
            TakePenAndOptions();
            RightController.SetButtonPressed(ButtonId.TRIGGER, true);
            Move(new Vector3(0f, 1.2f, 0.5f), new Vector3(0.02f, 0.01f, 0f), 30, new Vector3(0.6f, 1.5f, 0.5f));
            RightController.SetButtonPressed(ButtonId.TRIGGER, false);
            session.RunUntil(() => backend.GetDrawLines(RoomToken).Count == 1, "the stroke kept", 20000);
            session.RunUntil(() => PhotonNetwork.NetworkingClient.SentRpcs.Skip(mark).Any(rpc => rpc.Value.Length > 2
                && Equals(rpc.Value[1], (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDraw3DSetData)), "the room not told of the stroke");

            SyncMenuAndDialogTests.LeaveRoom(session);
            session.JoinRoom("room-1", "pw");
            session.RunUntil(() => Draw3D.PDSDraw3DDevice.Instance.GetSelfLinesCount() == 1, "the stroke not there again", 2000);

            TakePenAndOptions();
            var options = UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.PDSDrawingOptionMenuController>();
            AppSession.Part<UnityEngine.UI.Button>(options, "clearMyLinesButton").onClick.Invoke();
            session.RunUntil(() => backend.GetDrawLines(RoomToken).Count == 0, "the stroke not erased", 20000);
            session.RunUntil(() => Draw3D.PDSDraw3DDevice.Instance.GetSelfLinesCount() == 0, "the stroke still shown", 2000);
        }

        // The sync menu's drawing pen taken into the right hand, and its options opened with its option button.
        private void TakePenAndOptions()
        {
            var pen = AppSession.Part<VRMeeting.SyncMenu.Tool.PDSDrawingPenButtonMenuController>(OpenSyncMenu(), "DrawingPen");
            SyncMenuAndDialogTests.PressWedge(pen);
            SyncMenuAndDialogTests.PressWedge(pen, "optionToolButton");
            EngineHost.RunFrames(5);
        }

        // With the sync menu's comment tool in the right hand, the trigger held makes a note that records what the user
        // says (the speech service recognises the line); let go, it stops; the next press publishes the note for the room. The
        // note's upload keeps its text as a file of the account; its edit opens the note's editor.
        [Fact]
        public void CommentToolRecordsWhatTheUserSaysAndPublishesIt()
        {
            EnterRoomWithHeadset();
            SyncMenuAndDialogTests.PressWedge(AppSession.Part<VRMeeting.SyncMenu.Tool.PDSCommentButtonMenuController>(OpenSyncMenu(), "Comment"));
            RecordNote("check the budget");
            session.RunUntil(() => backend.GetAnnotations(RoomToken).Count == 1, "the note published", 20000);
            Assert.Equal("check the budget", backend.GetAnnotations(RoomToken)[0]);

            var note = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.Tool.Annotation.PDSNewAnnotationMenuController>();
            // a hand on the published note's background shows its buttons; the hand gone, they hide a while later
            var background = AppSession.Part<HoverInteractable>(note.MenuView, "backgroundGo");
            var buttons = AppSession.Part<GameObject>(note.MenuView, "buttonsRoot");
            background.everySingleHandHoverEnterEvents.Invoke(Hand.RIGHT, new InputInfo());
            background.everySingleHandHoverStayEvents.Invoke(Hand.RIGHT, new InputInfo());
            Assert.True(buttons.activeSelf);
            background.everySingleHandHoverExitEvents.Invoke(Hand.RIGHT, new InputInfo());
            session.RunUntil(() => !buttons.activeSelf, "the note's buttons stay", 1000);
            MeetingPlatformTests.Click(note, "UploadBtnClick");
            session.RunUntil(() => backend.GetFiles("alice-id").Any(name => name.EndsWith(".txt")), "the note uploaded as a text file", 20000);
            session.RunUntil(() => PhotonNetwork.NetworkingClient.SentRpcs.Any(rpc => rpc.Value.Length > 2
                && Equals(rpc.Value[1], (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndUploadingAnnotationAsTxtFile)), "the room told the upload ended", 20000);
            MeetingPlatformTests.Click(note, "EditBtnClick");
            session.RunUntil(() => session.Logged("[PDSNewAnnotationEditorUiController][SetParentAnnotation][Leave]"), "the note's editor", 20000);
        }

        // The trigger held without a word said: the note gets no text and nothing is published.
        [Fact]
        public void NoteOfNoWordsIsNotPublished()
        {
            EnterRoomWithHeadset();
            SyncMenuAndDialogTests.PressWedge(AppSession.Part<VRMeeting.SyncMenu.Tool.PDSCommentButtonMenuController>(OpenSyncMenu(), "Comment"));
            RightController.SetButtonPressed(ButtonId.TRIGGER, true);
            EngineHost.RunFrames(60);
            RightController.SetButtonPressed(ButtonId.TRIGGER, false);
            EngineHost.RunFrames(10);
            Press(ButtonId.TRIGGER);
            EngineHost.RunFrames(60);
            Assert.Empty(backend.GetAnnotations(RoomToken));

            // the next note's words are published on that note alone
            RecordNote("ask finance for the numbers");
            session.RunUntil(() => backend.GetAnnotations(RoomToken).Count > 0, "the note published", 20000);
            EngineHost.RunFrames(300);
            Assert.Equal(new[] { "ask finance for the numbers" }, backend.GetAnnotations(RoomToken));
        }

        // The trigger held records a note of what the user says (the speech service recognises the line); let go, it stops; the
        // next press publishes it.
        private void RecordNote(string words)
        {
            backend.RecogniseSpeech(words);
            RightController.SetButtonPressed(ButtonId.TRIGGER, true);
            EngineHost.RunFrames(5);
            Microphone.Speak(1f);
            session.RunUntil(() => session.Logged("result : " + words), "the words recognised", 20000);
            RightController.SetButtonPressed(ButtonId.TRIGGER, false);
            EngineHost.RunFrames(10);
            Press(ButtonId.TRIGGER);
        }
    }
}
