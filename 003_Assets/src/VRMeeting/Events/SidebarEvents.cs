/*
 * Event payloads for sidebar screens and sharing. They cover presenter and extra-screen ownership
 * changes, big screen data, fold state and stopping a share. Monitor events report open, close and
 * ready stages for plain monitors and web view monitors, each carrying the monitor GameObject.
 * Several are fieldless markers, and every field is readonly and set once in the constructor.
 */
using VRMeeting.Session;

namespace VRMeeting.Events
{
    /// <summary>
    /// Reports that another participant set the owner of an extra screen; id names the owner and
    /// screenId the screen.
    /// </summary>
    public class ExtraScreenOwnerSetByOtherEvent
    {
        public readonly string id;
        public readonly int screenId;

        public ExtraScreenOwnerSetByOtherEvent(string id, int screenId)
        {
            this.id = id;
            this.screenId = screenId;
        }
    }

    /// <summary>
    /// Fieldless markers; listeners react to their type alone.
    /// </summary>
    public class ForceClosedExtraScreenEvent { }

    public class ForceClosedScreenEvent { }

    /// <summary>
    /// Wraps the plural PresenterAndWebViewOwnerDatas, while SetBigScreenPresenterEvent carries a
    /// single PresenterAndWebViewOwnerData.
    /// </summary>
    public class GetContentRoomPresenterDataScreensCompleteEvent
    {
        public readonly PresenterAndWebViewOwnerDatas data;

        public GetContentRoomPresenterDataScreensCompleteEvent(PresenterAndWebViewOwnerDatas inData)
        {
            this.data = inData;
        }
    }

    public class LeaveMeetingRoomEvent { }

    /// <summary>
    /// The monitor events come in stages (OpenStart, OpenComplete, CloseStart, CloseComplete,
    /// Ready). Each holds only the monitor GameObject, so a listener that tracks several monitors
    /// must compare that reference.
    /// </summary>
    public class MonitorCloseCompleteEvent
    {
        public readonly UnityEngine.GameObject monitor;

        public MonitorCloseCompleteEvent(UnityEngine.GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    public class MonitorCloseStartEvent
    {
        public readonly UnityEngine.GameObject monitor;

        public MonitorCloseStartEvent(UnityEngine.GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    public class MonitorOpenCompleteEvent
    {
        public readonly UnityEngine.GameObject monitor;

        public MonitorOpenCompleteEvent(UnityEngine.GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    public class MonitorOpenStartEvent
    {
        public readonly UnityEngine.GameObject monitor;

        public MonitorOpenStartEvent(UnityEngine.GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    public class MonitorReadyEvent
    {
        public readonly UnityEngine.GameObject monitor;

        public MonitorReadyEvent(UnityEngine.GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    /// <summary>
    /// Fieldless marker; it carries no id, unlike PresenterSetByOtherEvent.
    /// </summary>
    public class PresenterClearByOtherEvent { }

    /// <summary>
    /// Carries an id and a display name for the presenter info UI;
    /// WebViewPresenterInfoUiUpdateEvent has the same shape for the web view.
    /// </summary>
    public class PresenterInfoUiUpdateEvent
    {
        public readonly string id;
        public readonly string name;

        public PresenterInfoUiUpdateEvent(string id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }

    public class PresenterSetByOtherEvent
    {
        public readonly string id;

        public PresenterSetByOtherEvent(string id)
        {
            this.id = id;
        }
    }

    /// <summary>
    /// SetBigScreenDataEvent and SetExtraBigScreenDataEvent carry the same BigScreenData type, so
    /// only the event type tells a listener which screen is meant.
    /// </summary>
    public class SetBigScreenDataEvent
    {
        public readonly BigScreenData data;

        public SetBigScreenDataEvent(BigScreenData data)
        {
            this.data = data;
        }
    }

    public class SetBigScreenPresenterEvent
    {
        public readonly PresenterAndWebViewOwnerData data;

        public SetBigScreenPresenterEvent(PresenterAndWebViewOwnerData data)
        {
            this.data = data;
        }
    }

    public class SetExtraBigScreenDataEvent
    {
        public readonly BigScreenData data;

        public SetExtraBigScreenDataEvent(BigScreenData data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// true means unfold and false means fold.
    /// </summary>
    public class SetExtraBigScreenFoldUnFoldEvent
    {
        public readonly bool unfold;

        public SetExtraBigScreenFoldUnFoldEvent(bool unfold)
        {
            this.unfold = unfold;
        }
    }

    /// <summary>
    /// immediately defaults to false, so new StopAllMySharingEvent() asks for the non-immediate
    /// stop.
    /// </summary>
    public class StopAllMySharingEvent
    {
        public readonly bool immediately;

        public StopAllMySharingEvent(bool immediately = false)
        {
            this.immediately = immediately;
        }
    }

    /// <summary>
    /// These repeat the five plain monitor stages as separate types, so listeners for web view
    /// monitors and for plain monitors never receive each other's events.
    /// </summary>
    public class WebViewMonitorCloseCompleteEvent
    {
        public readonly UnityEngine.GameObject monitor;

        public WebViewMonitorCloseCompleteEvent(UnityEngine.GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    public class WebViewMonitorCloseStartEvent
    {
        public readonly UnityEngine.GameObject monitor;

        public WebViewMonitorCloseStartEvent(UnityEngine.GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    public class WebViewMonitorOpenCompleteEvent
    {
        public readonly UnityEngine.GameObject monitor;

        public WebViewMonitorOpenCompleteEvent(UnityEngine.GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    public class WebViewMonitorOpenStartEvent
    {
        public readonly UnityEngine.GameObject monitor;

        public WebViewMonitorOpenStartEvent(UnityEngine.GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    public class WebViewMonitorReadyEvent
    {
        public readonly UnityEngine.GameObject monitor;

        public WebViewMonitorReadyEvent(UnityEngine.GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    public class WebViewPresenterInfoUiUpdateEvent
    {
        public readonly string id;
        public readonly string name;

        public WebViewPresenterInfoUiUpdateEvent(string id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
