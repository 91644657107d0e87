/*
 * Base class for creating and sending user events through abstract hooks. SetClientIdentity and
 * SendUserEvent log hook exceptions and replace null or failed results, but CreateUserEvent calls
 * its hook directly, so its exceptions and null results reach the caller.
 */
using System;
using Braribex.Magnet.Apis.Log;

namespace Braribex.Magnet.Apis
{
    public abstract class EventManager : IIdentifiable
    {
        public class SendUserEventResult
        {
            public GenericStatus Status { get; set; }
        }

        protected abstract EventManager OnSetClientIdentity(ClientIdentityInfo clientIdentity);
        protected abstract UserEventInfo OnCreateUserEvent();
        protected abstract SendUserEventResult OnSendUserEvent(UserEventInfo userEvent);

        public IIdentifiable SetClientIdentity(ClientIdentityInfo clientIdentity)
        {
            // A null identity is ignored and returns this, as in the other managers.
            if (clientIdentity == null) return this;

            EventManager result = this;
            try
            {
                result = OnSetClientIdentity(clientIdentity);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(EventManager)).Error(e.ToString(), "SetClientIdentity");
            }

            return result;
        }

        public UserEventInfo CreateUserEvent()
        {
            // There is no try block here, so an exception from the hook propagates to the caller.
            return OnCreateUserEvent();
        }

        public SendUserEventResult SendUserEvent(UserEventInfo userEvent)
        {
            // userEvent is not checked, so null goes straight to OnSendUserEvent. A new
            // SendUserEventResult is returned if the hook throws or yields null.
            SendUserEventResult result = null;
            try
            {
                result = OnSendUserEvent(userEvent);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(EventManager)).Error(e.ToString(), "SendUserEvent");
            }

            return result ?? new SendUserEventResult();
        }
    }
}
