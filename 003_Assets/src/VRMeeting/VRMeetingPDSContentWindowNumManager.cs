/*
 * Tracks how many content windows of each type are open privately and how many are published, plus
 * the published self window count, self annotation count and panel count, and answers limit checks
 * against those counts. Each getter raises a query event on the EventBus and then returns the
 * field that the matching return handler last wrote. This makes the caller depend on the reply
 * arriving before TriggerEvent returns. The limit checks build on the getters, some against fixed
 * caps and some against combined or adjustable caps. Separately, the instance ID of whatever UI
 * object each hand is dragging is recorded so callers can tell when a hand is busy with a
 * different UI.
 */
using System.Collections.Generic;
using CommonComponent;
using VRMeeting.PDS.UI;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.PDS.UI;
using UI = VRMeeting.Events.UI;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting {
public class VRMeetingPDSContentWindowNumManager : ManagerComponent<VRMeetingPDSContentWindowNumManager> {

    /// <summary>
    /// Private window counts by content type; each field is only ever written by its matching
    /// return handler and starts at zero until the first reply arrives.
    /// </summary>
    private int privatePicWinNumber;
    private int privatePdfWinNumber;
    private int privatePptWinNumber;
    private int privateMovWinNumber;
    private int privateWebPageWinNumber;
    private int privateVirDesktopWinNumber;

    /// <summary>
    /// Published window counts by content type, filled the same way as the private counts from
    /// return events.
    /// </summary>
    private int publishedPicWinNumber;
    private int publishedPdfWinNumber;
    private int publishedPptWinNumber;
    private int publishedMovWinNumber;
    private int publishedWebPageWinNumber;
    private int publishedVirDesktopWinNumber;
    private int publishedWhiteboardWinNumber;
    
    /// <summary>
    /// Count of windows published by the local user and of that user's published annotations, each
    /// cached from its own return event.
    /// </summary>
    private int publishedSelfWinNumber;
    private int publishedSelfAnnotationNumber;

    /// <summary>
    /// Fixed private caps; a check reports over the limit once the count reaches the cap, so 30
    /// pictures already counts as full.
    /// </summary>
    private const int privatePicWinNumLimit = 30;
    private const int privatePdfWinNumLimit = 5;
    private const int privatePptWinNumLimit = 3;
    private const int privateMovWinNumLimit = 1;
    private const int privateWebPageWinNumLimit = 3;
    private const int privateVirtualDesktopWinNumLimit = 1;

    /// <summary>
    /// Fixed published caps; the movie and slide deck cap is shared by both types, and the web page
    /// and virtual desktop caps live further down as mutable fields.
    /// </summary>
    private const int publishedPicWinNumLimit = 30;
    private const int publishedPdfWinNumLimit = 5;
    private const int publishedMovAndPptNumLimit = 1;
    private const int publishedMovNumLimit = 1;
    /// <summary>
    /// Cap on private movies, published movies and published slide decks taken together.
    /// </summary>
    private const int privateAndPublishedMovWinNumLimit = 1;
    private const int publishedWhiteboardWinNumLimit = 5;

    /// <summary>
    /// Instance IDs of the objects currently dragged by each hand, with 0 standing for no drag in
    /// progress.
    /// </summary>
    private long curRightHandDraggingGoId;
    private long curLeftHandDraggingGoId;

    /// <summary>
    /// References handed over by return events. They stay null until the first reply, and they are
    /// the sender's objects rather than copies made here.
    /// </summary>
    private Dictionary<string, PDSUiStackObj> publishedUis;
    private List<PDSContentWindowBaseController> contentWindows;

    /// <summary>
    /// Last panel count received from a panel number return event.
    /// </summary>
    private int panelNum;

    /// <summary>
    /// Each subscription here is paired with a StopListeningEvent in OnDestroy; when an event is
    /// added or removed, keep both lists in step so no handler stays registered after this
    /// component is gone.
    /// </summary>
    private void Awake() {
        EventBus.StartListeningEvent<PDSReturnPrivatePicWindowNumEvent>(OnPDSReturnPrivatePicWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPrivatePdfWindowNumEvent>(OnPDSReturnPrivatePdfWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPrivatePptWindowNumEvent>(OnPDSReturnPrivatePptWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPrivateMovWindowNumEvent>(OnPDSReturnPrivateMovWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPrivateWebPageWindowNumEvent>(OnPDSReturnPrivateWebPageWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPrivateVirDesktopWindowNumEvent>(OnPDSReturnPrivateVirDesktopWindowNumEvent);

        EventBus.StartListeningEvent<PDSReturnPublishedPicWindowNumEvent>(OnPDSReturnPublishedPicWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPublishedPdfWindowNumEvent>(OnPDSReturnPublishedPdfWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPublishedPptWindowNumEvent>(OnPDSReturnPublishedPptWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPublishedMovWindowNumEvent>(OnPDSReturnPublishedMovWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPublishedWebPageWindowNumEvent>(OnPDSReturnPublishedWebPageWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPublishedVirDesktopWindowNumEvent>(OnPDSReturnPublishedVirDesktopWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPublishedWhiteboardWindowNumEvent>(OnPDSReturnPublishedWhiteboardWindowNumEvent);
        
        EventBus.StartListeningEvent<PDSReturnSelfPublishedWindowNumEvent>(OnPDSReturnSelfPublishedWindowNumEvent);
        EventBus.StartListeningEvent<PDSReturnPanelNumEvent>(OnPDSReturnPanelNumEvent);

        EventBus.StartListeningEvent<Events.UI.UiStartDragEvent>(OnUiStartDragEvent);
        EventBus.StartListeningEvent<Events.UI.UiStopDragEvent>(OnUiStopDragEvent);
        EventBus.StartListeningEvent<PDSReturnPublishedWindowEvent>(OnPDSReturnPublishedWindowEvent);
        EventBus.StartListeningEvent<PDSReturnContentWindowsEvent>(OnPDSReturnContentWindowsEvent);
        EventBus.StartListeningEvent<PDSReturnPublishedSelfAnnotationNumEvent>(OnPDSReturnPublishedSelfAnnotationNumEvent);
    }

    /// <summary>
    /// Unsubscribes every handler registered in Awake, matched one for one.
    /// </summary>
    private void OnDestroy() {
        EventBus.StopListeningEvent<PDSReturnPrivatePicWindowNumEvent>(OnPDSReturnPrivatePicWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPrivatePdfWindowNumEvent>(OnPDSReturnPrivatePdfWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPrivatePptWindowNumEvent>(OnPDSReturnPrivatePptWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPrivateMovWindowNumEvent>(OnPDSReturnPrivateMovWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPrivateWebPageWindowNumEvent>(OnPDSReturnPrivateWebPageWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPrivateVirDesktopWindowNumEvent>(OnPDSReturnPrivateVirDesktopWindowNumEvent);

        EventBus.StopListeningEvent<PDSReturnPublishedPicWindowNumEvent>(OnPDSReturnPublishedPicWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPublishedPdfWindowNumEvent>(OnPDSReturnPublishedPdfWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPublishedPptWindowNumEvent>(OnPDSReturnPublishedPptWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPublishedMovWindowNumEvent>(OnPDSReturnPublishedMovWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPublishedWebPageWindowNumEvent>(OnPDSReturnPublishedWebPageWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPublishedVirDesktopWindowNumEvent>(OnPDSReturnPublishedVirDesktopWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPublishedWhiteboardWindowNumEvent>(OnPDSReturnPublishedWhiteboardWindowNumEvent);

        EventBus.StopListeningEvent<PDSReturnSelfPublishedWindowNumEvent>(OnPDSReturnSelfPublishedWindowNumEvent);
        EventBus.StopListeningEvent<PDSReturnPanelNumEvent>(OnPDSReturnPanelNumEvent);

        EventBus.StopListeningEvent<Events.UI.UiStartDragEvent>(OnUiStartDragEvent);
        EventBus.StopListeningEvent<Events.UI.UiStopDragEvent>(OnUiStopDragEvent);

        EventBus.StopListeningEvent<PDSReturnPublishedWindowEvent>(OnPDSReturnPublishedWindowEvent);

        EventBus.StopListeningEvent<PDSReturnContentWindowsEvent>(OnPDSReturnContentWindowsEvent);

        EventBus.StopListeningEvent<PDSReturnPublishedSelfAnnotationNumEvent>(OnPDSReturnPublishedSelfAnnotationNumEvent);
    }

    /// <summary>
    /// The return handlers overwrite their field with the reported number as is, so the most recent
    /// reply wins and no range check is applied.
    /// </summary>
    private void OnPDSReturnPrivatePicWindowNumEvent(PDSReturnPrivatePicWindowNumEvent inEvent) {
        this.privatePicWinNumber = inEvent.number;
    }

    private void OnPDSReturnPrivatePdfWindowNumEvent(PDSReturnPrivatePdfWindowNumEvent inEvent) {
        this.privatePdfWinNumber = inEvent.number;
    }

    private void OnPDSReturnPrivatePptWindowNumEvent(PDSReturnPrivatePptWindowNumEvent inEvent) {
        this.privatePptWinNumber = inEvent.number;
    }

    private void OnPDSReturnPrivateMovWindowNumEvent(PDSReturnPrivateMovWindowNumEvent inEvent) {
        this.privateMovWinNumber = inEvent.number;
    }

    private void OnPDSReturnPrivateWebPageWindowNumEvent(PDSReturnPrivateWebPageWindowNumEvent inEvent) {
        this.privateWebPageWinNumber = inEvent.number;
    }

    private void OnPDSReturnPrivateVirDesktopWindowNumEvent(PDSReturnPrivateVirDesktopWindowNumEvent inEvent) {
        this.privateVirDesktopWinNumber = inEvent.number;
    }

    private void OnPDSReturnPublishedPicWindowNumEvent(PDSReturnPublishedPicWindowNumEvent inEvent) {
        this.publishedPicWinNumber = inEvent.number;
    }

    private void OnPDSReturnPublishedPdfWindowNumEvent(PDSReturnPublishedPdfWindowNumEvent inEvent) {
        this.publishedPdfWinNumber = inEvent.number;
    }

    private void OnPDSReturnPublishedPptWindowNumEvent(PDSReturnPublishedPptWindowNumEvent inEvent) {
        this.publishedPptWinNumber = inEvent.number;
    }

    private void OnPDSReturnPublishedMovWindowNumEvent(PDSReturnPublishedMovWindowNumEvent inEvent) {
        this.publishedMovWinNumber = inEvent.number;
    }

    private void OnPDSReturnPublishedWebPageWindowNumEvent(PDSReturnPublishedWebPageWindowNumEvent inEvent) {
        this.publishedWebPageWinNumber = inEvent.number;
    }

    private void OnPDSReturnPublishedVirDesktopWindowNumEvent(PDSReturnPublishedVirDesktopWindowNumEvent inEvent) {
        this.publishedVirDesktopWinNumber = inEvent.number;
    }

    private void OnPDSReturnPublishedWhiteboardWindowNumEvent(PDSReturnPublishedWhiteboardWindowNumEvent inEvent) {
        this.publishedWhiteboardWinNumber = inEvent.number;
    }

    private void OnPDSReturnSelfPublishedWindowNumEvent(PDSReturnSelfPublishedWindowNumEvent inEvent) {
        this.publishedSelfWinNumber = inEvent.number;
    }

    /// <summary>
    /// Sends the query and returns the cached field. If the reply arrives after TriggerEvent
    /// returns, or no one replies, the caller gets the previous value, which is 0 before any reply.
    /// </summary>
    public int GetPrivatePicWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPrivatePicWindowNumEvent());

        return this.privatePicWinNumber;
    }

    public int GetPrivatePdfWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPrivatePdfWindowNumEvent());

        return this.privatePdfWinNumber;
    }

    public int GetPrivatePptWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPrivatePptWindowNumEvent());

        return this.privatePptWinNumber;
    }

    public int GetPrivateMovWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPrivateMovWindowNumEvent());

        return this.privateMovWinNumber;
    }

    public int GetPrivateWebPageWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPrivateWebPageWindowNumEvent());

        return this.privateWebPageWinNumber;
    }

    public int GetPrivateVirDesktopWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPrivateVirDesktopWindowNumEvent());

        return this.privateVirDesktopWinNumber;
    }

    /// <summary>
    /// Sums the six private counts. Each term raises its own query, so six query events go out per
    /// call.
    /// </summary>
    public int GetPrivateContentWindowsNum() {
        return GetPrivatePicWindowNumber() +
               GetPrivatePdfWindowNumber() +
               GetPrivatePptWindowNumber() +
               GetPrivateMovWindowNumber() +
               GetPrivateWebPageWindowNumber() +
               GetPrivateVirDesktopWindowNumber();
    }

    /// <summary>
    /// Published getters follow the same pattern as the private ones: raise the query, then read
    /// the field the return handler filled.
    /// </summary>
    public int GetPublishedPicWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPublishedPicWindowNumEvent());

        return this.publishedPicWinNumber;
    }

    public int GetPublishedPdfWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPublishedPdfWindowNumEvent());

        return this.publishedPdfWinNumber;
    }

    public int GetPublishedPptWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPublishedPptWindowNumEvent());

        return this.publishedPptWinNumber;
    }

    public int GetPublishedMovWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPublishedMovWindowNumEvent());

        return this.publishedMovWinNumber;
    }

    public int GetPublishedWebPageWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPublishedWebPageWindowNumEvent());

        return this.publishedWebPageWinNumber;
    }

    public int GetPublishedVirDesktopWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPublishedVirDesktopWindowNumEvent());

        return this.publishedVirDesktopWinNumber;
    }

    public int GetPublishedWhiteboardWindowNumber() {
        EventBus.TriggerEvent(new PDSQueryPublishedWhiteboardWindowNumEvent());

        return this.publishedWhiteboardWinNumber;
    }

    /// <summary>
    /// Combined published web page and virtual desktop count, used by the shared web page and
    /// virtual desktop limit check.
    /// </summary>
    public int GetPublishedWpVdWindowNumber() {
        return GetPublishedVirDesktopWindowNumber () + GetPublishedWebPageWindowNumber ();
    }

    /// <summary>
    /// Totals all seven published types and logs the total before returning it, so every call
    /// produces a log line.
    /// </summary>
    public int GetPublishedContentWindowsNum() {
        int tempNum = GetPublishedPicWindowNumber() +
                   GetPublishedPdfWindowNumber() +
                   GetPublishedPptWindowNumber() +
                   GetPublishedMovWindowNumber() +
                   GetPublishedWebPageWindowNumber() +
                   GetPublishedVirDesktopWindowNumber() +
                   GetPublishedWhiteboardWindowNumber();

        Debug.Log("[VRMeetingPDSContentWindowNumManager][GetPublishedContentWindowsNum] tempNum : " + tempNum.ToString());

        return tempNum;
    }

    /// <summary>
    /// Count of windows the local user has published, refreshed by a self published query event.
    /// </summary>
    public int GetPublishedSelfWindowsNum() {
        EventBus.TriggerEvent(new PDSQuerySelfPublishedWindowNumEvent());

        return this.publishedSelfWinNumber;
    }

    /// <summary>
    /// Limit checks use &gt;=, so each returns true once the count equals the cap. For example, 5
    /// private PDFs against a cap of 5 gives true, meaning no further one is allowed.
    /// </summary>
    public bool IsOverPrivatePicNumberLimit() {
        return GetPrivatePicWindowNumber() >= privatePicWinNumLimit;
    }

    public bool IsOverPrivatePdfNumberLimit() {
        return GetPrivatePdfWindowNumber() >= privatePdfWinNumLimit;
    }

    public bool IsOverPrivatePptNumberLimit() {
        return GetPrivatePptWindowNumber() >= privatePptWinNumLimit;
    }

    public bool IsOverPrivateWebPageNumberLimit() {
        return GetPrivateWebPageWindowNumber() >= privateWebPageWinNumLimit;
    }

    public bool IsOverPrivateVirtualDesktopNumberLimit() {
        return GetPrivateVirDesktopWindowNumber() >= privateVirtualDesktopWinNumLimit;
    }

    /// <summary>
    /// Asks for the published UI map and returns whatever reference the reply left here. The result
    /// is null if no reply has come yet, and it is shared with the sender.
    /// </summary>
    public Dictionary<string, PDSUiStackObj> GetPublishedUis() {
        EventBus.TriggerEvent(new PDSRetrievePublishedWindowEvent());

        return this.publishedUis;
    }

    private void OnPDSReturnPublishedWindowEvent(PDSReturnPublishedWindowEvent inEvent) {
        this.publishedUis = inEvent.publishedUis;
    }

    /// <summary>
    /// Same request and reply pattern as GetPublishedUis, for the list of content window
    /// controllers.
    /// </summary>
    public List<PDSContentWindowBaseController> GetContentWindows() {
        EventBus.TriggerEvent(new PDSRetrieveContentWindowsEvent());

        return this.contentWindows;
    }

    private void OnPDSReturnContentWindowsEvent(PDSReturnContentWindowsEvent inEvent) {
        this.contentWindows = inEvent.contentWindows;
    }

    /// <summary>
    /// Panel count follows the query then cached field pattern; the return event exposes its value
    /// as Number rather than number.
    /// </summary>
    public int GetPanelNum() {
        EventBus.TriggerEvent(new PDSQueryPanelNumEvent());

        return this.panelNum;
    }

    private void OnPDSReturnPanelNumEvent(PDSReturnPanelNumEvent inEvent) {
        this.panelNum = inEvent.Number;
    }

    private void OnPDSReturnPublishedSelfAnnotationNumEvent(PDSReturnPublishedSelfAnnotationNumEvent inEvent)
    {
        this.publishedSelfAnnotationNumber = inEvent.number;
    }

    /// <summary>
    /// Self annotation count follows the same query then cached field pattern as the window counts.
    /// </summary>
    public int GetPublishedSelfAnnotationNumber()
    {
        EventBus.TriggerEvent(new PDSQueryPublishedSelfAnnotationNumEvent());

        return this.publishedSelfAnnotationNumber;
    }

    /// <summary>
    /// Kept as instance fields rather than constants because
    /// SetPublishedWebpageVirtualDesktopNumLimit rewrites them; each starts at 1.
    /// </summary>
    private int publishedWebpageWinNumLimit = 1;
    private int publishedVirtualDesktopWinNumLimit = 1;
    private int publishedWpVdNumLimit = 1;

    /// <summary>
    /// Applies one value to the web page cap, the virtual desktop cap and their combined cap at
    /// once. With num = 2, one web page plus one virtual desktop gives 2 &gt;= 2, so the combined
    /// check reports full even though each separate check, at 1 &gt;= 2, does not.
    /// </summary>
    public void SetPublishedWebpageVirtualDesktopNumLimit(int num)
    {
        publishedWebpageWinNumLimit = num;
        publishedVirtualDesktopWinNumLimit = num;
        publishedWpVdNumLimit = num;
    }

    public bool IsOverPublishedPicNumberLimit() {
        return GetPublishedPicWindowNumber() >= publishedPicWinNumLimit;
    }

    public bool IsOverPublishedPdfNumberLimit() {
        return GetPublishedPdfWindowNumber() >= publishedPdfWinNumLimit;
    }

    /// <summary>
    /// Slide decks share the published video cap with movies, so this returns the same answer as
    /// IsOverPublishedMovNumberLimit.
    /// </summary>
    public bool IsOverPublishedPptNumberLimit() {
        return IsOverPublishedVideoLimit();
    }

    /// <summary>
    /// Counts published slide decks, published movies and private movies together against a cap of
    /// 1. For example, one private movie with nothing published gives 1 &gt;= 1, which is true.
    /// </summary>
    public bool IsOverPrivateAndPublishedMovNumberLimit() {
        int publishedPptWinNum = GetPublishedPptWindowNumber();
        int publishedMovWinNum = GetPublishedMovWindowNumber();
        int privateMovWinNum = GetPrivateMovWindowNumber();

        return (publishedPptWinNum + publishedMovWinNum + privateMovWinNum) >= privateAndPublishedMovWinNumLimit;
    }

    /// <summary>
    /// Delegates to the shared video check, so a published slide deck also blocks publishing a
    /// movie.
    /// </summary>
    public bool IsOverPublishedMovNumberLimit() {
        return IsOverPublishedVideoLimit();
    }

    /// <summary>
    /// Published slide decks plus published movies against the shared cap of 1. For example, 0
    /// decks and 1 movie gives 1 &gt;= 1, so both the slide deck and movie checks report full.
    /// </summary>
    private bool IsOverPublishedVideoLimit() {
        int publishedPptWinNum = GetPublishedPptWindowNumber();
        int publishedMovWinNum = GetPublishedMovWindowNumber();

        return (publishedPptWinNum + publishedMovWinNum) >= publishedMovAndPptNumLimit;
    }

    /// <summary>
    /// Compared with the mutable virtual desktop cap, which defaults to 1 and can be changed by
    /// SetPublishedWebpageVirtualDesktopNumLimit.
    /// </summary>
    public bool IsOverPublishedVirtualDesktopNumberLimit() {
        return GetPublishedVirDesktopWindowNumber() >= publishedVirtualDesktopWinNumLimit;
    }

    public bool IsOverPublishedWebpageNumberLimit() {
        return GetPublishedWebPageWindowNumber() >= publishedWebpageWinNumLimit;
    }

    /// <summary>
    /// Sums published web pages and virtual desktops through GetPublishedWpVdWindowNumber, which
    /// raises two queries, and compares the result with the combined cap.
    /// </summary>
    public bool IsOverPublishedWpVdNumberLimit() {
        return GetPublishedWpVdWindowNumber() >= publishedWpVdNumLimit;
    }

    public bool IsOverPublishedWhiteboardNumberLimit() {
        return GetPublishedWhiteboardWindowNumber() >= publishedWhiteboardWinNumLimit;
    }

    /// <summary>
    /// Builds a one line summary of every private and published count, raising thirteen queries. It
    /// returns the text and does not log it itself.
    /// </summary>
    public string QueryAndPrintAllWindowsNumber() {
        int privatePic = GetPrivatePicWindowNumber();
        int publishedPic = GetPublishedPicWindowNumber();

        int privatePdf = GetPrivatePdfWindowNumber();
        int publishedPdf = GetPublishedPdfWindowNumber();

        int privatePpt = GetPrivatePptWindowNumber();
        int publishedPpt = GetPublishedPptWindowNumber();

        int privateMov = GetPrivateMovWindowNumber();
        int publishedMov = GetPublishedMovWindowNumber();

        int privateWebpage = GetPrivateWebPageWindowNumber();
        int publishedWebpage = GetPublishedWebPageWindowNumber();

        int privateVir = GetPrivateVirDesktopWindowNumber();
        int publishedVir = GetPublishedVirDesktopWindowNumber();

        int publishedWhiteboard = GetPublishedWhiteboardWindowNumber();

        string outputLoggerOne = "Private pic : " + privatePic.ToString() + ", Published pic : " + publishedPic.ToString();

        string outputLoggerTwo = "Private pdf : " + privatePdf.ToString() + ", Published pdf : " + publishedPdf.ToString();

        string outputLoggerThree = "Private ppt : " + privatePpt.ToString() + ", Published ppt : " + publishedPpt.ToString();

        string outputLoggerFour = "Private mov : " + privateMov.ToString() + ", Published mov : " + publishedMov.ToString();

        string outputLoggerFive = "Private web : " + privateWebpage.ToString() + ", Published web : " + publishedWebpage.ToString();

        string outputLoggerSix = "Private vir : " + privateVir.ToString() + ", Published vir : " + publishedVir.ToString();

        string outputLoggerSeven = "Published whiteboard : " + publishedWhiteboard.ToString();

        return outputLoggerOne + ", " + outputLoggerTwo + ", " + outputLoggerThree + ", " + outputLoggerFour + ", " +
               outputLoggerFive + ", " + outputLoggerSix + ", " + outputLoggerSeven;
    }

    /// <summary>
    /// Stores the dragged object's instance ID, widened to long, for whichever hand started the
    /// drag. A Hand value other than RIGHT or LEFT leaves both fields unchanged, though the state
    /// is still logged.
    /// </summary>
    private void OnUiStartDragEvent(Events.UI.UiStartDragEvent inEvent) {
        if (Hand.RIGHT == inEvent.Hand) {
            curRightHandDraggingGoId = inEvent.DragGo.GetInstanceID();
        }
        else if (Hand.LEFT == inEvent.Hand) {
            curLeftHandDraggingGoId = inEvent.DragGo.GetInstanceID();
        }

        Debug.Log("[VRMeetingPDSContentWindowNumManager][OnUiStartDragEvent] curRightHandDraggingGoId : " + curRightHandDraggingGoId.ToString() + ", curLeftHandDraggingGoId : " + curLeftHandDraggingGoId.ToString());
    }

    /// <summary>
    /// Clears the stored ID for the hand that released, resetting it to the 0 that means no drag.
    /// Any other Hand value changes nothing.
    /// </summary>
    private void OnUiStopDragEvent(Events.UI.UiStopDragEvent inEvent) {
        if (Hand.RIGHT == inEvent.Hand) {
            curRightHandDraggingGoId = 0;
        }
        else if (Hand.LEFT == inEvent.Hand) {
            curLeftHandDraggingGoId = 0;
        }

        Debug.Log("[VRMeetingPDSContentWindowNumManager][OnUiStopDragEvent] curRightHandDraggingGoId : " + curRightHandDraggingGoId.ToString() + ", curLeftHandDraggingGoId : " + curLeftHandDraggingGoId.ToString());
    }

    /// <summary>
    /// Returns true only while the right hand is dragging something whose ID differs from
    /// inSelfGoId. With no drag (0) or a drag of the caller's own object, it returns false.
    /// </summary>
    public bool IsRightHandDraggingOtherUi(long inSelfGoId) {
        if (curRightHandDraggingGoId == 0) {
            return false;
        }
        return curRightHandDraggingGoId != inSelfGoId;
    }

    /// <summary>
    /// Left hand counterpart of IsRightHandDraggingOtherUi, with the same rule that 0 means no drag
    /// and a matching ID counts as the caller's own object.
    /// </summary>
    public bool IsLeftHandDraggingOtherUi(long inSelfGoId) {
        if (curLeftHandDraggingGoId == 0) {
            return false;
        }
        return curLeftHandDraggingGoId != inSelfGoId;
    }
}
}
