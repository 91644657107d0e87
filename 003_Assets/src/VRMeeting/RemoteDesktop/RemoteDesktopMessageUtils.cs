using System;
using UnityEngine;

namespace VRMeeting.RemoteDesktop
{
    /// <summary>
    /// Peer messages between the app and the remote desktop program of a device (json over RTM).
    /// </summary>
    public static class RemoteDesktopMessageUtils
    {
        /// <summary>
        /// These strings are written to and compared against the Type field. Changing one changes
        /// what is sent and what is recognised.
        /// </summary>
        public const string TypeStartShare = "StartShare";
        public const string TypeStartShareResult = "StartShareResult";
        public const string TypePinCodeError = "PinCodeError";
        public const string TypeStopShare = "StopShare";
        public const string TypeMousePos = "MousePos";
        public const string TypeMouseAction = "MouseAction";
        public const string TypeKeyboardAction = "KeyboardAction";
        public const string TypeTypeString = "TypeString";

        /// <summary>
        /// JsonUtility serializes public fields by name, so the field names in these classes are
        /// the JSON keys.
        /// </summary>
        [Serializable]
        public class BaseMessage
        {
            public string Type;
        }

        [Serializable]
        public class ScreenInfo
        {
            public int Id;
            public int Width;
            public int Height;
        }

        [Serializable]
        public class StartShareMessage : BaseMessage
        {
            public int ScreenId;
            public string PinCode;
            public int EncodeWidth;
            public int EncodeHeight;
            public string ChannelName;
        }

        [Serializable]
        public class StartShareResultMessage : BaseMessage
        {
            public int ScreenId;
            public int ScreenWidth;
            public int ScreenHeight;
            public bool EnableEncryption;
        }

        [Serializable]
        public class PinCodeErrorMessage : BaseMessage
        {
            public int ScreenId;
            public string ErrMsg;
        }

        [Serializable]
        public class StopShareMessage : BaseMessage
        {
            public int ScreenId;
        }

        [Serializable]
        public class MousePosMessage : BaseMessage
        {
            public float X;
            public float Y;
        }

        [Serializable]
        public class MouseActionMessage : BaseMessage
        {
            public string Button;
            public string Action;
            public float X;
            public float Y;
        }

        [Serializable]
        public class KeyboardActionMessage : BaseMessage
        {
            public string Key;
            public string Action;
        }

        [Serializable]
        public class TypeStringMessage : BaseMessage
        {
            public string Text;
        }

        /// <summary>
        /// Writes inType into inMessage itself before serializing.
        /// </summary>
        public static string ToJson(BaseMessage inMessage, string inType)
        {
            inMessage.Type = inType;
            return JsonUtility.ToJson(inMessage);
        }

        /// <summary>
        /// Reads only the Type field; the other fields are left for a second, typed parse.
        /// </summary>
        public static string GetType(string inJson)
        {
            try
            {
                BaseMessage msg = JsonUtility.FromJson<BaseMessage>(inJson);
                return msg != null ? msg.Type : string.Empty;
            }
            catch (Exception e)
            {
                Debug.LogWarning("[RemoteDesktopMessageUtils][GetType] not a remote desktop message: " + e.Message);
                return string.Empty;
            }
        }
    }
}
