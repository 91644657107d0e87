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
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using Xunit;

namespace Program.Tests
{
    // The content shared in the room (jobs 26-38): each test enters the room as the app does, then only does what
    // the user does there (the sync menu's buttons raise their events, the windows' buttons call their handlers).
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

        private static void Trigger<T>(T e) => EventBus.TriggerEvent(e);

        // Into the room: the app started with the account signed in on the platform, the lobby reached, and the room's ID and
        // password typed into the lobby's login menu; the app runs until the online room has created its devices.
        private void EnterRoom(string accountId = "alice-id", RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
        {
            session = AppSession.Boot(backend, accountId, "Alice", platform: platform);
            backend.AddRoom("room-1", "pw", accountId);
            session.EnterLobby();
            session.JoinRoom("room-1", "pw");
            EngineHost.RunFrames(30);
        }

        // What a view shows of its data.
        private static T Read<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
        }

        private string RoomToken => VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

        // Job 38: the room creates its meeting minutes device; the host's start button sets the room recording on the
        // backend and the device starts recording from the answer; the status read back counts down; the stop button ends it.
        [Fact]
        public void MeetingMinutesRecordingStartsAndStopsOnTheBackend()
        {
            EnterRoom();
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.MeetingMinutes.MeetingMinutesDevice>());
            int started = 0, stopped = 0;
            session.Listen<VRMeeting.Events.MeetingMinutes.MeetingMinutesStartToRecordEvent>(e => started++);
            session.Listen<VRMeeting.Events.MeetingMinutes.MeetingMinutesStopToRecordEvent>(e => stopped++);
            var statuses = new List<VRMeeting.Data.MeetingMinuteRoomStatusModelDb>();
            session.Listen<VRMeeting.Events.MeetingMinutes.MeetingMinutesReturnRecordingStatusEvent>(e => statuses.Add(e.status));

            Trigger(new VRMeeting.Events.MeetingMinutes.MeetingMinutesUiRequestStartRecordingEvent(30 * 60));
            session.RunUntil(() => started == 1, "recording started", 20000);
            Assert.True(backend.IsRecordingMinutes(RoomToken));
            EngineHost.RunFrames(120);
            Trigger(new VRMeeting.Events.MeetingMinutes.MeetingMinutesQueryRecordingStatusEvent());
            Assert.True(statuses.Last().isRecording);
            Assert.InRange(statuses.Last().remainingTime, 30 * 60 - 10, 30 * 60 - 1);

            Trigger(new VRMeeting.Events.MeetingMinutes.MeetingMinutesUiRequestStopRecordingEvent());
            session.RunUntil(() => stopped == 1, "recording stopped", 20000);
            Assert.False(backend.IsRecordingMinutes(RoomToken));
            Trigger(new VRMeeting.Events.MeetingMinutes.MeetingMinutesQueryRecordingStatusEvent());
            Assert.False(statuses.Last().isRecording);
        }

        // Job 34: creating a whiteboard makes it on the backend and opens its window; with the pen on, a stroke drawn while
        // the pen touches the board is sent to the room and saved on the board.
        [Fact]
        public void WhiteboardIsCreatedOnTheBackendAndAStrokeIsSavedAndSentToTheRoom()
        {
            EnterRoom();
            var sent = new List<string>();
            session.Listen<VRMeeting.Events.Whiteboard.WhiteboardAddLineEvent>(e => sent.Add(e.line.lineId));

            Trigger(new VRMeeting.Events.Whiteboard.WhiteboardCreateEvent(null, 1));
            VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWhiteboardController window = null;
            session.RunUntil(() => (window = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWhiteboardController>()) != null,
                "whiteboard window", 20000);
            long boardId = Assert.Single(backend.GetWhiteboards(RoomToken)).Key;

            Trigger(new VRMeeting.Events.Whiteboard.WhiteboardDrawingEnableEvent(boardId, Hand.RIGHT, true));
            Trigger(new VRMeeting.Events.Whiteboard.WhiteboardTouchEvent(boardId, true, Hand.RIGHT, true));
            var pen = UnityEngine.Object.FindObjectOfType<Draw3D.Draw3DPenVRMeetingControllerModel>(true);
            for (int i = 0; i < 20; i++)
            {
                pen.transform.position = window.transform.position + new Vector3(0.02f * i, 0.01f * i, 0f);
                EngineHost.RunFrame();
            }
            Trigger(new VRMeeting.Events.Whiteboard.WhiteboardTouchEvent(boardId, false, Hand.RIGHT, true));
            session.RunUntil(() => backend.GetWhiteboards(RoomToken)[boardId] == 1, "the stroke saved", 20000);
            Assert.Single(sent);
        }

        // Job 36: saving a whiteboard as a picture makes a note that the note device uploads into the account's storage.
        [Fact]
        public void WhiteboardSavedAsPictureIsUploadedAsANote()
        {
            EnterRoom();
            Trigger(new VRMeeting.Events.Whiteboard.WhiteboardCreateEvent(null, 1));
            VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWhiteboardController window = null;
            session.RunUntil(() => (window = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWhiteboardController>()) != null,
                "whiteboard window", 20000);
            int saved = 0;
            session.Listen<VRMeeting.Events.UI.UploadCompleteEvent>(e => saved++);

            window.OnSaveAsScreenshotBtnClick();
            session.RunUntil(() => saved == 1, "the note uploaded", 20000);
            string note = Assert.Single(backend.GetFiles("alice-id"));
            Assert.EndsWith(".png", note);
        }

        // Job 27: the room owner picks a visible group in the placed objects panel: the room's display group is saved on the
        // backend and sent to the room; another user's change that comes in is applied to the room.
        [Fact]
        public void DisplayGroupPickedInThePlacedObjectsPanelIsSavedAndOthersChangesApplied()
        {
            EnterRoom();
            var group1 = UnityEngine.Object.FindObjectsOfType<VRMeeting.PlacedObjects.GroupDropDownItem>(true)
                .Single(item => Read<int>(item, "groupIndex") == (int)VRMeeting.PlacedObjects.VisibleGroup.Group1);

            group1.OnVisibleGroupItemClicked();
            session.RunUntil(() => backend.GetDisplayGroup(RoomToken) == "Group1", "the display group saved", 20000);
            session.RunUntil(() => VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup == "Group1", "the room's display group");

            Trigger(new VRMeeting.PlacedObjects.VRMeetingMultiplayerChangeRoomDisplayGroupEvent("bob-id", "Group2"));
            Assert.Equal("Group2", VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup);
        }

        // Job 32: a model file opened from the file browser is placed in the room: its state is saved on the backend.
        [Fact]
        public void ModelFileOpenedIsPlacedAndSavedForTheRoom()
        {
            EnterRoom();
            var blob = new VRMeeting.Events.UI.FileOpUiEvents.FileBlobInfoData { filename = "duck.glb" };
            Trigger(new VRMeeting.Events.UI.Open3DModelFileEvent("duck.glb", "", blob, new Vector3(1, 0, 2), 1000, null, "alice-id/duck.glb", 4096));
            session.RunUntil(() => backend.GetModels(RoomToken).Count == 1, "the model saved", 20000);
            Assert.Contains("duck.glb", backend.GetModels(RoomToken)[0]);
        }

        // Job 33: with the annotation tool on, the trigger starts a new annotation that records what the user says; the speech
        // service's words make its content; stopping and publishing saves it on the backend for the room.
        [Fact]
        public void AnnotationIsRecordedFromSpeechAndPublished()
        {
            EnterRoom();
            VRMeeting.Events.SpeechToText.LocalStartSpeechToTextEventEx speech = null;
            session.Listen<VRMeeting.Events.SpeechToText.LocalStartSpeechToTextEventEx>(e => speech = e);

            Trigger(new VRMeeting.Events.Annotation.PDSCreateAnnotationToolEvent(Hand.RIGHT, true));
            Trigger(new VRMeeting.Events.PDS.UI.PDSShowOrCreateAnnotationEvent(Hand.RIGHT));
            Assert.NotNull(speech);
            speech.resultCb(new VRPrototype.VoiceRecognition.SpeechToTextService.SpeechToTextRecognizeResult
            {
                final = true,
                alternatives = new[] { new VRPrototype.VoiceRecognition.SpeechToTextService.SpeechToTextRecognitionAlternatives { text = "check the budget" } },
            });
            Trigger(new VRMeeting.Events.PDS.UI.PDSStopAnnotationRecordingEvent());
            Trigger(new VRMeeting.Events.PDS.UI.PDSAnnotationRequestPublishEvent());
            session.RunUntil(() => backend.GetAnnotations(RoomToken).Count == 1, "the annotation published", 20000);
            Assert.Contains("check the budget", backend.GetAnnotations(RoomToken)[0]);
        }

        // Job 35: the drawing pen's button opens the drawing option menu.
        [Fact]
        public void DrawingPenOptionsOpen()
        {
            EnterRoom();
            Trigger(new VRMeeting.Events.Draw3D.PDSDraw3DOptionMenuEnableEvent(true));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.PDSDrawingOptionMenuController>());
        }

        // Job 26: the file browser panel of the sync menu lists the files of the account's cloud storage.
        [Fact]
        public void FileBrowserListsTheAccountsFiles()
        {
            EnterRoom();
            backend.AddFile("alice-id", "spec.pdf", "document", 1000);
            backend.AddFile("alice-id", "photo.jpg", "image", 2000);
            Trigger(new VRMeeting.Events.PDS.UI.Panel.PDSOpenFileBrowserPanelEvent(Hand.RIGHT, null));
            var panel = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.Panel.PDSPanelFileBrowserController>();
            Assert.NotNull(panel);
            Func<string[]> listed = () => panel.GetComponentsInChildren<VRMeeting.PDS.UI.Panel.PDSPanelFileBrowserSingleFileController>()
                .Select(file => Read<VRMeeting.Events.UI.FileOpUiEvents.SingleFileData>(file, "data")).Where(data => data != null).Select(data => data.name).ToArray();
            session.RunUntil(() => listed().Length > 0, "the files listed", 20000);
            Assert.Equal(new[] { "spec.pdf", "photo.jpg" }, listed());
        }

        // Job 26: a file picked in the file browser opens in its content window: a PDF shows its first page (its pages as the file
        // service made them), a picture its own window; the next page button shows the second page; the publish
        // button shares the window with the room on the backend; a PDF the file service couldn't read gives the file request error.
        [Fact]
        public void FilesOpenInContentWindowsAPageTurnsAndAPublishSharesTheWindow()
        {
            EnterRoom();
            backend.AddFile("alice-id", "spec.pdf", "document", 1000, Picture(40, 60), Picture(60, 40));
            backend.AddFile("alice-id", "photo.jpg", "image", 2000, Picture(30, 20));
            backend.AddFile("alice-id", "broken.pdf", "document", 500);
            int fileErrors = 0;
            session.Listen<VRMeeting.Events.UI.FileRequestErrorEvent>(e => fileErrors++);

            var pdf = Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPdf, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPdfMenuController>(session, "spec.pdf", d => d.OnOpenBtnClick());
            var page = pdf.GetComponentInChildren<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPdf>(true);
            session.RunUntil(() => page.CurrentTexture != null, "the first page", 20000);
            Assert.Equal((2, 40), (pdf.TotalPage, page.CurrentTexture.width));
            var statusBar = pdf.GetComponent<VRMeeting.PDS.UI.PDSStatusBarForPdfWindowController>();
            statusBar.OnNextPageBtnClick();
            session.RunUntil(() => page.CurrentTexture != null && page.CurrentTexture.width == 60, "the second page", 20000);
            Assert.Equal(2, pdf.CurrentPage);

            statusBar.OnPublishBtnClick();
            session.RunUntil(() => pdf.IsPublished, "the window published", 20000);
            var shared = Assert.Single(backend.GetPublishedWindows(RoomToken));
            Assert.Equal("pdf", shared.Type);
            Assert.Contains("spec.pdf", shared.Data);

            var picture = Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPic, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPicMenuController>(session, "photo.jpg", d => d.OnOpenBtnClick());
            var shown = picture.GetComponentInChildren<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPic>(true);
            session.RunUntil(() => shown.CurrentTexture != null, "the picture", 20000);
            Assert.Equal(30, shown.CurrentTexture.width);

            Assert.Equal(0, fileErrors);
            Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPdf, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPdfMenuController>(session, "broken.pdf", d => d.OnOpenBtnClick());
            session.RunUntil(() => fileErrors > 0, "the file request error", 20000);
        }

        // Opens the file browser from the sync menu, picks the file of that name and presses the open button of its preview; the new
        // content window.
        internal static TWindow Open<TDisplayer, TWindow>(AppSession session, string name, Action<TDisplayer> open) where TDisplayer : Component where TWindow : Component
        {
            var before = UnityEngine.Object.FindObjectsOfType<TWindow>();
            Trigger(new VRMeeting.Events.PDS.UI.Panel.PDSOpenFileBrowserPanelEvent(Hand.RIGHT, null));
            var panel = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.Panel.PDSPanelFileBrowserController>();
            VRMeeting.PDS.UI.Panel.PDSPanelFileBrowserSingleFileController file = null;
            session.RunUntil(() => (file = panel.GetComponentsInChildren<VRMeeting.PDS.UI.Panel.PDSPanelFileBrowserSingleFileController>()
                .FirstOrDefault(f => AppSession.Part<TMPro.TextMeshProUGUI>(f, "filenameText").text == name)) != null, name + " listed", 20000);
            file.OnPressDown();
            file.OnPressUp();
            open(panel.GetComponentInChildren<TDisplayer>(true));
            return UnityEngine.Object.FindObjectsOfType<TWindow>().Except(before).SingleOrDefault();
        }

        // A picture of the given size, as the file service serves a picture or a PDF page.
        private static byte[] Picture(int width, int height)
        {
            return new Texture2D(width, height).EncodeToPNG();
        }

        // Job 28 (on a PC, whose web view plugin the app's web view sets up): the sync menu's web button opens the web panel
        // with the account's bookmarks from the backend; a bookmark opens its page in a web page window; the bookmark button
        // keeps a page typed into the window as a bookmark on the backend; a YouTube, a Vimeo link and the QQ player page
        // typed into the window load and go to their handlers.
        [Fact]
        public void WebPanelOpensABookmarkedPageABookmarkIsKeptAndVideoLinksGoToTheirHandlers()
        {
            backend.AddBookmark("alice-id", "Docs", "https://docs.example.com/");
            EnterRoom(platform: RuntimePlatform.WindowsPlayer);
            Trigger(new VRMeeting.Events.PDS.UI.Panel.PDSOpenWebBrowserPanelEvent(Hand.RIGHT, null));
            VRMeeting.PDS.UI.Panel.PDSPanelWebBrowserBookmarkBtnController bookmark = null;
            session.RunUntil(() => (bookmark = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.Panel.PDSPanelWebBrowserBookmarkBtnController>()) != null,
                "the bookmarks listed", 20000);
            bookmark.OnBtnClick(Hand.RIGHT, null);
            var window = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWebPageMenuController>();
            var webView = window.GetComponentInChildren<SelteRen.WebView>(true);
            session.RunUntil(() => webView.GetNowUrl() == "https://docs.example.com/", "the bookmarked page", 2000);
            window.SetURL("https://news.example.com/");
            session.RunUntil(() => webView.GetNowUrl() == "https://news.example.com/", "the typed page", 2000);
            window.OnBookmarkClick();
            session.RunUntil(() => backend.GetBookmarks("alice-id").Count == 2, "the bookmark kept", 20000);
            Assert.Equal("https://news.example.com/", backend.GetBookmarks("alice-id")[1]);

            var links = new Dictionary<string, Type>
            {
                { "https://www.youtube.com/watch?v=dQw4w9WgXcQ", typeof(SelteRen.YoutubeWebViewActionHandler) },
                { "https://vimeo.com/76979871", typeof(SelteRen.VimeoWebViewActionHandler) },
                { "https://player.example.com/file/qqV2.html?vid=x0033", typeof(SelteRen.QQVideoWebViewActionHandler) },
            };
            foreach (var link in links)
            {
                window.SetURL(link.Key);
                session.RunUntil(() => webView.CurrentSetUrl == link.Key, link.Key, 2000);
                Assert.IsType(link.Value, webView.GetActionHandler());
            }

        }
    }
}
