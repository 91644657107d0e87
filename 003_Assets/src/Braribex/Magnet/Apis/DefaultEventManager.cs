/*
 * Sends user events through the local-control client when it is ready. Otherwise it asks the
 * EnvironmentManager for service endpoints, registers the user-event base URI with the
 * UserEventFactory and commits the converted event in the background.
 */
using Braribex.Magnet.Apis.Event;
using static Braribex.Magnet.Apis.Console.LocalControl;
using Braribex.Magnet.Apis.Log;
using Convert = Braribex.Magnet.Apis.Util.Convert;

namespace Braribex.Magnet.Apis
{
	public class DefaultEventManager : EventManager
	{
		private ClientIdentityInfo _clientIdentity;

		protected override EventManager OnSetClientIdentity(ClientIdentityInfo clientIdentity)
		{
			_clientIdentity = clientIdentity;
			return this;
		}

		protected override UserEventInfo OnCreateUserEvent()
		{
			return new UserEventInfo();
		}

		protected override SendUserEventResult OnSendUserEvent(UserEventInfo userEvent)
		{
			var client = Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
			// When the client is ready, its mapped status is returned directly and the fallback
			// below is not tried.
			if (client.IsReady())
			{
				var clientResult = client.SendEventV1UserEvent(Converter.ConvertFrom(userEvent));
				var clientGenericStatus = clientResult.Status;
				return new SendUserEventResult
				{
					Status = Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(clientGenericStatus),
				};
			}

			// The fallback builds an EnvironmentManager through the factory for the same identity,
			// so endpoints follow that manager's client-then-registry rules.
			var environmentManager = PlatformManagerFactory.GetInstance(_clientIdentity).GetPlatformManager<EnvironmentManager>();
			var platformServiceConfig = environmentManager.GetPlatformServiceConfig();
			var userEventDefaultBaseUri = platformServiceConfig.UserEventDefaultBaseUri;
			if (userEventDefaultBaseUri != null)
			{
				// Registering happens before conversion; a null base URI leaves whatever the
				// factory already holds.
				UserEventFactory.RegisterServiceBaseUri(userEventDefaultBaseUri);
			}

			var newUserEvent = Converter.ConvertFrom2(userEvent);
			if (newUserEvent != null)
			{
				// Ok is returned right after starting the commit and reflects no outcome of it;
				// only a null conversion result gives ConnectionNotReady.
				newUserEvent.CommitInBackground();
				return new SendUserEventResult
				{
					Status = GenericStatus.Ok,
				};
			}

			return new SendUserEventResult
			{
				Status = GenericStatus.ConnectionNotReady,
			};
		}
	}
}
