/*
 * Maps each abstract manager type to a default concrete implementation and builds managers from
 * that map on request. A static table filled once per process decides which class answers for each
 * abstract type. OnGetPlatformManager looks the type up, constructs it through its public
 * parameterless constructor and applies the factory's client identity.
 */
using System;
using System.Collections.Generic;
using Braribex.Magnet.Apis.Log;
using static Braribex.Magnet.Apis.Console.LocalControl;

namespace Braribex.Magnet.Apis
{
	public class DefaultPlatformManagerFactory : PlatformManagerFactory
	{
		/// <summary>
		/// Shared by every factory instance; entries added later through
		/// RegisterAbstractTypeWithConcreteType affect all factories.
		/// </summary>
		public static readonly Dictionary<Type, Type> AbstractClassTypeWithConcreteClassType;

		/// <summary>
		/// Runs once before first use, so the seven default managers are registered before any
		/// lookup.
		/// </summary>
		static DefaultPlatformManagerFactory()
		{
			AbstractClassTypeWithConcreteClassType = new Dictionary<Type, Type>();
			InitSupportedPlatformManagers();
		}

		public DefaultPlatformManagerFactory(ClientIdentityInfo clientIdentity) : base(clientIdentity)
		{
		}

		private static void InitSupportedPlatformManagers()
		{
			RegisterAbstractTypeWithConcreteType<ContentManager, DefaultContentManager>();
			RegisterAbstractTypeWithConcreteType<DeviceManager, DefaultDeviceManager>();
			RegisterAbstractTypeWithConcreteType<EnvironmentManager, DefaultEnvironmentManager>();
			RegisterAbstractTypeWithConcreteType<EventManager, DefaultEventManager>();
			RegisterAbstractTypeWithConcreteType<RuntimeManager, DefaultRuntimeManager>();
			RegisterAbstractTypeWithConcreteType<TrackingEventManager, DefaultTrackingEventManager>();
			RegisterAbstractTypeWithConcreteType<UserManager, DefaultUserManager>();
		}

		/// <summary>
		/// The new() constraint ensures the concrete type has a parameterless constructor for
		/// OnGetPlatformManager to call. The first registration for an abstract type wins; a
		/// duplicate is logged as an error and ignored.
		/// </summary>
		public static void RegisterAbstractTypeWithConcreteType<TAbstractClass, TConcreteClass>()
			where TConcreteClass : TAbstractClass, new()
		{
			var abstractType = typeof(TAbstractClass);
			var concreteType = typeof(TConcreteClass);

			if (AbstractClassTypeWithConcreteClassType.ContainsKey(abstractType))
			{
				Logger.GetInstance(typeof(DefaultPlatformManagerFactory))
					.Error($"{abstractType.FullName} had been registered. Ignored.", nameof(RegisterAbstractTypeWithConcreteType));
				return;
			}

			AbstractClassTypeWithConcreteClassType.Add(abstractType, concreteType);
		}

		protected override T OnGetPlatformManager<T>()
		{
			var abstractType = typeof(T);
			// An unregistered type leaves concreteType null, which is logged before default(T) is
			// returned.
			AbstractClassTypeWithConcreteClassType.TryGetValue(abstractType, out var concreteType);
			if (concreteType == null)
			{
				Logger.GetInstance(typeof(DefaultPlatformManagerFactory))
					.Error($"Can not find concrete type of {abstractType.FullName} .", nameof(OnGetPlatformManager));
				return default(T);
			}

			// The lookup finds only a public parameterless constructor; if there is none,
			// default(T) comes back without a log entry.
			var constructorInfo = concreteType.GetConstructor(new Type[] {});
			if (constructorInfo == null)
			{
				return default(T);
			}

			var result = (T)constructorInfo.Invoke(new object[] { });
			// A factory built with a null identity returns the manager without calling
			// SetClientIdentity.
			if (ClientIdentity != null && result != null)
			{
				result.SetClientIdentity(ClientIdentity);
			}

			return result;
		}
	}
}
