/*
 * Base class for device access that puts validation, exception logging and null handling around
 * abstract hooks. Each public method first rejects blank ids or null input with InvalidData
 * without calling its hook. It then calls the matching protected OnX hook inside a try block and
 * logs any exception under the method's name. If the hook throws or returns null, it returns a
 * freshly made default result. Callers therefore always get a non-null result object. A failure
 * shows up only as whatever Status a new result carries by default.
 */
using System;
using System.Collections.Generic;
using Braribex.Magnet.Apis.Log;

namespace Braribex.Magnet.Apis
{
    public abstract class DeviceManager : IIdentifiable
    {
        public class GetDeviceListResult
        {
            /// <summary>
            /// Starts as an empty list, so a default result made after a failure still has a list
            /// to iterate.
            /// </summary>
            public List<string> DeviceList { get; set; } = new List<string>();
            public GenericStatus Status { get; set; }
        }

        public class GetDeviceResult
        {
            public DeviceInfo Device { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class AddDummyDeviceResult
        {
            public string DeviceId { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class RemoveDummyDeviceResult
        {
            public GenericStatus Status { get; set; }
        }

        protected abstract GetDeviceResult OnGetDevice(string deviceId);
        protected abstract GetDeviceListResult OnGetDeviceList();
        protected abstract DeviceManager OnSetClientIdentity(ClientIdentityInfo clientIdentity);
        protected abstract AddDummyDeviceResult OnAddDummyDevice(DummyDeviceInfo dummyDeviceInfo);
        protected abstract RemoveDummyDeviceResult OnRemoveDummyDevice(string deviceId);

        public GetDeviceResult GetDevice(string deviceId)
        {
            // Null, empty and whitespace-only ids, such as "  ", all stop here, and OnGetDevice is
            // never called.
            if (string.IsNullOrWhiteSpace(deviceId)) return new GetDeviceResult { Status = GenericStatus.InvalidData };

            GetDeviceResult result = null;
            try
            {
                result = OnGetDevice(deviceId);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(DeviceManager)).Error(e.ToString(), "GetDevice");
            }

            // A new GetDeviceResult has no Device, so callers must check Status before reading the
            // device.
            return result ?? new GetDeviceResult();
        }

        public GetDeviceListResult GetDeviceList()
        {
            GetDeviceListResult result = null;
            try
            {
                result = OnGetDeviceList();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(DeviceManager)).Error(e.ToString(), "GetDeviceList");
            }

            return result ?? new GetDeviceListResult();
        }

        /// <summary>
        /// A null identity is ignored and returns this. If the hook throws, the logged failure also
        /// returns this. Otherwise the hook's returned manager is passed on, which may be a
        /// different object.
        /// </summary>
        public IIdentifiable SetClientIdentity(ClientIdentityInfo clientIdentity)
        {
            if (clientIdentity == null) return this;

            DeviceManager result = this;
            try
            {
                result = OnSetClientIdentity(clientIdentity);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(DeviceManager)).Error(e.ToString(), "SetClientIdentity");
            }

            return result;
        }

        public AddDummyDeviceResult AddDummyDevice(DummyDeviceInfo dummyDeviceInfo)
        {
            // Checks only for null. The fields inside DummyDeviceInfo are left for the hook to
            // validate.
            if (dummyDeviceInfo == null) return new AddDummyDeviceResult { Status = GenericStatus.InvalidData };

            AddDummyDeviceResult result = null;
            try
            {
                result = OnAddDummyDevice(dummyDeviceInfo);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(DeviceManager)).Error(e.ToString(), "AddDummyDevice");
            }

            return result ?? new AddDummyDeviceResult();
        }

        public RemoveDummyDeviceResult RemoveDummyDevice(string deviceId)
        {
            // Uses the same blank-id rule as GetDevice before any removal is attempted.
            if (string.IsNullOrWhiteSpace(deviceId)) return new RemoveDummyDeviceResult { Status = GenericStatus.InvalidData };

            RemoveDummyDeviceResult result = null;
            try
            {
                result = OnRemoveDummyDevice(deviceId);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(DeviceManager)).Error(e.ToString(), "RemoveDummyDevice");
            }

            return result ?? new RemoveDummyDeviceResult();
        }
    }
}
