/*
 * Builds the record that describes a published content window. The base model fills an
 * UpdatePublishedContentWindowInputData with the room token, the local user as owner, and the
 * window's world position, Euler rotation and local scale. Each subclass calls the base and then
 * stamps its own contentType string: "mov", "pdf", "pic", "ppt", "virtualdesktop" or "webpage".
 * UpdateContentWindowData must run before SetGenericData or SetExtraData, which only log an error
 * while the record is null. The ExtraData classes are plain field holders for per-type window
 * state.
 */
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowBaseModel
    {
        /// <summary>
        /// Null until the first UpdateContentWindowData call; later calls reuse and overwrite the
        /// same instance.
        /// </summary>
        protected UpdatePublishedContentWindowInputData contentWindowData = null;

        public virtual void UpdateContentWindowData(PDSContentWindowBaseController inWin)
        {
            // The record is created only once, so genericData and extraData set earlier survive
            // later transform updates.
            if (contentWindowData == null)
            {
                contentWindowData = new UpdatePublishedContentWindowInputData();
            }

            contentWindowData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            contentWindowData.ownerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            contentWindowData.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;

            // Position is taken in world space, but scale comes from localScale.
            contentWindowData.posX = inWin.transform.position.x;
            contentWindowData.posY = inWin.transform.position.y;
            contentWindowData.posZ = inWin.transform.position.z;

            // Unity reports eulerAngles in degrees, each in the range 0 to 360.
            contentWindowData.rotEulerX = inWin.transform.eulerAngles.x;
            contentWindowData.rotEulerY = inWin.transform.eulerAngles.y;
            contentWindowData.rotEulerZ = inWin.transform.eulerAngles.z;

            contentWindowData.scaleX = inWin.transform.localScale.x;
            contentWindowData.scaleY = inWin.transform.localScale.y;
            contentWindowData.scaleZ = inWin.transform.localScale.z;
        }

        public UpdatePublishedContentWindowInputData ContentWindowData
        {
            get { return contentWindowData; }
        }

        public void SetGenericData(string inStr)
        {
            if (contentWindowData != null)
            {
                contentWindowData.genericData = inStr;
            }
            else
            {
                Debug.LogError("[PDSContentWindowBaseModel][SetGenericData] contentWindowData is null");
            }
        }

        public void SetExtraData(string inStr)
        {
            if (contentWindowData != null)
            {
                contentWindowData.extraData = inStr;
            }
            else
            {
                Debug.LogError("[PDSContentWindowBaseModel][SetExtraData] contentWindowData is null");
            }
        }

        public string GetExtraData()
        {
            // Returns an empty string when no record exists yet, instead of null.
            if (contentWindowData != null)
            {
                return contentWindowData.extraData;
            }
            return string.Empty;
        }
    }

    public class PDSContentWindowMovMenuModel : PDSContentWindowBaseModel
    {
        public override void UpdateContentWindowData(PDSContentWindowBaseController inWin)
        {
            // The base runs first, so the contentType written here is the final value.
            base.UpdateContentWindowData(inWin);
            contentWindowData.contentType = "mov";
        }
    }

    public class PDSContentWindowMovExtraData
    {
        /// <summary>
        /// Plain field holder for per-movie window state.
        /// </summary>
        public int idx;
        public string state;
        public bool is360VideoMode;
        public int playModeOf360;
        public MovieHlsData hdData; //normal h.264 quality
    }

    public class PDSContentWindowPdfMenuModel : PDSContentWindowBaseModel
    {
        public override void UpdateContentWindowData(PDSContentWindowBaseController inWin)
        {
            base.UpdateContentWindowData(inWin);
            contentWindowData.contentType = "pdf";
        }
    }

    public class PDSContentWindowPdfExtraData
    {
        public int currentPage;
        public int totalPage;

        public float x;
        public float y;
        public float scaleX;
        public float scaleY;

        /// <summary>
        /// Produces a single-line summary of all six fields, for log output.
        /// </summary>
        public override string ToString()
        {
            return $"PDSContentWindowPdfExtraData, currentPage : {currentPage}, totalPage : {totalPage}, x : {x}, y : {y}, scaleX : {scaleX}, scaleY : {scaleY}";
        }
    }

    public class PDSContentWindowPicMenuModel : PDSContentWindowBaseModel
    {
        public override void UpdateContentWindowData(PDSContentWindowBaseController inWin)
        {
            base.UpdateContentWindowData(inWin);
            contentWindowData.contentType = "pic";
        }
    }

    public class PDSContentWindowPicExtraData
    {
        public float x;
        public float y;
        public float scaleX;
        public float scaleY;

        public override string ToString()
        {
            return $"PDSContentWindowPicExtraData, x : {x}, y : {y}, scaleX : {scaleX}, scaleY : {scaleY}";
        }
    }

    public class PDSContentWindowPptMenuModel : PDSContentWindowBaseModel
    {
        public override void UpdateContentWindowData(PDSContentWindowBaseController inWin)
        {
            base.UpdateContentWindowData(inWin);
            contentWindowData.contentType = "ppt";
        }
    }

    public class PDSContentWindowPptExtraData
    {
        public int currentPage;
        public int totalPage;
        public PptHlsData pptHlsData; //high-quality ppt page of currentPage
    }

    public class PDSContentWindowVirtualDesktopMenuModel : PDSContentWindowBaseModel
    {
        public override void UpdateContentWindowData(PDSContentWindowBaseController inWin)
        {
            base.UpdateContentWindowData(inWin);
            contentWindowData.contentType = "virtualdesktop";
        }
    }

    public class PDSContentWindowWebPageMenuModel : PDSContentWindowBaseModel
    {
        public override void UpdateContentWindowData(PDSContentWindowBaseController inWin)
        {
            base.UpdateContentWindowData(inWin);
            contentWindowData.contentType = "webpage";
        }
    }

    public class PDSContentWindowWebPageExtraData
    {
        /// <summary>
        /// Playback and encryption both default to true when the object is created.
        /// </summary>
        public bool isPlay = true;
        public string window;

        public string token;
        public bool enableEncryption = true;
        public long videoStartTime;
        public float duration;
        public bool useAgora;

    }
}
