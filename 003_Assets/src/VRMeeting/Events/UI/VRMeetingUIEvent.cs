/*
 * Defines the payload classes that UI code raises and handles as events: opening and closing
 * message dialogs, their button and checkbox clicks, language and menu focus changes, and file
 * open, share, upload and clear-room lifecycles. It also covers PPT HLS paging, hand grab and drag
 * input, and the login, legal and settings screens. Each class only carries data: the sender fills
 * it, either through a constructor into readonly fields or through public fields, and the handler
 * reads it back, so no instance shares state with another. The only logic is in the Viverse dialog
 * event, which builds its fields from a ViverseHomeDialog by mapping its dialog type to a button
 * layout, and in the null guard of IsConfirmOnly. Many classes have no fields at all, so the event
 * type itself is the whole message.
 */
using System;
using UnityEngine;
using CommonComponent;
using VRMeeting.Menu;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.Dialog;
using VerseHomeUI;

namespace VRMeeting.Events.UI
{
    /// Common message menu START
    [Serializable]
    public class OpenCommonMessageMenuEvent
    {
        /// <summary>
        /// Chooses the button layout of the dialog; the Viverse event below maps its own dialog
        /// types onto OnlyConfirm, ConfirmCancel or NoneBtn of this same enum.
        /// </summary>
        public CommonMessageDlgCanvasController.DlgType DlgType;
        /// <summary>
        /// Names the action the dialog stands for; both constructors fall back to DlgGoal.None when
        /// the caller gives none, and the close events take the same enum.
        /// </summary>
        public CommonMessageDlgCanvasController.DlgGoal DlgGoal;
        /// <summary>
        /// Kept apart from DlgType: neither constructor derives one from the other, so the caller
        /// sets both, and this one defaults to DialogType.Confirm.
        /// </summary>
        public VRMeetingDialogManager.DialogType DialogOptionType;

        public string Title;
        public string Message;
        /// <summary>
        /// Text key for the body, stored unchanged next to Message; the constructors do no lookup,
        /// so both reach the handler exactly as given.
        /// </summary>
        public string MessageKey;
        /// <summary>
        /// When omitted, both constructors put in the same pair of fixed default keys for the
        /// confirm and cancel buttons.
        /// </summary>
        public string ConfirmButtonTextKey;
        public string CancelButtonTextKey;
        /// <summary>
        /// Null from the first constructor and set only by the second, so a non-null value means
        /// the event was built for a given MenuController.
        /// </summary>
        public MenuController vrMenu;
        /// <summary>
        /// Untyped argument for the goal, which a handler has to cast back to its real type; only
        /// the first constructor accepts it and the second stores null.
        /// </summary>
        public object goalArgus;

        /// <summary>
        /// 顯示訊息對話框(非VR用), 傳入固定的對話框類型列舉與訊息內容
        /// </summary>
        /// <param name="title">標題</param>
        /// <param name="message">訊息(若message不爲空則使用message)</param>
        /// <param name="messageKey">訊息內文key </param>
        /// <param name="nowDlgType">對話框類型</param>
        /// <param name="nowDlgGoal">行爲目標</param>
        /// <param name="nowDialogOptionType">對話框(confirm/confirm+cancel/confirm+cancel+checkbox)</param>
        /// <param name="confirmButtonTextKey">確認按鈕text key</param>
        /// <param name="cancelButtonTextKey">取消按鈕text key</param>
        /// <param name="goalArgus">行爲目標參數</param>
        public OpenCommonMessageMenuEvent(string title, string message, string messageKey, CommonMessageDlgCanvasController.DlgType nowDlgType, CommonMessageDlgCanvasController.DlgGoal nowDlgGoal = CommonMessageDlgCanvasController.DlgGoal.None, VRMeetingDialogManager.DialogType nowDialogOptionType = VRMeetingDialogManager.DialogType.Confirm, string confirmButtonTextKey = "STRING_Viewer_MessageMenu_Btn_Confirm", string cancelButtonTextKey = "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel", object goalArgus = null)
        {
            // Every field is copied as given; a call with only title, message, key and type leaves
            // DlgGoal at None, DialogOptionType at Confirm, goalArgus null and the two button keys
            // at their defaults.
            Title = title;
            Message = message;
            DlgType = nowDlgType;
            MessageKey = messageKey;
            DlgGoal = nowDlgGoal;
            DialogOptionType = nowDialogOptionType;
            ConfirmButtonTextKey = confirmButtonTextKey;
            CancelButtonTextKey = cancelButtonTextKey;
            this.goalArgus = goalArgus;
            // The explicit null marks an event with no target menu; the second constructor is the
            // only one that sets a menu.
            vrMenu = null;
        }

        /// <summary>
        /// 對話框選項(顯示用的MENU不同) - 標準對話框
        /// </summary>
        /// <param name="vrMenu">對話框</param>
        /// <param name="title">標題</param>
        /// <param name="message">訊息(若message不爲空則使用message)</param>
        /// <param name="messageKey">訊息內文key</param>
        /// <param name="nowDlgType">對話框類型</param>
        /// <param name="nowDlgGoal">行爲目標</param>
        /// <param name="nowDialogOptionType">對話框(confirm/confirm+cancel/confirm+cancel+checkbox)</param>
        /// <param name="confirmButtonTextKey">確認按鈕text key</param>
        /// <param name="cancelButtonTextKey">取消按鈕text key</param>
        public OpenCommonMessageMenuEvent(MenuController vrMenu, string title, string message, string messageKey, CommonMessageDlgCanvasController.DlgType nowDlgType, CommonMessageDlgCanvasController.DlgGoal nowDlgGoal = CommonMessageDlgCanvasController.DlgGoal.None, VRMeetingDialogManager.DialogType nowDialogOptionType = VRMeetingDialogManager.DialogType.Confirm, string confirmButtonTextKey = "STRING_Viewer_MessageMenu_Btn_Confirm", string cancelButtonTextKey = "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel")
        {
            // Takes the same values as the first constructor plus the target menu, but has no
            // goalArgus parameter.
            this.vrMenu = vrMenu;
            Title = title;
            Message = message;
            DlgType = nowDlgType;
            MessageKey = messageKey;
            DlgGoal = nowDlgGoal;
            DialogOptionType = nowDialogOptionType;
            ConfirmButtonTextKey = confirmButtonTextKey;
            CancelButtonTextKey = cancelButtonTextKey;
            // No parameter feeds goalArgus here; a sender that needs both a menu and a goal
            // argument must set the public field after construction.
            goalArgus = null;
        }
    }

    [Serializable]
    public class OpenViverseViewerCommonMenuEvent
    {
        public CommonMessageDlgCanvasController.DlgType DlgType;
        public CommonMessageDlgCanvasController.DlgGoal DlgGoal;
        public VRMeetingDialogManager.DialogType DialogOptionType;

        public string Title;
        public string Message;
        public string MessageKey;
        public string ConfirmButtonTextKey;
        public string CancelButtonTextKey;
        /// <summary>
        /// The dialog that every other field of this event is read from; the constructor copies its
        /// values once, so later changes to the dialog do not reach an event already built.
        /// </summary>
        public ViverseHomeDialog vrMenu;

        /// <summary>
        /// 對話框選項 - Viverse viewer
        /// </summary>
        /// <param name="vrMenu">對話框</param>
        public OpenViverseViewerCommonMenuEvent(ViverseHomeDialog vrMenu)
        {
            this.vrMenu = vrMenu;

            // With a null dialog nothing else is set: the three enums keep their zero values and
            // the five strings stay null, which DumpEvent shows as empty text.
            if (this.vrMenu != null)
            {
                // A Viverse dialog passes no goal, so for any non-null dialog the goal is None.
                DlgGoal = CommonMessageDlgCanvasController.DlgGoal.None;

                // The full Viverse type is kept here, checkbox variants included, even though
                // DlgType below drops the checkbox detail.
                DialogOptionType = vrMenu.DialogType;

                // Maps the Viverse type to a button layout: ViverseConfirm and
                // ViverseConfirmWithCheckBox give OnlyConfirm, ViverseConfirmCancel and
                // ViverseConfirmCancelWithCheckBoxOption give ConfirmCancel, and any other type,
                // plain Confirm included, falls through to NoneBtn.
                if (vrMenu.DialogType == VRMeetingDialogManager.DialogType.ViverseConfirm || vrMenu.DialogType == VRMeetingDialogManager.DialogType.ViverseConfirmWithCheckBox)
                    DlgType = CommonMessageDlgCanvasController.DlgType.OnlyConfirm;
                else if (vrMenu.DialogType == VRMeetingDialogManager.DialogType.ViverseConfirmCancel || vrMenu.DialogType == VRMeetingDialogManager.DialogType.ViverseConfirmCancelWithCheckBoxOption)
                    DlgType = CommonMessageDlgCanvasController.DlgType.ConfirmCancel;
                else
                    DlgType = CommonMessageDlgCanvasController.DlgType.NoneBtn;

                // 標準對話框部分
                Title = vrMenu.GetTitleText();

                // Title and Message hold the texts the dialog returns at this moment, not keys, so
                // they are already resolved when the event is raised.
                Message = vrMenu.GetContentText();

                // The keys are copied as well: contentKey becomes MessageKey, nextKey the confirm
                // key and skipKey the cancel key.
                MessageKey = vrMenu.contentKey;
                ConfirmButtonTextKey = vrMenu.nextKey;
                CancelButtonTextKey = vrMenu.skipKey;
            }
        }

        /// <summary>
        /// Logs the three enums on one line and the five strings on a second; a null string
        /// interpolates as empty text, so an event built from a null dialog still logs without
        /// error.
        /// </summary>
        public void DumpEvent()
        {
            Debug.Log($"[OpenViverseViewerCommonMenuEvent::DumpEvent] DlgType:{DlgType}, DlgGoal:{DlgGoal}, DialogOptionType:{DialogOptionType}");

            Debug.Log ($"[OpenViverseViewerCommonMenuEvent::DumpEvent] Title:{Title}, Message:{Message}, " + 
                $"MessageKey:{MessageKey}, ConfirmButtonTextKey:{ConfirmButtonTextKey}, CancelButtonTextKey:{CancelButtonTextKey}");
        }
    }

    [Serializable]
    public class CloseCommonMessageMenuEvent
    {
        /// <summary>
        /// Goal to close by; only the first constructor takes it, and the menu constructor forces
        /// None.
        /// </summary>
        public CommonMessageDlgCanvasController.DlgGoal DlgGoal;
        public MenuController vrMenu;

        /// <summary>
        /// 關閉訊息對話框(非VR用), 手動手動傳入要關閉的對話框goal type
        /// </summary>
        /// <param name="nowDlgGoal">行爲目標</param>
        public CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal nowDlgGoal = CommonMessageDlgCanvasController.DlgGoal.None)
        {
            // A call with no argument closes by DlgGoal.None and names no menu.
            DlgGoal = nowDlgGoal;
            vrMenu = null;
        }

        /// <summary>
        /// 關閉訊息對話框, 手動關閉對話框
        /// </summary>
        /// <param name="vrMenu">對話框</param>
        public CloseCommonMessageMenuEvent(MenuController vrMenu)
        {
            // Closing a given menu forces DlgGoal.None, so no constructor sets both a non-None
            // goal and a menu.
            DlgGoal = CommonMessageDlgCanvasController.DlgGoal.None;
            this.vrMenu = vrMenu;
        }
    }

    [Serializable]
    public class CloseViverseViewerCommonMenuEvent
    {
        /// <summary>
        /// Mirrors CloseCommonMessageMenuEvent for ViverseHomeDialog targets: the first constructor
        /// gives a goal and a null dialog, the second a dialog with DlgGoal.None.
        /// </summary>
        public CommonMessageDlgCanvasController.DlgGoal DlgGoal;
        public ViverseHomeDialog vrMenu;

        /// <summary>
        /// 關閉訊息對話框(非VR用), 手動手動傳入要關閉的對話框goal type
        /// </summary>
        /// <param name="nowDlgGoal">行爲目標</param>
        public CloseViverseViewerCommonMenuEvent(CommonMessageDlgCanvasController.DlgGoal nowDlgGoal = CommonMessageDlgCanvasController.DlgGoal.None)
        {
            DlgGoal = nowDlgGoal;
            vrMenu = null;
        }

        /// <summary>
        /// 關閉訊息對話框, 手動關閉對話框 : Viverse viewer
        /// </summary>
        /// <param name="vrMenu">對話框</param>
        public CloseViverseViewerCommonMenuEvent(ViverseHomeDialog vrMenu)
        {
            DlgGoal = CommonMessageDlgCanvasController.DlgGoal.None;
            this.vrMenu = vrMenu;
        }
    }

    [Serializable]
    public class CommonConfirmMenuClickedEvent
    {
        /// <summary>
        /// The dialog canvas whose confirm button was clicked; it may be null, which IsConfirmOnly
        /// allows for.
        /// </summary>
        public CommonMessageDlgCanvasController menuController;

        public bool IsConfirmOnly
        {
            get
            {
                // Without a controller the property returns false instead of throwing, so it reads
                // the same as a dialog that also has a cancel button.
                if (menuController == null) return false;

                return menuController.IsConfirmOnly;
            }
        }

        public CommonConfirmMenuClickedEvent(CommonMessageDlgCanvasController nowMenu)
        {
            menuController = nowMenu;
        }
    }

    [Serializable]
    public class CommonCancelMenuClickedEvent
    {
        /// <summary>
        /// Canvas whose cancel button was clicked; the event carries nothing else.
        /// </summary>
        public CommonMessageDlgCanvasController menuController;

        public CommonCancelMenuClickedEvent(CommonMessageDlgCanvasController nowMenu)
        {
            menuController = nowMenu;
        }
    }

    [Serializable]
    public class CommonCheckBoxSelectedEvent
    {
        public CommonMessageDlgCanvasController menuController;

        /// <summary>
        /// New checkbox state as reported by the sender, paired with the canvas it belongs to.
        /// </summary>
        public bool isChecked;

        public CommonCheckBoxSelectedEvent(CommonMessageDlgCanvasController nowMenu, bool isChecked)
        {
            menuController = nowMenu;
            this.isChecked = isChecked;
        }
    }
    /// Common message menu END

    [Serializable]
    public class LanguageSelectEvent
    {
        /// <summary>
        /// Language code as passed in; no check or normalization is done.
        /// </summary>
        public string langCode;

        public LanguageSelectEvent(string langCode)
        {
            this.langCode = langCode;
        }
    }

    [Serializable]
    public class LanguageChangeEvent
    {
        /// <summary>
        /// Same payload as LanguageSelectEvent but a distinct type, so the choice and the change
        /// can be handled apart.
        /// </summary>
        public string langCode;

        public LanguageChangeEvent(string langCode)
        {
            this.langCode = langCode;
        }
    }

    [Serializable]
    public class MenuFocusEvent
    {
        /// <summary>
        /// Readonly, so the menu name is fixed once the event is built.
        /// </summary>
        public readonly string menuName;

        public MenuFocusEvent(string menuName)
        {
            this.menuName = menuName;
        }
    }

    [Serializable]
    public class MenuLeaveFocusEvent
    {
        public readonly string menuName;

        public MenuLeaveFocusEvent(string menuName)
        {
            this.menuName = menuName;
        }
    }
    
    /// <summary>
    /// Adds no fields; being a subclass it also matches a handler that tests with is
    /// MenuFocusEvent, while a handler keyed on the exact type sees only overlay focus.
    /// </summary>
    [Serializable]
    public class OverlayMenuFocusEvent : MenuFocusEvent 
    {
        public OverlayMenuFocusEvent(string menuName) : base(menuName)
        {
        }
    }
    
    /// <summary>
    /// Leave-focus counterpart of the overlay subclass above, with the same effect on type tests
    /// against MenuLeaveFocusEvent.
    /// </summary>
    [Serializable]
    public class OverlayMenuLeaveFocusEvent : MenuLeaveFocusEvent
    {
        public OverlayMenuLeaveFocusEvent(string menuName) : base(menuName)
        {
        }
    }

    [Serializable]
    public class OpenPictureFileEvent {
        /// <summary>
        /// No constructor: the sender sets the public fields, and any field left unset stays null.
        /// </summary>
        public string filename;
        public string underFolder;
        /// <summary>
        /// Blob info of the picture, the same type the picture share and PDF open events carry.
        /// </summary>
        public FileOpUiEvents.FileBlobInfoData fileBlobInfoData;
    }

    [Serializable]
    public class OpenMovieFileEvent {
        public string filename;
        public string underFolder;
    }

    [Serializable]
    public class OpenPptFileEvent
    {
        public string filename;
        public string underFolder;
    }

    /// <summary>
    /// Four constructors cover every mix of message and file type; any part not given becomes null
    /// or FileType.Unknown.
    /// </summary>
    public class OpenFileRequestEvent
    {
        public readonly string msg;
        public readonly FileType fileType;

        public OpenFileRequestEvent()
        {
            msg = null;
            fileType = FileType.Unknown;
        }
        
        public OpenFileRequestEvent(string msg)
        {
            this.msg = msg;
            fileType = FileType.Unknown;
        }
        
        public OpenFileRequestEvent(FileType fileType)
        {
            msg = null;
            this.fileType = fileType;
        }

        public OpenFileRequestEvent(string msg, FileType fileType)
        {
            this.msg = msg;
            this.fileType = fileType;
        }
    }
    
    public class OpenFileCompleteEvent
    {
        public readonly FileType fileType;
        
        /// <summary>
        /// FileType.Unknown when the caller gives none.
        /// </summary>
        public OpenFileCompleteEvent(FileType fileType = FileType.Unknown)
        {
            this.fileType = fileType;
        }
    }

    public class UploadErrorEvent
    {
        /// <summary>
        /// The upload start, complete and error events each carry only an optional message, null by
        /// default.
        /// </summary>
        public readonly string msg;

        public UploadErrorEvent(string msg = null)
        {
            this.msg = msg;
        }
    }
   
    public class UploadStartEvent
    {
        public readonly string msg;

        public UploadStartEvent(string msg = null)
        {
            this.msg = msg;
        }
    }
    
    public class UploadCompleteEvent
    {
        public readonly string msg;

        public UploadCompleteEvent(string msg = null)
        {
            this.msg = msg;
        }
    }
    
    public class WaitForRequestEvent
    {
        public readonly string msg;
        /// <summary>
        /// The true initializer never survives: the only constructor always assigns startWaiting
        /// from its required argument.
        /// </summary>
        public readonly bool startWaiting = true;

        public WaitForRequestEvent(bool startWaiting, string msg = null)
        {
            this.startWaiting = startWaiting;
            this.msg = msg;
        }
    }
    
    /// <summary>
    /// Request, complete and error events for clearing the room; each carries just an optional
    /// message, null by default.
    /// </summary>
    public class ClearRoomRequestEvent
    {
        public readonly string msg;

        public ClearRoomRequestEvent(string msg = null)
        {
            this.msg = msg;
        }
    }
    
    public class ClearRoomCompleteEvent
    {
        public readonly string msg;

        public ClearRoomCompleteEvent(string msg = null)
        {
            this.msg = msg;
        }
    }
    
    public class ClearRoomRequestErrorEvent
    {
        public readonly string msg;

        public ClearRoomRequestErrorEvent(string msg = null)
        {
            this.msg = msg;
        }
    }
    
    /// <summary>
    /// Same request, complete and error pattern for closing a file, with a message that defaults to
    /// null.
    /// </summary>
    public class CloseFileRequestEvent
    {
        public readonly string msg;

        public CloseFileRequestEvent(string msg = null)
        {
            this.msg = msg;
        }
    }
    
    public class CloseFileCompleteEvent
    {
        public readonly string msg;

        public CloseFileCompleteEvent(string msg = null)
        {
            this.msg = msg;
        }
    }
    
    public class CloseFileRequestErrorEvent
    {
        public readonly string msg;

        public CloseFileRequestErrorEvent(string msg = null)
        {
            this.msg = msg;
        }
    }
    
    /// <summary>
    /// BootUp畫面的圖片更新標籤
    /// </summary>
    public class ShowBootUpScreenImageEvent
    {
        /// <summary>
        /// Texture to show on the boot-up screen; public and not readonly, so it can be swapped
        /// after construction.
        /// </summary>
        public Texture2D tex;

        public ShowBootUpScreenImageEvent(Texture2D tex)
        {
            this.tex = tex;
        }
    }
    
    public class ShareFileEvent
    {
        /// <summary>
        /// Unknown by default, like the other file-type events in this file.
        /// </summary>
        public readonly FileType fileType;

        public ShareFileEvent(FileType fileType = FileType.Unknown)
        {
            this.fileType = fileType;
        }
    }

    public class ScreenPreShareEvent
    {
        /// <summary>
        /// Both values are required by the constructor; there are no defaults.
        /// </summary>
        public readonly string filename;
        public readonly string underFolder;

        public ScreenPreShareEvent(string filename, string underFolder)
        {
            this.filename = filename;
            this.underFolder = underFolder;
        }
    }
    
    public class RenderFirstFrameEvent
    {
        public readonly FileType fileType;
        
        public RenderFirstFrameEvent(FileType fileType = FileType.Unknown)
        {
            this.fileType = fileType;
        }
    }

    /// <summary>
    /// Marker events with no fields: raising the type is the whole message.
    /// </summary>
    public class ShareFileRequestEvent
    {
    }
   
    public class ShareFileCompleteEvent
    {
    }

    public class UnShareFileEvent
    {
        public readonly FileType fileType;
        
        public UnShareFileEvent(FileType fileType = FileType.Unknown)
        {
            this.fileType = fileType;
        }
    }
    
    /// <summary>
    /// The file list request and its two outcomes are marker types with no payload.
    /// </summary>
    public class FileListRequestEvent
    {
    }
    
    public class FileListRequestCompleteEvent
    {
    }
    
    public class FileListRequestErrorEvent
    {
    }

    public class FileRequestErrorEvent
    {
        public readonly string msg;

        /// <summary>
        /// Unlike the upload and clear-room events, the default here is empty text rather than
        /// null, so a handler testing msg == null does not detect an omitted message.
        /// </summary>
        public FileRequestErrorEvent(string msg = "")
        {
            this.msg = msg;
        }
    }
    
    /// <summary>
    /// PDF status request, completion and error are fieldless markers.
    /// </summary>
    public class UpdatePdfStatusRequestEvent
    {
    }
    
    public class UpdatePdfStatusRequestCompleteEvent
    {
    }
    
    public class UpdatePdfStatusRequestErrorEvent
    {
    }
    
    /// <summary>
    /// Save-presenter request, completion and error are fieldless markers.
    /// </summary>
    public class SavePresenterRequestEvent
    {
    }
    
    public class SavePresenterRequestCompleteEvent
    {
    }
    
    public class SavePresenterRequestErrorEvent
    {
    }

    /// <summary>
    /// open file 的共用介面
    /// </summary>
    public class FileBrowserOpenCommandEvent
    {

    }

    /// <summary>
    /// 開啟圖片顯示在大螢幕
    /// </summary>
    [Serializable]
    public class SharePictureFileEvent
    {
        public string filename;
        public string underFolder;
        public Texture texture;
        /// <summary>
        /// Target screen; left unset it stays 0, as do the other fields' defaults of null.
        /// </summary>
        public int screenIndex;
        public FileOpUiEvents.FileBlobInfoData blobInfoData;
    }

    /// <summary>
    /// 開啟影片顯示在大螢幕
    /// </summary>
    [Serializable]
    public class ShareMovieFileEvent
    {
        /// <summary>
        /// Screen index defaults to 0 when the sender does not set it.
        /// </summary>
        public int screenIndex;
        public string filename;
        public Texture texture;
    }

    [SerializeField]
    public class SharePdfFileEvent
    {
        public string filename;
        public Texture texture;
        public int pageIndex;
        public string underFolder;
        public float moveX;
        public float moveY;
        /// <summary>
        /// Left unset, scale is 0f, not 1, and moveX, moveY, pageIndex and screenIndex are 0; a
        /// sender has to fill every field it needs.
        /// </summary>
        public float scale;
        public int screenIndex;
    }

    [Serializable]
    public class UnsharePdfFileEvent
    {
        public int screenIndex;
        /// <summary>
        /// Screen index 0 when the caller passes none.
        /// </summary>
        public UnsharePdfFileEvent(int inScreenIndex = 0)
        {
            this.screenIndex = inScreenIndex;
        }
    }

    [Serializable]
    public class SharePptRtspEvent
    {
        public string filename;
        public Texture texture;
        /// <summary>
        /// Stream address for the slides, stored as given with the name and texture.
        /// </summary>
        public string rtspUrl;
    }

    /// <summary>
    /// 開啟投影片顯示在大螢幕
    /// </summary>
    [Serializable]
    public class SharePptFileEvent
    {
        public string filename;
        public Texture texture;
        public int pageIndex;
    }

    public class PptHlsEvent
    {
        /// <summary>
        /// The HLS data is held readonly; SharePptHlsEvent and PlayPptHlsEvent add nothing, so only
        /// their type tells sharing from playing.
        /// </summary>
        public readonly PptHlsData PptHlsDetailData;

        public PptHlsEvent(PptHlsData inPptHlsData)
        {
            this.PptHlsDetailData = inPptHlsData;
        }
    }

    public class SharePptHlsEvent : PptHlsEvent
    {
        public SharePptHlsEvent(PptHlsData inPptHlsData) : base(inPptHlsData) { }
    }

    [Serializable]
    public class PlayPptHlsEvent : PptHlsEvent
    {
        public PlayPptHlsEvent(PptHlsData inPptHlsData) : base(inPptHlsData) { }
    }

    [Serializable]
    public class ChangePagePptHlsEvent
    {
        public readonly int screenIndex;
        public readonly int PageIndex;
        /// <summary>
        /// Seek position is a double and the page-change duration a float, both stored as given;
        /// screenIndex selects which screen changes page.
        /// </summary>
        public readonly double PlayerSeekPosition;
        public readonly float CurrentAndChangePageDuration;

        public ChangePagePptHlsEvent(int screenIndex, int inPageIndex, double inPlayerSeekPosition, float inCurrentAndChangePageDuration)
        {
            this.screenIndex = screenIndex;
            this.PageIndex = inPageIndex;
            this.PlayerSeekPosition = inPlayerSeekPosition;
            this.CurrentAndChangePageDuration = inCurrentAndChangePageDuration;
        }
    }

    [Serializable]
    public class UnsharePptHlsEvent
    {
        /// <summary>
        /// Screen to unshare; unlike UnsharePdfFileEvent there is no default, so the caller must
        /// pass it.
        /// </summary>
        public int screenIndex;
        public UnsharePptHlsEvent(int screenIndex)
        {
            this.screenIndex = screenIndex;
        }
    }

    /// <summary>
    /// Fieldless request event.
    /// </summary>
    public class RequestPptPageEvent
    {
        
    }

    public class SpecificScreenSharingMenuSpawnEvent
    {
        /// <summary>
        /// Id of the screen whose sharing menu is spawned, fixed at construction.
        /// </summary>
        public readonly int screenId;

        public SpecificScreenSharingMenuSpawnEvent(int screenId)
        {
            this.screenId = screenId;
        }
    }
    
    /// <summary>
    /// 切換成畫筆
    /// </summary>
    [Serializable]
    public class SelectDrawingColorEvent
    {
        public readonly Color color;

        /// <summary>
        /// The button that picked the color travels with the color itself.
        /// </summary>
        public readonly VRMeetingButtonController controller;

        public SelectDrawingColorEvent(Color color, VRMeetingButtonController controller)
        {
            this.color = color;
            this.controller = controller;
        }
    }
    
    public class IsPresenterMeOnBigScreenEvent
    {
        /// <summary>
        /// Public and writable, not readonly like most flags in this file.
        /// </summary>
        public bool isPresenterMe;

        public IsPresenterMeOnBigScreenEvent(bool isPresenterMe)
        {
            this.isPresenterMe = isPresenterMe;
        }
    }
    
    public class RequestIsPresenterMeOnBigScreenEvent
    {
        
    }

    /// <summary>
    /// PDF and PPT status completion are fieldless markers.
    /// </summary>
    public class PdfStatusCompleteEvent
    {
    }

    public class PptStatusCompleteEvent
    {
    }
    
    public class IsBuferingEvent
    {
        public readonly string msg;
        public readonly bool isBuffering = true;

        /// <summary>
        /// The constructor always overwrites the true initializer with its argument.
        /// </summary>
        public IsBuferingEvent(bool isBuffering)
        {
            this.isBuffering = isBuffering;
        }
    }

    /// <summary>
    /// 3D Model檔案開啟對話框事件類別
    /// </summary>
    public class Open3DModelFileEvent
    {
        public readonly string filename;

        public readonly string underFolder;

        public readonly FileOpUiEvents.FileBlobInfoData blobData;

        /// <summary>
        /// s3Key and fileSize hold empty text and 0 when the caller omits them.
        /// </summary>
        public readonly string s3Key;

        public readonly long fileSize;

        /// <summary>
        /// Where the model should appear, as given by the sender.
        /// </summary>
        public readonly Vector3 modelPosition;

        /// <summary>
        /// for local file - last modified time stamp in make file
        /// </summary>
        public readonly long lastWriteTimeStamp;

        /// <summary>
        /// 2019/05/15 防止連續點開3D Model檔案，加入Loading界面
        /// </summary>
        public GameObject loadingBoardMenu;

        /// <summary>
        /// Only loadingBoardMenu, inS3Key and inFileSize are optional, defaulting to null, empty
        /// text and 0; the other five values are required.
        /// </summary>
        public Open3DModelFileEvent(string fileName, string underFolder, FileOpUiEvents.FileBlobInfoData inBlobData, Vector3 modelPosition, long lastWriteTimeStamp, GameObject loadingBoardMenu = null, string inS3Key = "", long inFileSize = 0)
        {
            this.filename = fileName;
            this.underFolder = underFolder;
            this.blobData = inBlobData;
            this.modelPosition = modelPosition;
            this.lastWriteTimeStamp = lastWriteTimeStamp;
            this.loadingBoardMenu = loadingBoardMenu;//2019/05/15 防止連續點開3D Model檔案，加入Loading界面
            this.s3Key = inS3Key;
            this.fileSize = inFileSize;
        }
    }

    [Serializable]
    public class OpenModelMenuEvent
    {
        /// <summary>
        /// Owner name stored as given, together with the model object itself.
        /// </summary>
        public readonly string modelControlOwner;
        public readonly GameObject currentModel;

        /// <summary>
        /// original 3D model( not clone)
        /// </summary>
        public readonly bool isOriginalModel;

        /// <summary>
        /// Scale factor passed through unchanged.
        /// </summary>
        public readonly float scaleFactor;

        /// <summary>
        /// last file open type
        /// </summary>
        public readonly FileType fileType;

        public OpenModelMenuEvent(string modelControlOwner, GameObject currentModel, bool isOriginalModel, float scaleFactor, FileType fileType)
        {
            this.modelControlOwner = modelControlOwner;
            this.currentModel = currentModel;
            this.isOriginalModel = isOriginalModel;
            this.scaleFactor = scaleFactor;
            this.fileType = fileType;
        }
    }

    public class ReopenModelMenuEvent
    {
        /// <summary>
        /// File name and folder to reopen the model menu for, both required.
        /// </summary>
        public readonly string filename;

        public readonly string underFolder;

        public ReopenModelMenuEvent(string filename, string underFolder)
        {
            this.filename = filename;
            this.underFolder = underFolder;
        }
    }

    /// <summary>
    /// Fieldless marker event.
    /// </summary>
    public class HandMenuOccupiedEvent
    {
    }

    /// <summary>
    /// 捏合UI(Prefab實境menu/demonstration menu...等)事件類別
    /// </summary>
    public class GrabMenuStartEvent
    {
        /// <summary>
        /// The hand that grabbed; GrabMenuEndEvent below carries the same field for the release.
        /// </summary>
        public readonly Hand hand;

        public GrabMenuStartEvent(Hand hand)
        {
            this.hand = hand;
        }
    }

    /// <summary>
    /// 放開UI(Prefab實境menu/demonstration menu...等)事件類別
    /// </summary>
    public class GrabMenuEndEvent
    {
        public readonly Hand hand;

        public GrabMenuEndEvent(Hand hand)
        {
            this.hand = hand;
        }
    }

    /// <summary>
    /// 3D Model縮放事件類別
    /// </summary>
    public class GenieTabletScaledEvent
    {
        /// <summary>
        /// Scale as a Vector3, so each axis can differ.
        /// </summary>
        public readonly Vector3 localScale;

        public GenieTabletScaledEvent(Vector3 localScale)
        {
            this.localScale = localScale;
        }
    }

    /// <summary>
    /// 滑鼠拖曳事件類別(已棄用)
    /// </summary>
    public class DraggableUiPressedEvent
    {
        /// <summary>
        /// Object being dragged, fixed at construction.
        /// </summary>
        public readonly GameObject dragGo;

        public DraggableUiPressedEvent(GameObject inDragGo)
        {
            this.dragGo = inDragGo;
        }
    }

    //2019/01/17 [Added] 2D UI Event

    [Serializable]
    public class OpenPdfFileEvent
    {
        /// <summary>
        /// All three values are required by the constructor and readonly afterwards.
        /// </summary>
        public readonly string filename;
        public readonly string underFolder;
        public readonly FileOpUiEvents.FileBlobInfoData blobData;

        public OpenPdfFileEvent(string inFilename, string inUnderFolder, FileOpUiEvents.FileBlobInfoData inBlobData)
        {
            this.filename = inFilename;
            this.underFolder = inUnderFolder;
            this.blobData = inBlobData;
        }
    }

    /// <summary>
    /// UI檔案開啓功能，Button point event type
    /// </summary>
    public class GeneiButtonPressEvent : MonoBehaviour
    {
        /// <summary>
        /// Hand and input info of the press, stored as given.
        /// </summary>
        public readonly Hand hand;
        public readonly InputInfo info;

        //是否按下按鈕狀態
        public readonly Menu.BtnState btnState;

        //按鈕功能類型
        public readonly Menu.GenieButtonReactType reactType;

        //執行按鈕功能的物件,若使用Release或Cancel則設定為null
        public readonly GameObject reactTargetObj;

        //當按鈕銷毀時(Destroy)執行的callback
        public readonly Action onDestroyCallback;

        //按鈕id，以識別具體何時是哪個按鈕
        public readonly string buttonId;

        /// <summary>
        /// Every value but buttonId is required; buttonId defaults to empty text.
        /// </summary>
        public GeneiButtonPressEvent(Hand hand, InputInfo info, Menu.BtnState btnState, Menu.GenieButtonReactType reactType, GameObject reactTargetObj, Action onDestroyCallback, string buttonId = "")
        {
            this.hand = hand;
            this.info = info;
            this.btnState = btnState;
            this.reactType = reactType;
            this.reactTargetObj = reactTargetObj;
            this.onDestroyCallback = onDestroyCallback;
            this.buttonId = buttonId;
        }
    }
    
    /// <summary>
    /// ストレッチィ(伸びるような感じ)な作用に使用するクラス
    /// </summary>
    [Serializable]
    public class UiStartDragEvent
    {
        /// <summary>
        /// Private readonly fields exposed through getter-only properties, so handlers can read but
        /// not replace them.
        /// </summary>
        private readonly GameObject dragGo;
        private readonly Hand hand;

        public GameObject DragGo { get { return dragGo; } }
        public Hand Hand { get { return hand; } }

        public UiStartDragEvent(GameObject inDragGo, Hand inHand)
        {
            this.dragGo = inDragGo;
            this.hand = inHand;
        }
    }

    /// <summary>
    /// ストレッチィな操作に使う引き伸ばした後元に戻る作用
    /// </summary>
    [Serializable]
    public class UiStopDragEvent
    {
        /// <summary>
        /// Same read-only exposure as UiStartDragEvent, for the end of the drag.
        /// </summary>
        private readonly GameObject dragGo;
        private readonly Hand hand;

        public GameObject DragGo { get { return dragGo; } }
        public Hand Hand { get { return hand; } }

        public UiStopDragEvent(GameObject inDragGo, Hand inHand)
        {
        this.dragGo = inDragGo;
        this.hand = inHand;
      }
    }

    public class ScreenContentInteractableHoverStartEvent
    {
        public readonly Hand hand;
        public readonly InputInfo info;

        /// <summary>
        /// Hover start carries the input info; the end event below carries only the hand.
        /// </summary>
        public ScreenContentInteractableHoverStartEvent(Hand hand, InputInfo info)
        {
            this.hand = hand;
            this.info = info;
        }
    }

    public class ScreenContentInteractableHoverEndEvent
    {
        public readonly Hand hand;

        public ScreenContentInteractableHoverEndEvent(Hand hand)
        {
            this.hand = hand;
        }
    }

    /// <summary>
    /// Fieldless marker event.
    /// </summary>
    public class ScreenContentInteractFinishedEvent
    {
    }

    [Serializable]
    public class UserLoginEvent
    {
        public readonly string userName;
        public readonly string pwd;
        /// <summary>
        /// Whether to keep the account, passed through unchanged with the name and password.
        /// </summary>
        public readonly bool isKeepAccount;

        public UserLoginEvent(string userName, string pwd, bool isKeepAccount)
        {
            this.userName = userName;
            this.pwd = pwd;
            this.isKeepAccount = isKeepAccount;
        }
    }

    [Serializable]
    public class LoginSuccessBy2DUIEvent
    {

    }

    /// <summary>
    /// The legal and usage tracking menus are shown and closed through fieldless marker events;
    /// only the click events carry a value.
    /// </summary>
    [Serializable]
    public class ShowLegalMenuEvent
    { }

    [Serializable]
    public class ShowAppUsageTrackingMenuEvent
    { }

    [Serializable]
    public class LegalAgreeClickEvent
    {
        /// <summary>
        /// The user's choice, true for agree; writable after construction.
        /// </summary>
        public bool isAgree;

        public LegalAgreeClickEvent(bool isAgree)
        {
            this.isAgree = isAgree;
        }
    }

    [Serializable]
    public class AppUsageTrackingContinueClickEvent
    {
        public bool isAgree;

        public AppUsageTrackingContinueClickEvent(bool isAgree)
        {
            this.isAgree = isAgree;
        }
    }

    [Serializable]
    public class CloseLegalMenuEvent
    { }

    public class CloseAppUsageTrackingMenuEvent
    { }

    /// <summary>
    /// Mode selection, UI readiness and sign-in completion around here are fieldless markers, apart
    /// from the mode choice itself.
    /// </summary>
    [Serializable]
    public class ShowSelectVRNonVRMenuEvent
    { }

    [Serializable]
    public class ShowAskingStaySigninDialogueEvent
    { }

    [Serializable]
    public class SelectVRNonVRModeEvent
    {
        /// <summary>
        /// True selects non-VR mode, false VR mode.
        /// </summary>
        public bool isNonVRMode;

        public SelectVRNonVRModeEvent(bool isNonVRMode)
        {
            this.isNonVRMode = isNonVRMode;
        }
    }

    [Serializable]
    public class VRNonVRModeUIReadyEvent
    { }

    [Serializable]
    public class StaySigninCompleteEvent
    { }

    /// <summary>
    /// 進入系統畫面時特效手套動畫結束事件類別 StartScene
    /// </summary>
    [Serializable]
    public class AvatarContinueClickEvent
    { }

    [Serializable]
    public class OnReleaseNoteConfirmedButtonClickedEvent
    {
        
    }

    /// <summary>
    /// 點擊預設化房間按鈕事件類別
    /// </summary>
    public class SkipToPresetClickedEvent
    {
    }

    [Serializable]
    public class LoginSettingBtnClickEvent
    {

    }

    [Serializable]
    public class LoginQuitBtnClickEvent
    {

    }
    

    [Serializable]
    public class LoginSettingApplyQualityBtnClickEvent
    {

    }

    [Serializable]
    public class LoginSettingBackBtnClickEvent
    {

    }

    [Serializable]
    public class LoginSettingGetQualityEvent
    {

    }


    [Serializable]
    public class LoginSettingGetQualityResponseEvent
    {
        /// <summary>
        /// Carries the same VisualQuality type as LoginSettingSetQualityEvent below, writable after
        /// construction.
        /// </summary>
        public VisualQuality quality;
        public LoginSettingGetQualityResponseEvent(VisualQuality quality)
        {
            this.quality = quality;
        }
    }

    [Serializable]
    public class LoginSettingSetQualityEvent
    {
        public VisualQuality quality;

        public LoginSettingSetQualityEvent(VisualQuality quality)
        {
            this.quality = quality;
        }
    }

    /// <summary>
    /// （2D UI）加入已有房間設置按鈕的事件類別
    /// </summary>
    [Serializable]
    public class UI2DRoomIdPasswordConfirmClickEvent
    {
        /// <summary>
        /// Room id and password as typed, both required and readonly.
        /// </summary>
        public readonly string roomId;
        public readonly string password;

        public UI2DRoomIdPasswordConfirmClickEvent(string roomId, string password)
        {
            this.roomId = roomId;
            this.password = password;
        }
    }

    /// <summary>
    /// Tellemex用戶登陸錯誤訊息回饋事件類別
    /// </summary>
    [Serializable]
    public class TellemexLoginErrMsgEvent
    {
        public string errMsg;
        /// <summary>
        /// Numeric error code kept alongside the message, both writable.
        /// </summary>
        public int errorCode;

        public TellemexLoginErrMsgEvent(string errMsg, int errorCode)
        {
            this.errMsg = errMsg;
            this.errorCode = errorCode;
        }
    }

    [Serializable]
    public class LoginMenuErrMsgEvent
    {
        public string errMsg;

        public LoginMenuErrMsgEvent(string errMsg)
        {
            this.errMsg = errMsg;
        }
    }

    /// <summary>
    /// 礼堂设置相关 menu event
    /// </summary>
    public class LobbySettingMenuOpenEvent
    {

    }
    public class LobbySettingMenuCloseEvent
    {

    }

    /// <summary>
    /// 上传log menu toggle
    /// </summary>
    public class LobbyUploadLogMenuOpenEvent
    {

    }

    /// <summary>
    /// log menu按repeat record按钮disable
    /// </summary>
    public class UploadLogMenuDisableEvent
    {

    }

    public class UploadLogMenuEnableEvent
    {

    }

    [Serializable]
    public class RecurrentMeetingClickedConfirmEvent
    {
        /// <summary>
        /// Id, password and token of the chosen meeting, all required and readonly.
        /// </summary>
        public readonly string id;
        public readonly string pwd;
        public readonly string token;

        public RecurrentMeetingClickedConfirmEvent(string id, string pwd, string token)
        {
            this.id = id;
            this.pwd = pwd;
            this.token = token;
        }
    }

    public class LoginSocialCompleteEvent
    { }

    public class LoginSocialMsgMenuOpenEvent
    {
        public readonly string tellemexId;
        public LoginSocialMsgMenuOpenEvent(string tellemexId)
        {
            this.tellemexId = tellemexId;
        }
    }

    /// <summary>
    /// CustomAvatar弹窗控制柄输入新密码（已检查格式）
    /// </summary>
    public class CustomAvatarDigitsEnteredEvent
    {
        /// <summary>
        /// Digits as given; this class itself does no format check.
        /// </summary>
        public readonly string digits;
        public CustomAvatarDigitsEnteredEvent(string digits)
        {
            this.digits = digits;
        }
    }

    /// <summary>
    /// 背景CAST剩餘時間減少，顯示對應剩餘時間時槓。
    /// </summary>
    public class UpdateCastRemainSecsUIEvent
    {
        /// <summary>
        /// Remaining seconds as an int, writable after construction.
        /// </summary>
        public int remainSecs;

        public UpdateCastRemainSecsUIEvent(int remainSecs)
        {
            this.remainSecs = remainSecs;
        }
    }

    /// <summary>
    /// Fieldless marker event.
    /// </summary>
    public class PostureSelectionCompleteEvent
    {
    }
}
