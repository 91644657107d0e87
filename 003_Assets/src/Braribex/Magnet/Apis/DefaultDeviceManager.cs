/*
 * Wraps device lookup and dummy-device management around the shared local-control client and turns
 * each client answer into this library's result types. Every public hook forwards to a virtual
 * OnOverride method, and each of those methods follows the same steps. It stamps the stored client
 * identity on the singleton client and checks that the client is ready. It then makes one request
 * and maps the client status by name onto GenericStatus. A missing connection ends the call early
 * with ConnectionNotReady.
 */
using System;
using static Braribex.Magnet.Apis.Console.LocalControl;
using Braribex.Magnet.Apis.Log;
using Convert = Braribex.Magnet.Apis.Util.Convert;

namespace Braribex.Magnet.Apis
{
	public class DefaultDeviceManager : DeviceManager
	{
		/// <summary>
		/// Set only through OnSetClientIdentity and read on every request; while it is unset,
		/// whatever Converter.ConvertFrom yields for null is what gets stamped on the client.
		/// </summary>
		private ClientIdentityInfo _clientIdentity;

		/// <summary>
		/// A subclass that overrides OnOverrideGetDevice changes this call without touching the
		/// base contract.
		/// </summary>
		protected override GetDeviceResult OnGetDevice(string deviceId)
		{
			return OnOverrideGetDevice(deviceId);
		}

		protected override GetDeviceListResult OnGetDeviceList()
		{
			return OnOverrideGetDeviceList();
		}

		protected virtual GetDeviceResult OnOverrideGetDevice(string deviceId)
		{
			// Client.GetInstance() is shared, so the identity is set again before every request;
			// the identity last stored here is the one the request carries.
			var client = Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
			// No request is sent when the client is not ready, and Device stays at its default.
			if (!client.IsReady())
			{
				return new GetDeviceResult
				{
					Status = GenericStatus.ConnectionNotReady
				};
			}

			var clientResult = client.GetDeviceV1Device(deviceId);
			var status = clientResult.Status;
			// On failure only the mapped status is returned and Device is left unset.
			if (status != ClientGenericStatus.Ok)
			{
				return new GetDeviceResult
				{
					Status = Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(status),
				};
			}

			return new GetDeviceResult
			{
				Device = Converter.ConvertFrom(clientResult.Device),
				Status = GenericStatus.Ok
			};
		}

		protected virtual GetDeviceListResult OnOverrideGetDeviceList()
		{
			var client = Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
			if (!client.IsReady())
			{
				return new GetDeviceListResult
				{
					Status = GenericStatus.ConnectionNotReady
				};
			}

			var clientResult = client.GetDeviceV1List();
			var status = clientResult.Status;
			if (status != ClientGenericStatus.Ok)
			{
				return new GetDeviceListResult
				{
					Status = Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(status),
				};
			}

			// The list is handed through exactly as the client returned it, while a single device
			// goes through Converter.
			return new GetDeviceListResult
			{
				DeviceList = clientResult.DeviceList,
				Status = GenericStatus.Ok
			};
		}

		protected override DeviceManager OnSetClientIdentity(ClientIdentityInfo clientIdentity)
		{
			_clientIdentity = clientIdentity;
			return this;
		}

		protected override AddDummyDeviceResult OnAddDummyDevice(DummyDeviceInfo dummyDeviceInfo)
		{
			return OnOverrideAddDummyDevice(dummyDeviceInfo);
		}

		protected override RemoveDummyDeviceResult OnRemoveDummyDevice(string deviceId)
		{
			return OnOverrideRemoveDummyDevice(deviceId);
		}

		protected virtual AddDummyDeviceResult OnOverrideAddDummyDevice(DummyDeviceInfo dummyDeviceInfo)
		{
			var client = Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
			if (!client.IsReady())
			{
				return new AddDummyDeviceResult
				{
					Status = GenericStatus.ConnectionNotReady
				};
			}

			var clientResult = client.AddDeviceV1DummyDevice(Converter.ConvertFrom(dummyDeviceInfo));
			var clientGenericStatus = clientResult.Status;
			if (clientGenericStatus != ClientGenericStatus.Ok)
			{
				return new AddDummyDeviceResult
				{
					Status = Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(clientGenericStatus),
				};
			}

			return new AddDummyDeviceResult
			{
				DeviceId = clientResult.DeviceId,
				Status = GenericStatus.Ok
			};
		}

		protected virtual RemoveDummyDeviceResult OnOverrideRemoveDummyDevice(string deviceId)
		{
			var client = Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
			if (!client.IsReady())
			{
				return new RemoveDummyDeviceResult
				{
					Status = GenericStatus.ConnectionNotReady
				};
			}

			// There is no separate Ok branch: whatever the client reports, Ok included, is mapped
			// by name and returned.
			var clientResult = client.RemoveDeviceV1DummyDevice(deviceId);
			var status = clientResult.Status;

			return new RemoveDummyDeviceResult
			{
				Status = Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
			};
		}
	}
}
