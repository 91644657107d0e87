using System;
using UnityEngine;
using Tellemex.CarVr;

namespace Tellemex.Utility
{
    internal static class StoreUtil
    {
        /// <summary>
        /// Whether the device's store service runs against the stage servers (debug logs are written only then).
        /// </summary>
        internal static readonly Lazy<bool> Stage = new Lazy<bool>(() =>
        {
            // This is computed once, on the first read. Off Android no Java class is loaded and
            // the answer is always false.
            if (Application.platform != RuntimePlatform.Android)
            {
                return false;
            }
            using (var service = new AndroidJavaClass(StoreAgent.ServiceClassName))
            {
                return service.CallStatic<bool>("isStage");
            }
        });
    }
}
