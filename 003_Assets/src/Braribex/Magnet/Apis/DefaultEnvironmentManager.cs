/*
 * Answers environment questions such as locale, platform version, update state and service
 * endpoints. It asks the local-control client first and falls back to the Windows registry or
 * built-in defaults when the client is not ready or fails. Locale falls back to per-product values
 * under HKCU. Service configuration falls back to an HKLM environment switch that picks stage
 * URIs, or production URIs otherwise. Each public hook forwards to a virtual OnOverride method,
 * and the built-in base URIs are reached only through virtual getters, so subclasses can replace
 * either layer. The client identity stored by OnSetClientIdentity is stamped on the shared client
 * before every request.
 */
using System;
using System.Globalization;
using Braribex.Magnet.Apis.Interop;
using Braribex.Magnet.Apis.Log;
using Braribex.Magnet.Apis.Util;
using static Braribex.Magnet.Apis.Console.LocalControl;
using Convert = Braribex.Magnet.Apis.Util.Convert;

namespace Braribex.Magnet.Apis
{
	public class DefaultEnvironmentManager : EnvironmentManager
	{
		/// <summary>
		/// Stamped on the singleton client at the start of every client-backed method.
		/// </summary>
		private ClientIdentityInfo _clientIdentity;

		/// <summary>
		/// Production and stage base URIs for the account, store and user-event services; they are
		/// used only through the virtual getters below, which feed the HKLM fallback.
		/// </summary>
		private const string DefaultAccountBaseUriProd = "https://account.platform.example/";
		private const string DefaultAccountBaseUriStage = "https://account-stage.platform.example/";
		private const string DefaultStoreBaseUriProd = "https://store.platform.example/";
		private const string DefaultStoreBaseUriStage = "https://store-stage-usw2.platform.example/";
		private const string DefaultUserEventBaseUriProd = "https://events.platform.example/";
		private const string DefaultUserEventBaseUriStage = "https://events-stage-usw2.platform.example/";

		/// <summary>
		/// Returns null for a blank product name, a missing subkey, a missing Language value or a
		/// value that is not a string. Any of these lets the caller's ?? chain move on to the next
		/// product.
		/// </summary>
		private static string GetLocaleFromHkcu(string productName)
		{
			if (string.IsNullOrWhiteSpace(productName)) { return null; }
			using (var hiveKey = Win32Registry.Key.OpenBaseKey(Win32Registry.Hive.CurrentUser, Win32Registry.View.Default))
			{
				var subKeyPath = $"SOFTWARE\\BRARIBEX\\{productName}";
				using (var subKey = hiveKey.OpenSubKey(subKeyPath, Win32Registry.KeyPermissionCheck.ReadSubTree))
				{
					var valueObject = subKey?.GetValue("Language");
					if (valueObject == null) { return null; }
					// Checking the kind first means a non-string value, such as a DWORD, yields
					// null instead of an InvalidCastException from the cast below.
					if (subKey.GetValueKind("Language") != Win32Registry.ValueKind.String) { return null; }
					return (string)valueObject;
				}
			}
		}

		protected override string OnGetPlatformLocale()
		{
			return OnOverrideGetPlatformLocale();
		}

		protected override GetPlatformVersionResult OnGetPlatformVersion()
		{
			return OnOverrideGetPlatformVersion();
		}

		protected override string OnGetSystemLocale()
		{
			return OnOverrideGetSystemLocale();
		}

		protected virtual string OnOverrideGetPlatformLocale()
		{
			var client = Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
			// A not-ready client and a non-Ok status both drop through to the registry instead of
			// reporting an error.
			if (client.IsReady())
			{
				var clientResult = client.GetHostV1Locale();
				if (clientResult.Status == ClientGenericStatus.Ok)
				{
					return clientResult.Locale;
				}
			}

			// Three product subkeys are tried in this fixed order and the first non-null Language
			// wins; if all are absent the result is null.
			return GetLocaleFromHkcu("Magnet") ?? GetLocaleFromHkcu("Tellemex") ?? GetLocaleFromHkcu("BRARIBEX Vive");
		}

		protected virtual GetPlatformVersionResult OnOverrideGetPlatformVersion()
		{
			var client = Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
			// Unlike locale, version has no registry fallback: a missing connection is reported as
			// ConnectionNotReady.
			if (!client.IsReady())
			{
				return new GetPlatformVersionResult
				{
					Status = GenericStatus.ConnectionNotReady
				};
			}

			var clientResult = client.GetHostV1Version();
			var status = clientResult.Status;
			if (status != ClientGenericStatus.Ok)
			{
				return new GetPlatformVersionResult
				{
					Status = Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(status),
				};
			}

			return new GetPlatformVersionResult
			{
				Id = clientResult.Id,
				Status = GenericStatus.Ok,
				Version = clientResult.Version
			};
		}

		protected virtual string OnOverrideGetSystemLocale()
		{
			// Builds a culture from the system default LCID and swaps hyphens for underscores, so
			// a culture named "en-US" comes back as "en_US".
			var defaultCultureInfo = new CultureInfo((int)Windows.GetSystemDefaultLCID());
			return defaultCultureInfo.Name.Replace("-", "_");
		}

		protected override EnvironmentManager OnSetClientIdentity(ClientIdentityInfo clientIdentity)
		{
			_clientIdentity = clientIdentity;
			return this;
		}

		/// <summary>
		/// Tries the 64-bit registry view, then the 32-bit view, then production defaults, so this
		/// method never returns null.
		/// </summary>
		private ServiceConfig GetServiceConfigFromHklm()
		{
			var serviceConfig = GetServiceConfigFromHklm(Win32Registry.View.Registry64);
			if (serviceConfig != null) { return serviceConfig; }
			serviceConfig = GetServiceConfigFromHklm(Win32Registry.View.Registry32);
			if (serviceConfig != null) { return serviceConfig; }
			serviceConfig = new ServiceConfig();
			serviceConfig.AccountDefaultBaseUri = new Uri(OnOverrideGetPlatformAccountBaseUriProd());
			serviceConfig.StoreDefaultBaseUri = new Uri(OnOverrideGetPlatformStoreBaseUriProd());
			serviceConfig.UserEventDefaultBaseUri = new Uri(OnOverrideGetPlatformUserEventBaseUriProd());
			return serviceConfig;
		}

		/// <summary>
		/// Non-null only when the Environment value is a string equal to "stage" in any letter
		/// case. A missing key, a missing value, a non-string value or any other string returns
		/// null, which sends the caller on to the next view.
		/// </summary>
		private ServiceConfig GetServiceConfigFromHklm(Win32Registry.View view)
		{
			using (var hiveKey = Win32Registry.Key.OpenBaseKey(Win32Registry.Hive.LocalMachine, view))
			{
				using (var subKey = hiveKey.OpenSubKey("SOFTWARE\\BRARIBEX\\BRARIBEX Account", Win32Registry.KeyPermissionCheck.ReadSubTree))
				{
					var environment = subKey?.GetValue("Environment");
					if (environment == null) { return null; }
					if (subKey.GetValueKind("Environment") != Win32Registry.ValueKind.String) { return null; }
					var environmentString = (string)environment;
					if ("stage".Equals(environmentString, StringComparison.OrdinalIgnoreCase))
					{
						var serviceConfig = new ServiceConfig();
						serviceConfig.AccountDefaultBaseUri = new Uri(OnOverrideGetPlatformAccountBaseUriStage());
						serviceConfig.StoreDefaultBaseUri = new Uri(OnOverrideGetPlatformStoreBaseUriStage());
						// All three stage URIs come from overridable getters, so a subclass can
						// redirect stage endpoints without touching this lookup.
						serviceConfig.UserEventDefaultBaseUri = new Uri(OnOverrideGetPlatformUserEventBaseUriStage());
						return serviceConfig;
					}
					return null;
				}
			}
		}

		protected override CheckPlatformUpdateResult OnCheckPlatformUpdate()
		{
			return OnOverrideCheckPlatformUpdate();
		}

		protected override ServiceConfig OnGetPlatformServiceConfig()
		{
			return OnOverrideGetPlatformServiceConfig();
		}

		protected virtual CheckPlatformUpdateResult OnOverrideCheckPlatformUpdate()
		{
			var client = Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
			if (!client.IsReady())
			{
				return new CheckPlatformUpdateResult
				{
					Status = GenericStatus.ConnectionNotReady,
				};
			}

			var clientResult = client.CheckHostV1Update();
			var clientGenericStatus = clientResult.Status;
			if (clientGenericStatus != ClientGenericStatus.Ok)
			{
				return new CheckPlatformUpdateResult
				{
					Status = Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(clientGenericStatus),
				};
			}

			// The update state is carried across two distinct HostUpdateStatus enums by matching
			// member names.
			return new CheckPlatformUpdateResult
			{
				UpdateStatus = Convert.ToTypeByName<Console.LocalControl.HostUpdateStatus, EnvironmentManager.HostUpdateStatus>(clientResult.UpdateStatus),
				Status = GenericStatus.Ok
			};
		}

		protected virtual string OnOverrideGetPlatformAccountBaseUriProd()
		{
			return DefaultAccountBaseUriProd;
		}

		protected virtual string OnOverrideGetPlatformAccountBaseUriStage()
		{
			return DefaultAccountBaseUriStage;
		}
		
		/// <summary>
		/// The client's own service configuration is preferred. When the client is not ready or
		/// does not report Ok, the registry switch or production defaults decide the endpoints.
		/// </summary>
		protected virtual ServiceConfig OnOverrideGetPlatformServiceConfig()
		{
			var client = Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
			if (client.IsReady())
			{
				var clientResult = client.GetHostV1ServiceConfig();
				if (clientResult.Status == ClientGenericStatus.Ok)
				{
					// The three URIs are taken from the client result as-is, with no fallback for
					// any one of them on its own.
					return new ServiceConfig
					{
						AccountDefaultBaseUri = clientResult.AccountDefaultBaseUri,
						StoreDefaultBaseUri = clientResult.StoreDefaultBaseUri,
						UserEventDefaultBaseUri = clientResult.UserEventDefaultBaseUri
					};
				}
			}

			return GetServiceConfigFromHklm();
		}

		protected virtual string OnOverrideGetPlatformStoreBaseUriProd()
		{
			return DefaultStoreBaseUriProd;
		}

		protected virtual string OnOverrideGetPlatformStoreBaseUriStage()
		{
			return DefaultStoreBaseUriStage;
		}

		protected virtual string OnOverrideGetPlatformUserEventBaseUriProd()
		{
			return DefaultUserEventBaseUriProd;
		}

		protected virtual string OnOverrideGetPlatformUserEventBaseUriStage()
		{
			return DefaultUserEventBaseUriStage;
		}

		/// <summary>
		/// Reached through OnUpdatePlatform and follows the same ready-check, request and
		/// status-mapping path as OnOverrideCheckPlatformUpdate.
		/// </summary>
		protected virtual UpdatePlatformResult OnOverrideUpdatePlatform()
		{
			var client = Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
			if (!client.IsReady())
			{
				return new UpdatePlatformResult
				{
					Status = GenericStatus.ConnectionNotReady,
				};
			}

			var clientResult = client.UpdateHostV1();
			var clientGenericStatus = clientResult.Status;
			if (clientGenericStatus != ClientGenericStatus.Ok)
			{
				return new UpdatePlatformResult
				{
					Status = Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(clientGenericStatus),
				};
			}

			return new UpdatePlatformResult
			{
				Status = GenericStatus.Ok,
				UpdateStatus = Convert.ToTypeByName<Console.LocalControl.HostUpdateStatus, EnvironmentManager.HostUpdateStatus>(clientResult.UpdateStatus)
			};
		}

		protected override UpdatePlatformResult OnUpdatePlatform()
		{
			return OnOverrideUpdatePlatform();
		}
	}
}
