/*
 * Declares the types of a local client API. Enums name the statuses and kinds of content, devices,
 * users and host updates. Most enum members carry a DescriptionAttribute string. The abstract
 * Client class keeps a locked, process-wide cache of named instances, built by reflection from a
 * registered or explicit subclass type, and falls back to DefaultLocalControl.DefaultClient when
 * building fails. Each public Client method follows one template: check its arguments, often call
 * OnSetName with the instance's Name, call a matching protected abstract On* hook, log any
 * exception, and replace a null or failed result with a freshly constructed one. The remaining
 * classes are plain property bags that carry those results and their nested data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;

using Braribex.Magnet.Apis.Log;

namespace Braribex.Magnet.Apis.Console
{
	/// <summary>
	/// Holds only nested types and no members of its own, so callers reach everything through it,
	/// as in LocalControl.Client or LocalControl.ContentInfo.
	/// </summary>
	public class LocalControl
	{
		/// <summary>
		/// Every Client*Result class carries this as Status. Unlike the other enums, its members
		/// have no Description attributes. The Client wrappers set InvalidData themselves when an
		/// argument check fails. Every other value comes only from a subclass hook, or is Unknown
		/// when a wrapper builds its fallback result.
		/// </summary>
		public enum ClientGenericStatus
		{
			/// <summary>
			/// Unknown is value 0, the default of the enum, so a result created with new and never
			/// filled already reports Unknown. Moving another member above it would change what
			/// every fallback result reports.
			/// </summary>
			Unknown,
			Ok,
			/// <summary>
			/// This is the only member the Client wrappers in this file assign directly, and only
			/// when an argument fails validation before any hook runs.
			/// </summary>
			InvalidData,
			InvalidResponse,
			ConnectionNotReady,
			InsufficientPermission,
			NotAvailable,
			PermissionCheckPending,
			DataNotReady,
			InsufficientBuffer,
			UpgradeRequired,
			InvalidCallingThread
		}

		/// <summary>
		/// Each member pairs with a lowercase string through DescriptionAttribute. That string is
		/// only reachable by reflection, for example TypeDescriptor or GetCustomAttribute, and
		/// nothing in this file reads it. Renaming a member therefore leaves its string unchanged,
		/// and editing a string leaves the member name unchanged.
		/// </summary>
		public enum ContentChannelType
		{
			[Description("unknown")] Unknown,
			/// <summary>
			/// TellemexStore, TellemexArcade and TellemexSubscription get distinct strings, so code
			/// that maps between strings and members can tell the three channels apart.
			/// </summary>
			[Description("tellemex")] TellemexStore,
			[Description("arcade")] TellemexArcade,
			[Description("subscription")] TellemexSubscription,
			[Description("amazon")] Amazon
		}

		/// <summary>
		/// Disabled is value 0. LaunchContentV2 without a mode argument passes Disabled explicitly,
		/// and the same value is the default of this enum.
		/// </summary>
		public enum ContentCustomLaunchArgumentMode
		{
			[Description("disabled")] Disabled,
			[Description("append")] Append,
			[Description("override")] Override
		}

		public enum ContentDownloadRootUpdateStatus
		{
			[Description("unknown")] Unknown,
			[Description("update_success")] UpdateSuccess,
			[Description("invalid_path_format")] InvalidPathFormat,
			[Description("invalid_path_character")] InvalidPathCharacter,
			[Description("invalid_path_permission")] InvalidPathPermission,
			[Description("path_too_long")] PathTooLong
		}

		/// <summary>
		/// This enum has no Unknown member, so its default value of 0 is CancelInstallation. Any
		/// code that leaves such a field unset gets a cancel action, not a neutral one.
		/// </summary>
		public enum ContentInstallActionType
		{
			[Description("cancel_installation")] CancelInstallation,
			[Description("cancel_update")] CancelUpdate,
			[Description("install")] Install,
			[Description("pause_installation")] PauseInstallation,
			[Description("pause_update")] PauseUpdate,
			[Description("remove")] Remove,
			[Description("update")] Update
		}

		/// <summary>
		/// NotInstalled is value 0. A ContentInfo or an install-status result that a hook never
		/// fills therefore reports NotInstalled.
		/// </summary>
		public enum ContentInstallStatus
		{
			[Description("not_installed")] NotInstalled,
			[Description("installed")] Installed,
			[Description("installing")] Installing,
			[Description("install_failed")] InstallFailed,
			[Description("install_paused")] InstallPaused,
			[Description("install_pending")] InstallPending,
			[Description("removing")] Removing,
			[Description("updating")] Updating,
			[Description("update_failed")] UpdateFailed,
			[Description("update_paused")] UpdatePaused,
			[Description("update_pending")] UpdatePending
		}

		/// <summary>
		/// The install, ownership and session members sit beside the plain success and failure
		/// members. A status poll can therefore say why a launch did not start, not only whether it
		/// did.
		/// </summary>
		public enum ContentLaunchStatus
		{
			[Description("unknown")] Unknown,
			[Description("launch_success")] LaunchSuccess,
			[Description("not_installed")] NotInstalled,
			[Description("not_owned")] NotOwned,
			[Description("concurrent_session_exceeded")] ConcurrentSessionExceeded,
			[Description("installation_incomplete")] InstallationIncomplete,
			[Description("decryption_failed")] DecryptionFailed,
			[Description("launch_failed")] LaunchFailed
		}

		/// <summary>
		/// The Description strings here are standard MIME media types. Image maps only to
		/// image/jpeg, so an image in any other format has no member of its own.
		/// </summary>
		public enum ContentMediaType
		{
			[Description("unknown")] Unknown,
			[Description("image/jpeg")] Image,
			[Description("video/mp4")] VideoMp4,
			[Description("video/webm")] VideoWebm
		}

		/// <summary>
		/// NotOwned is value 0, so an unfilled ContentOwnershipInfo reads as not owned, not as
		/// unknown.
		/// </summary>
		public enum ContentOwnershipType
		{
			[Description("not_owned")] NotOwned,
			[Description("owned")] Owned,
			[Description("subscribed")] Subscribed,
			[Description("subscription_expired")] SubscriptionExpired,
			[Description("revoked")] Revoked,
			[Description("external")] External,
			[Description("preloaded")] Preloaded
		}

		/// <summary>
		/// NotSupported is a separate member from Unknown. A hook can report that running status
		/// cannot be given for a content item, which is different from leaving it undetermined.
		/// </summary>
		public enum ContentRunningStatus
		{
			[Description("unknown")] Unknown,
			[Description("not_supported")] NotSupported,
			[Description("not_installed")] NotInstalled,
			[Description("not_running")] NotRunning,
			[Description("running")] Running
		}

		public enum ContentSourceType
		{
			[Description("unknown")] Unknown,
			[Description("tellemex")] Tellemex,
			[Description("steam")] Steam
		}

		/// <summary>
		/// Infinity is the only concrete member besides Unknown. Its Description string differs
		/// from the member name.
		/// </summary>
		public enum ContentStoreType
		{
			[Description("unknown")] Unknown,
			[Description("playinfinity")] Infinity
		}

		public enum ContentTerminateStatus
		{
			[Description("unknown")] Unknown,
			[Description("terminate_success")] TerminateSuccess,
			[Description("terminating")] Terminating,
			[Description("terminate_failed")] TerminateFailed
		}

		/// <summary>
		/// Automatic is value 0. The fallback result of GetContentV1OverallUpdatePolicy therefore
		/// reports Automatic together with Status Unknown, so callers must check Status before
		/// trusting the policy.
		/// </summary>
		public enum ContentUpdatePolicyType
		{
			[Description("automatic")] Automatic,
			[Description("manual")] Manual,
			[Description("mixed")] Mixed
		}

		public enum DeviceType
		{
			[Description("unknown")] Unknown,
			[Description("head_mounted_display")] HeadMountedDisplay,
			[Description("motion_controller")] MotionController
		}

		/// <summary>
		/// This enum is shared by ClientCheckHostV1UpdateResult and ClientUpdateHostV1Result. Both
		/// report Unknown when their wrapper falls back.
		/// </summary>
		public enum HostUpdateStatus
		{
			[Description("unknown")] Unknown,

			[Description("update_available")] UpdateAvailable,
			[Description("update_not_available")] UpdateNotAvailable,
			[Description("updating")] Updating,
			[Description("update_scheduled")] UpdateScheduled,
			[Description("update_pending")] UpdatePending
		}

		/// <summary>
		/// This enum is used only as InternalStatus of ClientGetUserV2UserAccessTokenResult, next
		/// to the generic Status. It gives a finer reason than ClientGenericStatus can.
		/// </summary>
		public enum UserAccessTokenStatus
		{
			[Description("unknown")] Unknown,

			[Description("ok")] Ok,
			[Description("invalid_client")] InvalidClient,
			[Description("invalid_request")] InvalidRequest,
			[Description("invalid_scope")] InvalidScope,
			[Description("unsupported_grant_type")] UnsupportedGrantType,
			[Description("unverified_user")] UnverifiedUser
		}

		/// <summary>
		/// These tags describe how to read the string values in UserEventInfo.Properties. String is
		/// value 0, so a KeyValuePair created with default has type String.
		/// </summary>
		public enum UserEventPropertyType
		{
			[Description("string")] String,
			[Description("bool")] Bool,
			[Description("double")] Double,
			[Description("float")] Float,
			[Description("int")] Integer,
			[Description("long")] Long
		}

		/// <summary>
		/// Unknown is value 0, so a fallback login-status result reports Unknown for both
		/// LoginStatus and Status.
		/// </summary>
		public enum UserLoginStatus
		{
			[Description("unknown")] Unknown,

			[Description("login_success")] LoginSuccess,
			[Description("login_failed")] LoginFailed,
			[Description("login_cancelled")] LoginCancelled,
			[Description("login_preparing")] LoginPreparing,
			[Description("login_timeout")] LoginTimeout,
			[Description("logging_in")] LoggingIn,
			[Description("invalid_user")] InvalidUser,
			[Description("login_session_exceeded")] LoginSessionExceeded
		}

		public enum UserLogoutStatus
		{
			[Description("unknown")] Unknown,

			[Description("logout_success")] LogoutSuccess,
			[Description("logout_failed")] LogoutFailed,
			[Description("logout_cancelled")] LogoutCancelled,
			[Description("logout_preparing")] LogoutPreparing,
			[Description("logout_timeout")] LogoutTimeout,
			[Description("logging_out")] LoggingOut,
			[Description("invalid_user")] InvalidUser
		}

		/// <summary>
		/// Unknown is value 0. An unfilled UserInternalDetailsInfo therefore has Provider Unknown.
		/// </summary>
		public enum UserProviderType
		{
			[Description("unknown")] Unknown,
			[Description("braribex")] Braribex,
			[Description("facebook")] Facebook,
			[Description("google")] Google,
			[Description("weibo")] Weibo,
			[Description("qq")] Qq,
			[Description("steam")] Steam
		}

		/// <summary>
		/// The public methods are fixed wrappers, and subclasses supply behaviour only through the
		/// protected abstract On* hooks. Instances come from the static GetInstance methods, which
		/// cache one instance per type and name. Name is fixed at construction and passed to
		/// OnSetName before many hooks run.
		/// </summary>
		public abstract class Client
		{
			/// <summary>
			/// Sets the process-wide default type used by GetInstance() and GetInstance(string).
			/// The write is not locked, and a later call overwrites an earlier one. Cached
			/// instances of the old type stay in Instances, but default lookups no longer reach
			/// them, because the cache key begins with the type's full name.
			/// </summary>
			public static void Register<T>()
				where T : Client
			{
				_defaultType = typeof(T);

				Logger.GetInstance(typeof(Client)).Info(
					string.Format("Registered default {0} type to {1}", "Client", _defaultType),
					"Register"
				);
			}

			/// <summary>
			/// Delegates to GetInstance(string) with a fixed built-in name. All parameterless
			/// callers therefore share a single cached instance per default type.
			/// </summary>
			public static Client GetInstance()
			{
				return GetInstance("{a900ca84-db76-4faf-bc90-bf2261adfc13}");
			}

			/// <summary>
			/// Returns null for a null or empty name. A whitespace-only name such as "  " passes
			/// this guard, makes DoGetInstance throw ArgumentException, and ends in the catch
			/// block. That block returns a DefaultClient named "  ".
			/// </summary>
			public static Client GetInstance(string name)
			{
				if (string.IsNullOrEmpty(name))
				{
					return null;
				}

				try
				{
					return DoGetInstance(_defaultType, name);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Fatal(
						string.Format("Instance initialization error: {0}", e),
						"GetInstance"
					);

					Logger.GetInstance(typeof(Client)).Info(
						"Initializing " + typeof(DefaultLocalControl.DefaultClient).FullName + "...",
						"GetInstance"
					);
					return new DefaultLocalControl.DefaultClient(name);
				}
			}

			/// <summary>
			/// Works like GetInstance(string), but resolves T directly and ignores any type set by
			/// Register. Caching is still shared with the other overloads, through the same key
			/// format.
			/// </summary>
			public static Client GetInstance<T>(string name)
				where T : Client
			{
				if (string.IsNullOrEmpty(name))
				{
					return null;
				}

				try
				{
					return DoGetInstance(typeof(T), name);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Fatal(
						string.Format("Instance initialization error: {0}", e),
						"GetInstance"
					);

					Logger.GetInstance(typeof(Client)).Info(
						"Initializing " + typeof(DefaultLocalControl.DefaultClient).FullName + "...",
						"GetInstance"
					);
					return new DefaultLocalControl.DefaultClient(name);
				}
			}

			/// <summary>
			/// Looks up the cache under the lock. On a miss, it builds an instance outside the
			/// lock, either through T's public (string) constructor or as a DefaultClient. It then
			/// stores the result under the same key if the key is still free. The name check here
			/// is stricter than the callers' check and rejects whitespace-only names.
			/// </summary>
			private static Client DoGetInstance(Type type, string name)
			{
				if (type == null || string.IsNullOrWhiteSpace(name))
				{
					throw new ArgumentException("Invalid arguments to get Client instance");
				}

				// The key combines the type's full name and the instance name. For type
				// Acme.Client and name "main", the key is "Acme.Client_name_main". The same name
				// under two different types gives two separate instances.
				string key = type.FullName + "_name_" + name;

				Client instance = null;
				// The lock covers only the lookup. Construction runs outside it, so a slow
				// subclass constructor does not block lookups for other keys.
				lock (InstancesLock)
				{
					if (Instances.ContainsKey(key))
					{
						instance = Instances[key];
					}
				}

				if (instance == null)
				{
					Logger.GetInstance(typeof(Client)).Info("Initializing " + key + "...", "DoGetInstance");

					// GetConstructor(Type[]) searches only public instance constructors. Client's
					// own constructor is protected, so with the initial _defaultType of
					// typeof(Client) this returns null and a DefaultClient is used. A registered
					// type needs a public constructor taking one string.
					ConstructorInfo constructor = type.GetConstructor(new Type[] { typeof(string) });
					if (constructor != null)
					{
						instance = (Client) constructor.Invoke(new object[] { name });
					}
				}

				// This step is reached when the type has no public (string) constructor. The
				// DefaultClient built here is cached under the requested type's key, so later
				// lookups for that key return it without trying reflection again.
				if (instance == null)
				{
					Logger.GetInstance(typeof(Client)).Info("Initializing " + typeof(DefaultLocalControl.DefaultClient).FullName + "...", "DoGetInstance");
					instance = new DefaultLocalControl.DefaultClient(name);
				}

				// Checks the key again before adding, because another thread may have stored an
				// instance for the same key while this one was constructing. Without the check,
				// Dictionary.Add would throw on the duplicate key.
				lock (InstancesLock)
				{
					if (!Instances.ContainsKey(key))
					{
						Instances.Add(key, instance);
					}
				}

				return instance;
			}

			/// <summary>
			/// Maps each cache key built in DoGetInstance to its instance. Access goes only through
			/// InstancesLock, and nothing in this file removes entries, so instances live for the
			/// rest of the process.
			/// </summary>
			private static readonly Dictionary<string, Client> Instances = new Dictionary<string, Client>();
			private static readonly object InstancesLock = new object();
			/// <summary>
			/// Starts as the abstract Client type. Until Register is called, default lookups find
			/// no usable public constructor and fall back to DefaultClient.
			/// </summary>
			private static Type _defaultType = typeof(Client);

			/// <summary>
			/// Never null. The value stays string.Empty unless the constructor receives a non-null
			/// name, and a get-only auto-property cannot change after construction.
			/// </summary>
			public string Name { get; } = string.Empty;

			/// <summary>
			/// A null name leaves Name as string.Empty. GetInstance and DoGetInstance reject null
			/// names before they reach this constructor.
			/// </summary>
			protected Client(string name)
			{
				if (name != null)
				{
					Name = name;
				}
			}

			/// <summary>
			/// Rejects a null argument with InvalidData, without calling the hook. Otherwise it
			/// calls the hook without OnSetName first. An exception is logged at Error with the
			/// method name as tag. If the hook threw or returned null, a new result is returned
			/// with Status Unknown and DeviceId null.
			/// </summary>
			public ClientAddDeviceV1DummyDeviceResult AddDeviceV1DummyDevice(DummyDeviceInfo dummyDeviceInfo)
			{
				if (dummyDeviceInfo == null)
				{
					return new ClientAddDeviceV1DummyDeviceResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientAddDeviceV1DummyDeviceResult result = null;
				try
				{
					result = OnAddDeviceV1DummyDevice(dummyDeviceInfo);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "AddDeviceV1DummyDevice");
				}

				return result != null ? result : new ClientAddDeviceV1DummyDeviceResult();
			}

			/// <summary>
			/// IsNullOrWhiteSpace rejects null, "" and "   " alike. This method does not call
			/// OnSetName before its hook.
			/// </summary>
			public ClientCancelUserV1LoginResult CancelUserV1Login(string loginTrackingId)
			{
				if (string.IsNullOrWhiteSpace(loginTrackingId))
				{
					return new ClientCancelUserV1LoginResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientCancelUserV1LoginResult result = null;
				try
				{
					result = OnCancelUserV1Login(loginTrackingId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "CancelUserV1Login");
				}

				return result != null ? result : new ClientCancelUserV1LoginResult();
			}

			/// <summary>
			/// Takes no arguments, so it has no InvalidData path. It returns only the hook's
			/// result, or a fallback with ContentListDigest null and Status Unknown.
			/// </summary>
			public ClientCheckContentV1ListResult CheckContentV1List()
			{
				ClientCheckContentV1ListResult result = null;
				try
				{
					// Passes Name to the subclass before the real hook runs. Its bool return is
					// discarded. If OnSetName throws, the hook below is skipped and the method
					// returns the fallback result.
					OnSetName(this.Name);
					result = OnCheckContentV1List();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "CheckContentV1List");
				}

				return result != null ? result : new ClientCheckContentV1ListResult();
			}

			public ClientCheckHostV1UpdateResult CheckHostV1Update()
			{
				ClientCheckHostV1UpdateResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnCheckHostV1Update();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "CheckHostV1Update");
				}

				return result != null ? result : new ClientCheckHostV1UpdateResult();
			}

			/// <summary>
			/// The short form passes a null contentBranch and ContentSourceType.Tellemex.
			/// contentLocale goes through unchecked and may be null.
			/// </summary>
			public ClientGetContentV1ContentDetailsResult GetContentV1ContentDetails(string contentId, string contentLocale)
			{
				return GetContentV1ContentDetails(contentId, null, contentLocale, ContentSourceType.Tellemex);
			}

			/// <summary>
			/// Only contentId is validated. The branch and locale may be null or blank when they
			/// reach the hook.
			/// </summary>
			public ClientGetContentV1ContentDetailsResult GetContentV1ContentDetails(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType)
			{
				if (string.IsNullOrWhiteSpace(contentId))
				{
					return new ClientGetContentV1ContentDetailsResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1ContentDetailsResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1ContentDetails(contentId, contentBranch, contentLocale, sourceType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1ContentDetails");
				}

				return result != null ? result : new ClientGetContentV1ContentDetailsResult();
			}

			/// <summary>
			/// Same defaults as the short GetContentV1ContentDetails overload: null branch and
			/// Tellemex source.
			/// </summary>
			public ClientGetContentV1ContentDetailsExtraResult GetContentV1ContentDetailsExtra(string contentId, string contentLocale)
			{
				return GetContentV1ContentDetailsExtra(contentId, null, contentLocale, ContentSourceType.Tellemex);
			}

			public ClientGetContentV1ContentDetailsExtraResult GetContentV1ContentDetailsExtra(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType)
			{
				if (string.IsNullOrWhiteSpace(contentId))
				{
					return new ClientGetContentV1ContentDetailsExtraResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1ContentDetailsExtraResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1ContentDetailsExtra(contentId, contentBranch, contentLocale, sourceType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1ContentDetailsExtra");
				}

				return result != null ? result : new ClientGetContentV1ContentDetailsExtraResult();
			}

			/// <summary>
			/// The short list form uses the same null-branch and Tellemex defaults as the
			/// single-item overloads.
			/// </summary>
			public ClientGetContentV1ContentDetailsExtraListResult GetContentV1ContentDetailsExtraList(List<string> contentIdList, string contentLocale)
			{
				return GetContentV1ContentDetailsExtraList(contentIdList, null, contentLocale, ContentSourceType.Tellemex);
			}

			public ClientGetContentV1ContentDetailsExtraListResult GetContentV1ContentDetailsExtraList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType)
			{
				// A null or empty list gives InvalidData. Count <= 0 can only mean zero, since
				// Count is never negative. The elements themselves are not checked, so a list such
				// as [null, " "] reaches the hook as given.
				if (contentIdList == null || contentIdList.Count <= 0)
				{
					return new ClientGetContentV1ContentDetailsExtraListResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1ContentDetailsExtraListResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1ContentDetailsExtraList(contentIdList, contentBranch, contentLocale, sourceType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1ContentDetailsExtraList");
				}

				// The fallback result already holds an empty ContentDetailsExtraList, so callers
				// can iterate it without a null check.
				return result != null ? result : new ClientGetContentV1ContentDetailsExtraListResult();
			}

			public ClientGetContentV1ContentDetailsListResult GetContentV1ContentDetailsList(List<string> contentIdList, string contentLocale)
			{
				return GetContentV1ContentDetailsList(contentIdList, null, contentLocale, ContentSourceType.Tellemex);
			}

			/// <summary>
			/// Validation and defaults match GetContentV1ContentDetailsExtraList. Only the hook and
			/// the result type differ.
			/// </summary>
			public ClientGetContentV1ContentDetailsListResult GetContentV1ContentDetailsList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType)
			{
				if (contentIdList == null || contentIdList.Count <= 0)
				{
					return new ClientGetContentV1ContentDetailsListResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1ContentDetailsListResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1ContentDetailsList(contentIdList, contentBranch, contentLocale, sourceType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1ContentDetailsList");
				}

				return result != null ? result : new ClientGetContentV1ContentDetailsListResult();
			}

			/// <summary>
			/// This method has no short overload and no sourceType parameter. contentBranch and
			/// contentLocale go to the hook unchecked.
			/// </summary>
			public ClientGetContentV1ContentInstallStatusResult GetContentV1ContentInstallStatus(string contentId, string contentBranch, string contentLocale)
			{
				if (string.IsNullOrWhiteSpace(contentId))
				{
					return new ClientGetContentV1ContentInstallStatusResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1ContentInstallStatusResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1ContentInstallStatus(contentId, contentBranch, contentLocale);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1ContentInstallStatus");
				}

				return result != null ? result : new ClientGetContentV1ContentInstallStatusResult();
			}

			/// <summary>
			/// Defaults to a null branch and the Tellemex source.
			/// </summary>
			public ClientGetContentV1ContentOwnershipResult GetContentV1ContentOwnership(string userId, string contentId)
			{
				return GetContentV1ContentOwnership(userId, contentId, null, ContentSourceType.Tellemex);
			}

			/// <summary>
			/// Both ids are required. If either userId or contentId is blank, the method returns
			/// InvalidData without calling OnSetName or the hook.
			/// </summary>
			public ClientGetContentV1ContentOwnershipResult GetContentV1ContentOwnership(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
			{
				if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(contentId))
				{
					return new ClientGetContentV1ContentOwnershipResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1ContentOwnershipResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1ContentOwnership(userId, contentId, contentBranch, sourceType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1ContentOwnership");
				}

				return result != null ? result : new ClientGetContentV1ContentOwnershipResult();
			}

			public ClientGetContentV1ContentOwnershipListResult GetContentV1ContentOwnershipList(string userId, List<string> contentIdList)
			{
				return GetContentV1ContentOwnershipList(userId, contentIdList, null, ContentSourceType.Tellemex);
			}

			/// <summary>
			/// Three checks lead to InvalidData: a blank userId, a null contentIdList, or an empty
			/// contentIdList. Blank entries inside the list still pass.
			/// </summary>
			public ClientGetContentV1ContentOwnershipListResult GetContentV1ContentOwnershipList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType)
			{
				if (string.IsNullOrWhiteSpace(userId) || contentIdList == null || contentIdList.Count <= 0)
				{
					return new ClientGetContentV1ContentOwnershipListResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1ContentOwnershipListResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1ContentOwnershipList(userId, contentIdList, contentBranch, sourceType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1ContentOwnershipList");
				}

				return result != null ? result : new ClientGetContentV1ContentOwnershipListResult();
			}

			/// <summary>
			/// This method has no short overload, so callers always choose sourceType. It also does
			/// not call OnSetName before its hook.
			/// </summary>
			public ClientGetContentV1ContentRunningStatusResult GetContentV1ContentRunningStatus(string contentId, ContentSourceType sourceType)
			{
				if (string.IsNullOrWhiteSpace(contentId))
				{
					return new ClientGetContentV1ContentRunningStatusResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1ContentRunningStatusResult result = null;
				try
				{
					result = OnGetContentV1ContentRunningStatus(contentId, sourceType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1ContentRunningStatus");
				}

				return result != null ? result : new ClientGetContentV1ContentRunningStatusResult();
			}

			/// <summary>
			/// Defaults to a null branch and the Tellemex source, like the other content overloads
			/// that take a user.
			/// </summary>
			public ClientGetContentV1ContentUsageResult GetContentV1ContentUsage(string userId, string contentId)
			{
				return GetContentV1ContentUsage(userId, contentId, null, ContentSourceType.Tellemex);
			}

			public ClientGetContentV1ContentUsageResult GetContentV1ContentUsage(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
			{
				if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(contentId))
				{
					return new ClientGetContentV1ContentUsageResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1ContentUsageResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1ContentUsage(userId, contentId, contentBranch, sourceType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1ContentUsage");
				}

				return result != null ? result : new ClientGetContentV1ContentUsageResult();
			}

			public ClientGetContentV1ContentUsageListResult GetContentV1ContentUsageList(string userId, List<string> contentIdList)
			{
				return GetContentV1ContentUsageList(userId, contentIdList, null, ContentSourceType.Tellemex);
			}

			/// <summary>
			/// Validation matches GetContentV1ContentOwnershipList. The fallback ContentUsageList
			/// is empty, not null.
			/// </summary>
			public ClientGetContentV1ContentUsageListResult GetContentV1ContentUsageList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType)
			{
				if (string.IsNullOrWhiteSpace(userId) || contentIdList == null || contentIdList.Count <= 0)
				{
					return new ClientGetContentV1ContentUsageListResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1ContentUsageListResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1ContentUsageList(userId, contentIdList, contentBranch, sourceType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1ContentUsageList");
				}

				return result != null ? result : new ClientGetContentV1ContentUsageListResult();
			}

			/// <summary>
			/// Takes no input and does not call OnSetName. On failure, LatestDownloadRoot is null,
			/// so callers must test Status or null before using it.
			/// </summary>
			public ClientGetContentV1LatestDownloadRootResult GetContentV1LatestDownloadRoot()
			{
				ClientGetContentV1LatestDownloadRootResult result = null;
				try
				{
					result = OnGetContentV1LatestDownloadRoot();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1LatestDownloadRoot");
				}

				return result != null ? result : new ClientGetContentV1LatestDownloadRootResult();
			}

			/// <summary>
			/// The tracking id has the same role as LaunchStatusTrackingId in the two launch
			/// results. A caller launches first, then passes that id here. A blank id returns
			/// InvalidData.
			/// </summary>
			public ClientGetContentV1LaunchStatusResult GetContentV1LaunchStatus(string launchTrackingId)
			{
				if (string.IsNullOrWhiteSpace(launchTrackingId))
				{
					return new ClientGetContentV1LaunchStatusResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1LaunchStatusResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1LaunchStatus(launchTrackingId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1LaunchStatus");
				}

				return result != null ? result : new ClientGetContentV1LaunchStatusResult();
			}

			/// <summary>
			/// The fallback has an empty ContentList and ContentListFromIndex, ContentListToIndex
			/// and ContentListTotalSize all 0, so it reads as an empty listing with Status Unknown.
			/// </summary>
			public ClientGetContentV1ListResult GetContentV1List()
			{
				ClientGetContentV1ListResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1List();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1List");
				}

				return result != null ? result : new ClientGetContentV1ListResult();
			}

			/// <summary>
			/// Takes no input and does not call OnSetName. The fallback reports OverallUpdatePolicy
			/// Automatic, because that is value 0 of the enum.
			/// </summary>
			public ClientGetContentV1OverallUpdatePolicyResult GetContentV1OverallUpdatePolicy()
			{
				ClientGetContentV1OverallUpdatePolicyResult result = null;
				try
				{
					result = OnGetContentV1OverallUpdatePolicy();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1OverallUpdatePolicy");
				}

				return result != null ? result : new ClientGetContentV1OverallUpdatePolicyResult();
			}

			/// <summary>
			/// The parameter has the same role as TerminateStatusTrackingId in
			/// ClientTerminateContentV1Result. A blank id returns InvalidData.
			/// </summary>
			public ClientGetContentV1TerminateStatusResult GetContentV1TerminateStatus(string terminateTrackingId)
			{
				if (string.IsNullOrWhiteSpace(terminateTrackingId))
				{
					return new ClientGetContentV1TerminateStatusResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetContentV1TerminateStatusResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetContentV1TerminateStatus(terminateTrackingId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetContentV1TerminateStatus");
				}

				return result != null ? result : new ClientGetContentV1TerminateStatusResult();
			}

			/// <summary>
			/// deviceId can come from the DeviceList of GetDeviceV1List. A blank id returns
			/// InvalidData.
			/// </summary>
			public ClientGetDeviceV1DeviceResult GetDeviceV1Device(string deviceId)
			{
				if (string.IsNullOrWhiteSpace(deviceId))
				{
					return new ClientGetDeviceV1DeviceResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetDeviceV1DeviceResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetDeviceV1Device(deviceId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetDeviceV1Device");
				}

				return result != null ? result : new ClientGetDeviceV1DeviceResult();
			}

			/// <summary>
			/// The fallback DeviceList is empty, not null.
			/// </summary>
			public ClientGetDeviceV1ListResult GetDeviceV1List()
			{
				ClientGetDeviceV1ListResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetDeviceV1List();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetDeviceV1List");
				}

				return result != null ? result : new ClientGetDeviceV1ListResult();
			}

			/// <summary>
			/// The fallback Locale is "en_US", from the result class initializer, not empty or
			/// null. A caller that ignores Status gets that locale even when the hook failed.
			/// </summary>
			public ClientGetHostV1LocaleResult GetHostV1Locale()
			{
				ClientGetHostV1LocaleResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetHostV1Locale();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetHostV1Locale");
				}

				return result != null ? result : new ClientGetHostV1LocaleResult();
			}

			/// <summary>
			/// The three base Uris are null in the fallback result.
			/// </summary>
			public ClientGetHostV1ServiceConfigResult GetHostV1ServiceConfig()
			{
				ClientGetHostV1ServiceConfigResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetHostV1ServiceConfig();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetHostV1ServiceConfig");
				}

				return result != null ? result : new ClientGetHostV1ServiceConfigResult();
			}

			/// <summary>
			/// Id and Version are empty strings in the fallback, from the property initializers, so
			/// string operations on them do not throw.
			/// </summary>
			public ClientGetHostV1VersionResult GetHostV1Version()
			{
				ClientGetHostV1VersionResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetHostV1Version();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetHostV1Version");
				}

				return result != null ? result : new ClientGetHostV1VersionResult();
			}

			/// <summary>
			/// The fallback UserList is empty. Its entries are the userId strings that the
			/// user-scoped methods expect.
			/// </summary>
			public ClientGetUserV1ListResult GetUserV1List()
			{
				ClientGetUserV1ListResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetUserV1List();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetUserV1List");
				}

				return result != null ? result : new ClientGetUserV1ListResult();
			}

			/// <summary>
			/// This method does not call OnSetName. Its id has the same role as
			/// LoginStatusTrackingId in RequestUserV1Login's result, and CancelUserV1Login takes
			/// the same kind of id.
			/// </summary>
			public ClientGetUserV1LoginStatusResult GetUserV1LoginStatus(string loginTrackingId)
			{
				if (string.IsNullOrWhiteSpace(loginTrackingId))
				{
					return new ClientGetUserV1LoginStatusResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetUserV1LoginStatusResult result = null;
				try
				{
					result = OnGetUserV1LoginStatus(loginTrackingId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetUserV1LoginStatus");
				}

				return result != null ? result : new ClientGetUserV1LoginStatusResult();
			}

			/// <summary>
			/// This is the counterpart of GetUserV1LoginStatus for ids returned as
			/// LogoutStatusTrackingId by RequestUserV1Logout.
			/// </summary>
			public ClientGetUserV1LogoutStatusResult GetUserV1LogoutStatus(string logoutTrackingId)
			{
				if (string.IsNullOrWhiteSpace(logoutTrackingId))
				{
					return new ClientGetUserV1LogoutStatusResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetUserV1LogoutStatusResult result = null;
				try
				{
					result = OnGetUserV1LogoutStatus(logoutTrackingId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetUserV1LogoutStatus");
				}

				return result != null ? result : new ClientGetUserV1LogoutStatusResult();
			}

			/// <summary>
			/// The fallback has an empty AccessToken, both times in seconds at 0, and Status
			/// Unknown.
			/// </summary>
			public ClientGetUserV1UserAccessTokenResult GetUserV1UserAccessToken(string userId)
			{
				if (string.IsNullOrWhiteSpace(userId))
				{
					return new ClientGetUserV1UserAccessTokenResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetUserV1UserAccessTokenResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetUserV1UserAccessToken(userId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetUserV1UserAccessToken");
				}

				return result != null ? result : new ClientGetUserV1UserAccessTokenResult();
			}

			/// <summary>
			/// A blank userId returns InvalidData. The fallback's UserInternalDetails is null.
			/// </summary>
			public ClientGetUserV1UserInternalDetailsResult GetUserV1UserInternalDetails(string userId)
			{
				if (string.IsNullOrWhiteSpace(userId))
				{
					return new ClientGetUserV1UserInternalDetailsResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetUserV1UserInternalDetailsResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetUserV1UserInternalDetails(userId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetUserV1UserInternalDetails");
				}

				return result != null ? result : new ClientGetUserV1UserInternalDetailsResult();
			}

			/// <summary>
			/// The fallback InternalId is an empty string, not null.
			/// </summary>
			public ClientGetUserV1UserInternalIdResult GetUserV1UserInternalId(string userId)
			{
				if (string.IsNullOrWhiteSpace(userId))
				{
					return new ClientGetUserV1UserInternalIdResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetUserV1UserInternalIdResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnGetUserV1UserInternalId(userId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetUserV1UserInternalId");
				}

				return result != null ? result : new ClientGetUserV1UserInternalIdResult();
			}

			/// <summary>
			/// Chains to the three-argument overload with a null scope set and a null
			/// internalAccountClientId.
			/// </summary>
			public ClientGetUserV2UserAccessTokenResult GetUserV2UserAccessToken(string userId)
			{
				return GetUserV2UserAccessToken(userId, null);
			}

			public ClientGetUserV2UserAccessTokenResult GetUserV2UserAccessToken(string userId, ISet<string> accessTokenScope)
			{
				return GetUserV2UserAccessToken(userId, accessTokenScope, null);
			}

			/// <summary>
			/// Only userId is validated. A null or empty scope set and a null
			/// internalAccountClientId reach the hook unchanged. This method does not call
			/// OnSetName.
			/// </summary>
			public ClientGetUserV2UserAccessTokenResult GetUserV2UserAccessToken(string userId, ISet<string> accessTokenScope, string internalAccountClientId)
			{
				if (string.IsNullOrWhiteSpace(userId))
				{
					return new ClientGetUserV2UserAccessTokenResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientGetUserV2UserAccessTokenResult result = null;
				try
				{
					result = OnGetUserV2UserAccessToken(userId, accessTokenScope, internalAccountClientId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "GetUserV2UserAccessToken");
				}

				return result != null ? result : new ClientGetUserV2UserAccessTokenResult();
			}

			/// <summary>
			/// Returns false both when the hook reports false and when OnSetName or OnIsReady
			/// throws. A caller therefore cannot tell "not ready" from "failed" through this
			/// method.
			/// </summary>
			public bool IsReady()
			{
				bool result = false;
				try
				{
					OnSetName(this.Name);
					result = OnIsReady();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "IsReady");
				}

				return result;
			}

			/// <summary>
			/// Defaults to a null branch and the Tellemex source.
			/// </summary>
			public ClientLaunchContentV1Result LaunchContentV1(string userId, string contentId)
			{
				return LaunchContentV1(userId, contentId, null, ContentSourceType.Tellemex);
			}

			/// <summary>
			/// Both userId and contentId are required. On success, LaunchStatusTrackingId in the
			/// result is what GetContentV1LaunchStatus expects.
			/// </summary>
			public ClientLaunchContentV1Result LaunchContentV1(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
			{
				if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(contentId))
				{
					return new ClientLaunchContentV1Result
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientLaunchContentV1Result result = null;
				try
				{
					OnSetName(this.Name);
					result = OnLaunchContentV1(userId, contentId, contentBranch, sourceType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "LaunchContentV1");
				}

				return result != null ? result : new ClientLaunchContentV1Result();
			}

			public ClientLaunchContentV2Result LaunchContentV2(string userId, string contentId)
			{
				return LaunchContentV2(userId, contentId, null, ContentSourceType.Tellemex);
			}

			/// <summary>
			/// Chains to the full overload with ContentCustomLaunchArgumentMode.Disabled and null
			/// custom arguments.
			/// </summary>
			public ClientLaunchContentV2Result LaunchContentV2(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
			{
				return LaunchContentV2(userId, contentId, contentBranch, sourceType, ContentCustomLaunchArgumentMode.Disabled, null);
			}

			/// <summary>
			/// The mode and the arguments are not checked against each other. For example, Append
			/// or Override with null arguments reaches the hook as given. Unlike LaunchContentV1,
			/// this method does not call OnSetName.
			/// </summary>
			public ClientLaunchContentV2Result LaunchContentV2(string userId, string contentId, string contentBranch, ContentSourceType sourceType, ContentCustomLaunchArgumentMode customLaunchArgumentMode, string customLaunchArguments)
			{
				if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(contentId))
				{
					return new ClientLaunchContentV2Result
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientLaunchContentV2Result result = null;
				try
				{
					result = OnLaunchContentV2(userId, contentId, contentBranch, sourceType, customLaunchArgumentMode, customLaunchArguments);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "LaunchContentV2");
				}

				return result != null ? result : new ClientLaunchContentV2Result();
			}

			/// <summary>
			/// deviceId has the same role as the DeviceId returned by AddDeviceV1DummyDevice. A
			/// blank id returns InvalidData, and OnSetName is not called.
			/// </summary>
			public ClientRemoveDeviceV1DummyDeviceResult RemoveDeviceV1DummyDevice(string deviceId)
			{
				if (string.IsNullOrWhiteSpace(deviceId))
				{
					return new ClientRemoveDeviceV1DummyDeviceResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientRemoveDeviceV1DummyDeviceResult result = null;
				try
				{
					result = OnRemoveDeviceV1DummyDevice(deviceId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "RemoveDeviceV1DummyDevice");
				}

				return result != null ? result : new ClientRemoveDeviceV1DummyDeviceResult();
			}

			/// <summary>
			/// Takes no input. On success, the result's LoginStatusTrackingId feeds
			/// GetUserV1LoginStatus and CancelUserV1Login.
			/// </summary>
			public ClientRequestUserV1LoginResult RequestUserV1Login()
			{
				ClientRequestUserV1LoginResult result = null;
				try
				{
					result = OnRequestUserV1Login();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "RequestUserV1Login");
				}

				return result != null ? result : new ClientRequestUserV1LoginResult();
			}

			/// <summary>
			/// userId is not validated, unlike the other user-scoped methods. Null or blank ids go
			/// straight to the hook.
			/// </summary>
			public ClientRequestUserV1LogoutResult RequestUserV1Logout(string userId)
			{
				ClientRequestUserV1LogoutResult result = null;
				try
				{
					result = OnRequestUserV1Logout(userId);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "RequestUserV1Logout");
				}

				return result != null ? result : new ClientRequestUserV1LogoutResult();
			}

			/// <summary>
			/// Only null is rejected. The event's Category, ClientId, ClientVersion and Properties
			/// are not inspected before the hook.
			/// </summary>
			public ClientSendEventV1UserEventResult SendEventV1UserEvent(UserEventInfo userEvent)
			{
				if (userEvent == null)
				{
					return new ClientSendEventV1UserEventResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientSendEventV1UserEventResult result = null;
				try
				{
					result = OnSendEventV1UserEvent(userEvent);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "SendEventV1UserEvent");
				}

				return result != null ? result : new ClientSendEventV1UserEventResult();
			}

			/// <summary>
			/// Returns a Client, so calls can be chained. With a null identity, or when OnSetName
			/// or the hook throws, it returns this. Otherwise it returns whatever the hook returns,
			/// with no null substitution.
			/// </summary>
			public Client SetClientIdentity(ClientIdentityInfo clientIdentity)
			{
				if (clientIdentity == null)
				{
					return this;
				}

				Client result = this;
				try
				{
					OnSetName(this.Name);
					result = OnSetClientIdentity(clientIdentity);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "SetClientIdentity");
				}

				return result;
			}

			/// <summary>
			/// Only contentId is validated. contentBranch may be null, and actionType is not
			/// range-checked, so an integer cast outside the defined members reaches the hook.
			/// </summary>
			public ClientSetContentV1ContentInstallActionResult SetContentV1ContentInstallAction(string contentId, string contentBranch, ContentInstallActionType actionType)
			{
				if (string.IsNullOrWhiteSpace(contentId))
				{
					return new ClientSetContentV1ContentInstallActionResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientSetContentV1ContentInstallActionResult result = null;
				try
				{
					OnSetName(this.Name);
					result = OnSetContentV1ContentInstallAction(contentId, contentBranch, actionType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "SetContentV1ContentInstallAction");
				}

				return result != null ? result : new ClientSetContentV1ContentInstallActionResult();
			}

			/// <summary>
			/// Only null is rejected here. Whether the directory exists or is writable is left to
			/// the hook, which reports it through UpdateStatus.
			/// </summary>
			public ClientSetContentV1LatestDownloadRootResult SetContentV1LatestDownloadRoot(DirectoryInfo directoryInfo)
			{
				if (directoryInfo == null)
				{
					return new ClientSetContentV1LatestDownloadRootResult
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientSetContentV1LatestDownloadRootResult result = null;
				try
				{
					result = OnSetContentV1LatestDownloadRoot(directoryInfo);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "SetContentV1LatestDownloadRoot");
				}

				return result != null ? result : new ClientSetContentV1LatestDownloadRootResult();
			}

			/// <summary>
			/// This method has no InvalidData path. Any policyType value, including an undefined
			/// integer cast, is passed on.
			/// </summary>
			public ClientSetContentV1OverallUpdatePolicyResult SetContentV1OverallUpdatePolicy(ContentUpdatePolicyType policyType)
			{
				ClientSetContentV1OverallUpdatePolicyResult result = null;
				try
				{
					result = OnSetContentV1OverallUpdatePolicy(policyType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "SetContentV1OverallUpdatePolicy");
				}

				return result != null ? result : new ClientSetContentV1OverallUpdatePolicyResult();
			}

			/// <summary>
			/// Defaults to a null branch and the Tellemex source.
			/// </summary>
			public ClientTerminateContentV1Result TerminateContentV1(string userId, string contentId)
			{
				return TerminateContentV1(userId, contentId, null, ContentSourceType.Tellemex);
			}

			/// <summary>
			/// Both ids are required. On success, TerminateStatusTrackingId in the result is what
			/// GetContentV1TerminateStatus expects. This method does not call OnSetName.
			/// </summary>
			public ClientTerminateContentV1Result TerminateContentV1(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
			{
				if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(contentId))
				{
					return new ClientTerminateContentV1Result
					{
						Status = ClientGenericStatus.InvalidData
					};
				}

				ClientTerminateContentV1Result result = null;
				try
				{
					result = OnTerminateContentV1(userId, contentId, contentBranch, sourceType);
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "TerminateContentV1");
				}

				return result != null ? result : new ClientTerminateContentV1Result();
			}

			/// <summary>
			/// The fallback reports UpdateStatus Unknown and Status Unknown.
			/// </summary>
			public ClientUpdateHostV1Result UpdateHostV1()
			{
				ClientUpdateHostV1Result result = null;
				try
				{
					OnSetName(this.Name);
					result = OnUpdateHostV1();
				}
				catch (Exception e)
				{
					Logger.GetInstance(typeof(Client)).Error(e.ToString(), "UpdateHostV1");
				}

				return result != null ? result : new ClientUpdateHostV1Result();
			}

			/// <summary>
			/// Every hook is reached only from its public wrapper, after that wrapper's argument
			/// checks. Implementations called this way can rely on non-null objects, non-blank ids
			/// and non-empty lists where the wrapper checks them. A hook may return null or throw,
			/// and the wrapper turns either into a fallback result.
			/// </summary>
			protected abstract ClientAddDeviceV1DummyDeviceResult OnAddDeviceV1DummyDevice(DummyDeviceInfo dummyDeviceInfo);
			protected abstract ClientCancelUserV1LoginResult OnCancelUserV1Login(string loginTrackingId);

			protected abstract ClientCheckContentV1ListResult OnCheckContentV1List();
			protected abstract ClientCheckHostV1UpdateResult OnCheckHostV1Update();

			protected abstract ClientGetContentV1ContentDetailsResult OnGetContentV1ContentDetails(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType);
			protected abstract ClientGetContentV1ContentDetailsExtraResult OnGetContentV1ContentDetailsExtra(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType);
			protected abstract ClientGetContentV1ContentDetailsExtraListResult OnGetContentV1ContentDetailsExtraList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType);
			protected abstract ClientGetContentV1ContentDetailsListResult OnGetContentV1ContentDetailsList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType);
			protected abstract ClientGetContentV1ContentInstallStatusResult OnGetContentV1ContentInstallStatus(string contentId, string contentBranch, string contentLocale);
			protected abstract ClientGetContentV1ContentOwnershipResult OnGetContentV1ContentOwnership(string userId, string contentId, string contentBranch, ContentSourceType sourceType);
			protected abstract ClientGetContentV1ContentOwnershipListResult OnGetContentV1ContentOwnershipList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType);
			protected abstract ClientGetContentV1ContentRunningStatusResult OnGetContentV1ContentRunningStatus(string contentId, ContentSourceType sourceType);
			protected abstract ClientGetContentV1ContentUsageResult OnGetContentV1ContentUsage(string userId, string contentId, string contentBranch, ContentSourceType sourceType);
			protected abstract ClientGetContentV1ContentUsageListResult OnGetContentV1ContentUsageList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType);
			protected abstract ClientGetContentV1LatestDownloadRootResult OnGetContentV1LatestDownloadRoot();
			protected abstract ClientGetContentV1LaunchStatusResult OnGetContentV1LaunchStatus(string launchTrackingId);
			protected abstract ClientGetContentV1ListResult OnGetContentV1List();
			protected abstract ClientGetContentV1OverallUpdatePolicyResult OnGetContentV1OverallUpdatePolicy();
			protected abstract ClientGetContentV1TerminateStatusResult OnGetContentV1TerminateStatus(string terminateTrackingId);

			protected abstract ClientGetDeviceV1DeviceResult OnGetDeviceV1Device(string deviceId);
			protected abstract ClientGetDeviceV1ListResult OnGetDeviceV1List();

			protected abstract ClientGetHostV1LocaleResult OnGetHostV1Locale();
			protected abstract ClientGetHostV1ServiceConfigResult OnGetHostV1ServiceConfig();
			protected abstract ClientGetHostV1VersionResult OnGetHostV1Version();

			protected abstract ClientGetUserV1ListResult OnGetUserV1List();
			protected abstract ClientGetUserV1LoginStatusResult OnGetUserV1LoginStatus(string loginTrackingId);
			protected abstract ClientGetUserV1LogoutStatusResult OnGetUserV1LogoutStatus(string logoutTrackingId);
			protected abstract ClientGetUserV1UserAccessTokenResult OnGetUserV1UserAccessToken(string userId);
			protected abstract ClientGetUserV1UserInternalDetailsResult OnGetUserV1UserInternalDetails(string userId);
			protected abstract ClientGetUserV1UserInternalIdResult OnGetUserV1UserInternalId(string userId);
			protected abstract ClientGetUserV2UserAccessTokenResult OnGetUserV2UserAccessToken(string userId, ISet<string> accessTokenScope, string internalAccountClientId);

			/// <summary>
			/// OnIsReady is called by IsReady after OnSetName. Its exceptions make IsReady return
			/// false.
			/// </summary>
			protected abstract bool OnIsReady();

			protected abstract ClientLaunchContentV1Result OnLaunchContentV1(string userId, string contentId, string contentBranch, ContentSourceType sourceType);
			protected abstract ClientLaunchContentV2Result OnLaunchContentV2(string userId, string contentId, string contentBranch, ContentSourceType sourceType, ContentCustomLaunchArgumentMode customLaunchArgumentMode, string customLaunchArguments);

			protected abstract ClientRemoveDeviceV1DummyDeviceResult OnRemoveDeviceV1DummyDevice(string deviceId);
			protected abstract ClientRequestUserV1LoginResult OnRequestUserV1Login();
			protected abstract ClientRequestUserV1LogoutResult OnRequestUserV1Logout(string userId);

			protected abstract ClientSendEventV1UserEventResult OnSendEventV1UserEvent(UserEventInfo userEvent);
			/// <summary>
			/// Whatever this hook returns becomes the return value of SetClientIdentity, so
			/// returning this keeps chained calls on the same instance.
			/// </summary>
			protected abstract Client OnSetClientIdentity(ClientIdentityInfo clientIdentity);
			protected abstract ClientSetContentV1ContentInstallActionResult OnSetContentV1ContentInstallAction(string contentId, string contentBranch, ContentInstallActionType actionType);
			protected abstract ClientSetContentV1LatestDownloadRootResult OnSetContentV1LatestDownloadRoot(DirectoryInfo directoryInfo);
			protected abstract ClientSetContentV1OverallUpdatePolicyResult OnSetContentV1OverallUpdatePolicy(ContentUpdatePolicyType policyType);
			/// <summary>
			/// OnSetName is called with the same Name before many hooks, on every call.
			/// Implementations must therefore tolerate repeated calls. The bool result is ignored
			/// by every caller in this file.
			/// </summary>
			protected abstract bool OnSetName(string name);

			protected abstract ClientTerminateContentV1Result OnTerminateContentV1(string userId, string contentId, string contentBranch, ContentSourceType sourceType);
			protected abstract ClientUpdateHostV1Result OnUpdateHostV1();
		}

		/// <summary>
		/// Result classes are created with new by the wrappers and filled by hooks. Unset enum
		/// properties take their enum's value 0, and unset strings are null unless a property
		/// initializer gives another value.
		/// </summary>
		public class ClientAddDeviceV1DummyDeviceResult
		{
			/// <summary>
			/// DeviceId has the same role as the deviceId parameter of RemoveDeviceV1DummyDevice
			/// and GetDeviceV1Device.
			/// </summary>
			public string DeviceId { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientCancelUserV1LoginResult
		{
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientCheckContentV1ListResult
		{
			/// <summary>
			/// ContentListDigest also appears in ClientGetContentV1ListResult. Comparing the two
			/// lets a caller decide whether fetching the full list is needed.
			/// </summary>
			public string ContentListDigest { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientCheckHostV1UpdateResult
		{
			public ClientGenericStatus Status { get; set; }
			public HostUpdateStatus UpdateStatus { get; set; }
		}

		public class ClientGetContentV1ContentDetailsExtraListResult
		{
			/// <summary>
			/// The list starts empty, not null, so a fallback or partly filled result can always be
			/// enumerated.
			/// </summary>
			public List<ContentDetailsExtraInfo> ContentDetailsExtraList { get; set; } = new List<ContentDetailsExtraInfo>();
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1ContentDetailsExtraResult
		{
			public ContentDetailsExtraInfo ContentDetailsExtra { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1ContentDetailsListResult
		{
			public List<ContentDetailsInfo> ContentDetailsList { get; set; } = new List<ContentDetailsInfo>();
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1ContentDetailsResult
		{
			public ContentDetailsInfo ContentDetails { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		/// <summary>
		/// Progress is given as two longs plus a unit string. For example, antecedent 250 and
		/// consequent 1000 with one unit describe 250 of 1000 in that unit. Nothing here guards
		/// against a consequent of 0, so callers dividing must check it.
		/// </summary>
		public class ClientGetContentV1ContentInstallStatusResult
		{
			public string CurrentItem { get; set; }
			public string CurrentPhase { get; set; }
			public ContentInstallStatus InstallStatus { get; set; }
			public double InstantSpeedValue { get; set; }
			public string InstantSpeedUnit { get; set; }
			public long RatioNumberAntecedent { get; set; }
			public long RatioNumberConsequent { get; set; }
			public string RatioNumberUnit { get; set; }
			public long RemainingTimeInSec { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1ContentOwnershipListResult
		{
			public List<ContentOwnershipInfo> ContentOwnershipList { get; set; } = new List<ContentOwnershipInfo>();
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1ContentOwnershipResult
		{
			public ContentOwnershipInfo ContentOwnership { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1ContentRunningStatusResult
		{
			public ContentRunningInfo RunningInfo { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1ContentUsageListResult
		{
			public List<ContentUsageInfo> ContentUsageList { get; set; } = new List<ContentUsageInfo>();
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1ContentUsageResult
		{
			public ContentUsageInfo ContentUsage { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1LatestDownloadRootResult
		{
			public DirectoryInfo LatestDownloadRoot { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1LaunchStatusResult
		{
			/// <summary>
			/// The raw InternalLaunchStatus string travels next to the mapped LaunchStatus enum. A
			/// value without an enum member can still be seen there.
			/// </summary>
			public string InternalLaunchStatus { get; set; }
			public ContentLaunchStatus LaunchStatus { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		/// <summary>
		/// ContentList starts empty. The three ints are 0 unless a hook sets them.
		/// </summary>
		public class ClientGetContentV1ListResult
		{
			public List<ContentInfo> ContentList { get; set; } = new List<ContentInfo>();
			public int ContentListFromIndex { get; set; }
			public int ContentListToIndex { get; set; }
			public int ContentListTotalSize { get; set; }
			public string ContentListDigest { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1OverallUpdatePolicyResult
		{
			public ContentUpdatePolicyType OverallUpdatePolicy { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetContentV1TerminateStatusResult
		{
			public string InternalTerminateStatus { get; set; }
			public ClientGenericStatus Status { get; set; }
			public ContentTerminateStatus TerminateStatus { get; set; }
		}

		public class ClientGetDeviceV1DeviceResult
		{
			public DeviceInfo Device { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetDeviceV1ListResult
		{
			public List<string> DeviceList { get; set; } = new List<string>();
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetHostV1LocaleResult
		{
			/// <summary>
			/// "en_US" is the value whenever a hook leaves Locale untouched, including in every
			/// fallback result.
			/// </summary>
			public string Locale { get; set; } = "en_US";
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetHostV1ServiceConfigResult
		{
			public Uri AccountDefaultBaseUri { get; set; }
			public ClientGenericStatus Status { get; set; }
			public Uri StoreDefaultBaseUri { get; set; }
			public Uri UserEventDefaultBaseUri { get; set; }
		}

		public class ClientGetHostV1VersionResult
		{
			/// <summary>
			/// Both strings start empty rather than null.
			/// </summary>
			public string Id { get; set; } = string.Empty;
			public ClientGenericStatus Status { get; set; }
			public string Version { get; set; } = string.Empty;
		}

		public class ClientGetUserV1ListResult
		{
			public List<string> UserList { get; set; } = new List<string>();
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetUserV1LoginStatusResult
		{
			public string InternalLoginStatus { get; set; }
			public UserLoginStatus LoginStatus { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetUserV1LogoutStatusResult
		{
			public string InternalLogoutStatus { get; set; }
			public UserLogoutStatus LogoutStatus { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		/// <summary>
		/// AccessToken starts empty. Both time fields start at 0.
		/// </summary>
		public class ClientGetUserV1UserAccessTokenResult
		{
			public string AccessToken { get; set; } = string.Empty;
			public int AccessTokenExpiryTimeInSec { get; set; }
			public int AccessTokenRemainingTimeInSec { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetUserV1UserInternalDetailsResult
		{
			public UserInternalDetailsInfo UserInternalDetails { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientGetUserV1UserInternalIdResult
		{
			public string InternalId { get; set; } = string.Empty;
			public ClientGenericStatus Status { get; set; }
		}

		/// <summary>
		/// InternalStatus gives the token-specific reason, and Status gives the generic call
		/// outcome. Both are Unknown in a fallback result.
		/// </summary>
		public class ClientGetUserV2UserAccessTokenResult
		{
			public UserAccessTokenStatus InternalStatus { get; set; }
			public UserAccessTokenInfo UserAccessToken { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		/// <summary>
		/// The wrapper only checks this object for null. ClientId and ClientSecret may each be null
		/// or empty when they reach OnSetClientIdentity.
		/// </summary>
		public class ClientIdentityInfo
		{
			public string ClientId { get; set; }
			public string ClientSecret { get; set; }
		}

		/// <summary>
		/// ClientLaunchContentV1Result and ClientLaunchContentV2Result have the same shape. Their
		/// tracking ids are both used by GetContentV1LaunchStatus.
		/// </summary>
		public class ClientLaunchContentV1Result
		{
			public string LaunchStatusTrackingId { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientLaunchContentV2Result
		{
			public string LaunchStatusTrackingId { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientRemoveDeviceV1DummyDeviceResult
		{
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientRequestUserV1LoginResult
		{
			public string LoginStatusTrackingId { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientRequestUserV1LogoutResult
		{
			public string LogoutStatusTrackingId { get; set; }
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientSetContentV1ContentInstallActionResult
		{
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientSetContentV1LatestDownloadRootResult
		{
			public ClientGenericStatus Status { get; set; }
			/// <summary>
			/// UpdateStatus explains a directory rejection through ContentDownloadRootUpdateStatus,
			/// while Status covers the call itself.
			/// </summary>
			public ContentDownloadRootUpdateStatus UpdateStatus { get; set; }
		}

		public class ClientSetContentV1OverallUpdatePolicyResult
		{
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientSendEventV1UserEventResult
		{
			public ClientGenericStatus Status { get; set; }
		}

		public class ClientTerminateContentV1Result
		{
			public ClientGenericStatus Status { get; set; }
			public string TerminateStatusTrackingId { get; set; }
		}

		public class ClientUpdateHostV1Result
		{
			public ClientGenericStatus Status { get; set; }
			public HostUpdateStatus UpdateStatus { get; set; }
		}

		/// <summary>
		/// ImageMap, StoreList and SubContentList all start as empty collections. Only the string
		/// properties can be null in a new instance.
		/// </summary>
		public class ContentDetailsInfo
		{
			public string Author { get; set; }
			public string Branch { get; set; }
			public Dictionary<string, ContentImageInfo> ImageMap { get; set; } = new Dictionary<string, ContentImageInfo>();
			public string Id { get; set; }
			public string Title { get; set; }
			public List<ContentStoreType> StoreList { get; set; } = new List<ContentStoreType>();
			public List<string> SubContentList { get; set; } = new List<string>();
		}

		public class ContentDetailsExtraInfo
		{
			/// <summary>
			/// ChannelList and PreviewList start empty. Each preview pairs a Cover and a Media of
			/// type ContentMediaInfo.
			/// </summary>
			public List<ContentChannelType> ChannelList { get; set; } = new List<ContentChannelType>();
			public string Branch { get; set; }
			public string Description { get; set; }
			public string Developer { get; set; }
			public string Id { get; set; }
			public string Publisher { get; set; }
			public string ReleaseNote { get; set; }
			public List<ContentPreviewInfo> PreviewList { get; set; } = new List<ContentPreviewInfo>();
		}

		public class ContentImageInfo
		{
			public string ChecksumType { get; set; }
			public string ChecksumValue { get; set; }
			public Uri ImageUri { get; set; }
		}

		/// <summary>
		/// LastUpdateTimeInMilli is a long in milliseconds, as its suffix says. A 32-bit int could
		/// not hold such counts for long spans.
		/// </summary>
		public class ContentInfo
		{
			public string Branch { get; set; }
			public string Id { get; set; }
			public ContentInstallStatus InstallStatus { get; set; }
			public long LastUpdateTimeInMilli { get; set; }
			public ContentSourceType SourceType { get; set; }
			public bool UpdateAvailable { get; set; }
		}

		public class ContentMediaInfo
		{
			public string ChecksumType { get; set; }
			public string ChecksumValue { get; set; }
			public int Height { get; set; }
			/// <summary>
			/// Resource and LocalResource are separate Uris, so one media item can have both a
			/// remote address and a local one. Either may be null.
			/// </summary>
			public Uri Resource { get; set; }
			public Uri LocalResource { get; set; }
			public ContentMediaType Type { get; set; }
			public int Width { get; set; }
		}

		public class ContentOwnershipInfo
		{
			public string Branch { get; set; }
			public string Id { get; set; }
			/// <summary>
			/// The three timestamps are longs in milliseconds and are 0 unless a hook sets them.
			/// </summary>
			public long OwnershipCreateTimeInMilli { get; set; }
			public long OwnershipEndTimeInMilli { get; set; }
			public long OwnershipExpiryTimeInMilli { get; set; }
			public ContentOwnershipType OwnershipType { get; set; }
		}

		public class ContentPreviewInfo
		{
			public ContentMediaInfo Cover { get; set; }
			public ContentMediaInfo Media { get; set; }
		}

		public class ContentRunningInfo
		{
			public int RunningDurationInSec { get; set; }
			public ContentRunningStatus RunningStatus { get; set; }
		}

		public class ContentUsageInfo
		{
			public string Branch { get; set; }
			public string Id { get; set; }
			public long LastTouchTimeInMilli { get; set; }
		}

		public class DeviceInfo
		{
			public bool Connected { get; set; }
			public string Id { get; set; }
			public string DisplayName { get; set; }
			public string ManufacturerName { get; set; } = string.Empty;
			/// <summary>
			/// Options starts as an empty dictionary. ManufacturerName starts empty, while the
			/// other strings start null.
			/// </summary>
			public Dictionary<string, string> Options { get; set; } = new Dictionary<string, string>();
			public string SerialNumber { get; set; }
			public string SubType { get; set; }
			public DeviceType Type { get; set; }
		}

		/// <summary>
		/// This class has the same properties as DeviceInfo except Id. The id is assigned by the
		/// hook and comes back as DeviceId in ClientAddDeviceV1DummyDeviceResult.
		/// </summary>
		public class DummyDeviceInfo
		{
			public bool Connected { get; set; }
			public string DisplayName { get; set; }
			public string ManufacturerName { get; set; } = string.Empty;
			public Dictionary<string, string> Options { get; set; } = new Dictionary<string, string>();
			public string SerialNumber { get; set; }
			public string SubType { get; set; }
			public DeviceType Type { get; set; }
		}

		public class UserAccessTokenInfo
		{
			public string AccessToken { get; set; } = string.Empty;
			/// <summary>
			/// Both times start at -1 rather than 0, so an instance whose times were never set
			/// reports -1.
			/// </summary>
			public int AccessTokenExpiryTimeInSec { get; set; } = -1;
			public int AccessTokenIssueTimeInSec { get; set; } = -1;
		}

		public class UserEventInfo
		{
			public string Category { get; set; }
			public string ClientId { get; set; }
			public string ClientVersion { get; set; }
			/// <summary>
			/// Each key maps to a type tag and a string value. For example, "score" could map to
			/// (Integer, "42"). The value is stored as text, and the tag says how to read it.
			/// </summary>
			public Dictionary<string, KeyValuePair<UserEventPropertyType, string>> Properties { get; set; } = new Dictionary<string, KeyValuePair<UserEventPropertyType, string>>();
		}

		public class UserImageInfo
		{
			public int Height { get; set; }
			/// <summary>
			/// ImageUri may be null. Width and Height are 0 unless set.
			/// </summary>
			public Uri ImageUri { get; set; }
			public int Width { get; set; }
		}

		public class UserInternalDetailsInfo
		{
			public string ContactEmail { get; set; }
			public string Email { get; set; }
			public string FirstName { get; set; }
			public string Id { get; set; }
			public string LastName { get; set; }
			public string Name { get; set; }
			/// <summary>
			/// ProfileImage may be null. Provider starts as Unknown, value 0, and Verified starts
			/// false.
			/// </summary>
			public UserImageInfo ProfileImage { get; set; }
			public UserProviderType Provider { get; set; }
			public string PublicName { get; set; }
			public string RegionId { get; set; }
			public bool Verified { get; set; }
		}
	}
}
