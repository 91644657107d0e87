using System;
using UnityEngine;
using Tellemex.Utility;
using Status = Tellemex.StoreAgency.Status;

namespace Tellemex.CarVr
{
    /// <summary>
    /// The bridge to the device's store service: each call goes to the service's Java class and its answer,
    /// a status and a message (JSON on success, the error text otherwise), is handed to the callback.
    /// </summary>
    internal static class StoreAgent
    {
        internal const string ServiceClassName = "com.tellemex.storeagent.StoreAgent";

        private static readonly string typeName = typeof(StoreAgent).Name;

        [Serializable]
        private class Answer
        {
            public string status;
            public string message;
        }

        /// <summary>
        /// Every path ends in exactly one callback. Any exception becomes ERROR with the
        /// exception's message, and any status text other than SUCCESS also counts as ERROR.
        /// </summary>
        public static void Call(Action<Status, string> callback, Enum function, params string[] args)
        {
            Status status;
            string message;
            try
            {
                using (var service = new AndroidJavaClass(ServiceClassName))
                {
                    // The service receives Config.Name, the enum member's name and args.
                    var answer = JsonUtility.FromJson<Answer>(service.CallStatic<string>("call", Config.Name, function.ToString(), args));
                    status = answer.status == Status.SUCCESS.ToString() ? Status.SUCCESS : Status.ERROR;
                    message = answer.message;
                }
            }
            catch (Exception e)
            {
                status = Status.ERROR;
                message = e.Message;
            }
            Util.Log(typeName, function + ":" + status);
            callback?.Invoke(status, message);
        }
    }
}
