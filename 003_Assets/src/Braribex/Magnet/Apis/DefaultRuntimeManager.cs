/*
 * Finds installed runtimes by reading registry keys under HKLM in both the 32-bit and 64-bit
 * views. It then checks, kills or launches a runtime by its executable name or path, or opens it
 * through a URI built on the runtime's registered scheme. Each RuntimeManager hook here forwards
 * to a matching virtual OnOverride* method, so a subclass can replace one behavior and keep the
 * rest. Discovery is the only registry access. The other operations work only from the RuntimeInfo
 * passed in: LaunchPath for process work and RegisteredScheme for URIs. The only instance state is
 * the client identity, which is stored but not read by any method here.
 */
using Braribex.Magnet.Apis.Log;
using Braribex.Magnet.Apis.Runtime;
using Braribex.Magnet.Apis.Util;
using static Braribex.Magnet.Apis.Util.Win32Registry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Braribex.Magnet.Apis
{
    public class DefaultRuntimeManager : RuntimeManager
    {
        /// <summary>
        /// Set by OnSetClientIdentity; no method in this class reads it.
        /// </summary>
        private ClientIdentityInfo _clientIdentity;

        /// <summary>
        /// Treats each subkey of the two runtime roots as one runtime id and fills a RuntimeInfo
        /// from its values. An entry is kept only if its InstallDir directory and LaunchPath file
        /// both exist at scan time. Entries are deduplicated within this one view by install
        /// directory, and the first one found is kept.
        /// </summary>
        private static List<RuntimeInfo> GetRuntimeListFrom(View view)
        {
            // Keyed by InstallDir.FullName, and the first entry added wins. Because the Magnet
            // Runtime root is scanned before the ClientProduct root, it takes precedence when both
            // point at the same directory.
            var runtimesMap = new Dictionary<string, RuntimeInfo>();
            var runtimesSubKeys = new List<string>
            {
                @"SOFTWARE\BRARIBEX\Magnet\Runtime",
                @"SOFTWARE\BRARIBEX\Tellemex\ClientProduct"
            };
            var actualView = view;
            var actualRuntimesSubKeys = runtimesSubKeys;
            // On Mono, the requested view is not passed to OpenBaseKey; the default view is used
            // instead. When a 64-bit process asks for the 32-bit view, each path is rewritten by
            // hand. For example, SOFTWARE\BRARIBEX\Magnet\Runtime becomes
            // SOFTWARE\WOW6432Node\BRARIBEX\Magnet\Runtime. In a 32-bit process, or for the 64-bit
            // view, the paths stay unchanged.
            if (Platform.IsMono)
            {
                actualRuntimesSubKeys = new List<string>();
                actualView = View.Default;
                var usingWoW64 = IntPtr.Size == 8 && view == View.Registry32;
                foreach (var runtimesSubKey in runtimesSubKeys)
                {
                    if (string.IsNullOrWhiteSpace(runtimesSubKey))
                    {
                        continue;
                    }
                    var actualRuntimesSubKey = runtimesSubKey;
                    if (usingWoW64 && runtimesSubKey.StartsWith(@"SOFTWARE\", StringComparison.OrdinalIgnoreCase))
                    {
                        actualRuntimesSubKey = @"SOFTWARE\WOW6432Node\" + runtimesSubKey.Substring(@"SOFTWARE\".Length);
                    }
                    actualRuntimesSubKeys.Add(actualRuntimesSubKey);
                }
            }
            using (var hklm = Key.OpenBaseKey(Hive.LocalMachine, actualView))
            {
                foreach (var runtimesSubKey in actualRuntimesSubKeys)
                {
                    if (string.IsNullOrWhiteSpace(runtimesSubKey))
                    {
                        continue;
                    }
                    // A root that is not present yields null and is skipped, so a machine with
                    // neither product installed returns an empty list.
                    using (var runtimes = hklm.OpenSubKey(runtimesSubKey))
                    {
                        if (runtimes == null)
                        {
                            continue;
                        }
                        foreach (var runtimeId in runtimes.GetSubKeyNames())
                        {
                            if (string.IsNullOrWhiteSpace(runtimeId))
                            {
                                continue;
                            }
                            // Created before the subkey is opened; if the subkey cannot be opened,
                            // the continue below drops it.
                            var runtimeInfo = new RuntimeInfo
                            {
                                Id = runtimeId
                            };
                            using (var runtime = runtimes.OpenSubKey(runtimeId))
                            {
                                if (runtime == null)
                                {
                                    continue;
                                }
                                foreach (var valueName in runtime.GetValueNames())
                                {
                                    if (string.IsNullOrWhiteSpace(valueName))
                                    {
                                        continue;
                                    }
                                    var value = runtime.GetValue(valueName);
                                    // Both the name and the registry kind must match for a value
                                    // to be used; a value stored with a different kind, or under a
                                    // name that differs only in case, is ignored.
                                    var valueKind = runtime.GetValueKind(valueName);
                                    if ("InstallDir".Equals(valueName) && valueKind == ValueKind.String)
                                    {
                                        // Blank paths or paths that no longer exist on disk leave
                                        // InstallDir null, which later excludes the whole entry.
                                        if (value is string installDir && !string.IsNullOrWhiteSpace(installDir) && Directory.Exists(installDir))
                                        {
                                            runtimeInfo.InstallDir = new DirectoryInfo(installDir);
                                        }
                                    }
                                    else if ("IsEngine".Equals(valueName) && valueKind == ValueKind.DWord)
                                    {
                                        // Any positive DWord marks the runtime as an engine; zero
                                        // or a negative value leaves IsEngine at its default.
                                        if ((int)value > 0)
                                        {
                                            runtimeInfo.IsEngine = true;
                                        }
                                    }
                                    else if ("LaunchPath".Equals(valueName) && valueKind == ValueKind.String)
                                    {
                                        if (value is string launchPath && !string.IsNullOrWhiteSpace(launchPath) && File.Exists(launchPath))
                                        {
                                            runtimeInfo.LaunchPath = new FileInfo(launchPath);
                                        }
                                    }
                                    else if ("Name".Equals(valueName) && valueKind == ValueKind.String)
                                    {
                                        if (value is string name && !string.IsNullOrWhiteSpace(name))
                                        {
                                            runtimeInfo.Name = name;
                                        }
                                    }
                                    else if ("RegisteredScheme".Equals(valueName) && valueKind == ValueKind.String)
                                    {
                                        if (value is string registeredScheme && !string.IsNullOrWhiteSpace(registeredScheme))
                                        {
                                            runtimeInfo.RegisteredScheme = registeredScheme;
                                        }
                                    }
                                }
                            }
                            // Entries lacking either path are discarded, whatever name or scheme
                            // they carry.
                            if (runtimeInfo.InstallDir != null && runtimeInfo.LaunchPath != null)
                            {
                                var runtimeKey = runtimeInfo.InstallDir.FullName;
                                if (!runtimesMap.ContainsKey(runtimeKey))
                                {
                                    // Only the TellemexDesktop entry gets a fallback scheme, and
                                    // only when the registry gave none, so URI launches still work
                                    // for it.
                                    if ("TellemexDesktop".Equals(runtimeInfo.Id) && string.IsNullOrWhiteSpace(runtimeInfo.RegisteredScheme))
                                    {
                                        runtimeInfo.RegisteredScheme = "tellemex";
                                    }
                                    runtimesMap.Add(runtimeKey, runtimeInfo);
                                }
                            }
                        }
                    }
                }
            }
            // Returns a new list on each call, so the caller can append to it without touching the
            // map.
            return runtimesMap.Values?.ToList() ?? new List<RuntimeInfo>();
        }

        /// <summary>
        /// This override and the others below do nothing but delegate to the virtual OnOverride*
        /// methods.
        /// </summary>
        protected override List<RuntimeInfo> OnGetRuntimeList()
        {
            return OnOverrideGetRuntimeList();
        }

        protected override bool OnIsRuntimeRunning(RuntimeInfo runtimeInfo)
        {
            return OnOverrideIsRuntimeRunning(runtimeInfo);
        }

        protected override bool OnKillRuntime(RuntimeInfo runtimeInfo)
        {
            return OnOverrideKillRuntime(runtimeInfo);
        }

        protected override bool OnLaunchRuntime(RuntimeInfo runtimeInfo)
        {
            return OnOverrideLaunchRuntime(runtimeInfo);
        }

        /// <summary>
        /// Returns this so the call can be chained.
        /// </summary>
        protected override RuntimeManager OnSetClientIdentity(ClientIdentityInfo clientIdentity)
        {
            _clientIdentity = clientIdentity;
            return this;
        }

        /// <summary>
        /// Deduplication happens only inside each view, so an install directory registered in both
        /// views appears twice, with the 32-bit entries first.
        /// </summary>
        protected virtual List<RuntimeInfo> OnOverrideGetRuntimeList()
        {
            var runtimes = GetRuntimeListFrom(View.Registry32);
            runtimes.AddRange(GetRuntimeListFrom(View.Registry64));
            return runtimes;
        }

        /// <summary>
        /// Derives a process name from the launch file name by removing a lower-case .exe suffix.
        /// For example, C:\Apps\Runtime.exe gives Runtime. The check is case-sensitive, so
        /// Runtime.EXE is searched for unchanged. It returns false for a null runtime or a missing
        /// LaunchPath.
        /// </summary>
        protected virtual bool OnOverrideIsRuntimeRunning(RuntimeInfo runtimeInfo)
        {
            if (runtimeInfo == null)
            {
                return false;
            }
            var launchPathName = runtimeInfo.LaunchPath?.Name;
            if (string.IsNullOrWhiteSpace(launchPathName))
            {
                return false;
            }
            if (launchPathName.EndsWith(".exe"))
            {
                launchPathName = launchPathName.Substring(0, launchPathName.Length - ".exe".Length);
            }
            // Any process on the machine with that name counts, whether or not it was started from
            // this LaunchPath.
            return Process.GetProcessesByName(launchPathName).Length > 0;
        }

        /// <summary>
        /// Uses the same process-name derivation as OnOverrideIsRuntimeRunning and ends every
        /// matching process. It returns true when nothing matched or every process ended without a
        /// counted error, and false if any process failed.
        /// </summary>
        protected virtual bool OnOverrideKillRuntime(RuntimeInfo runtimeInfo)
        {
            if (runtimeInfo == null)
            {
                return false;
            }
            var launchPathName = runtimeInfo.LaunchPath?.Name;
            if (string.IsNullOrWhiteSpace(launchPathName))
            {
                return false;
            }
            if (launchPathName.EndsWith(".exe"))
            {
                launchPathName = launchPathName.Substring(0, launchPathName.Length - ".exe".Length);
            }
            var result = true;
            foreach (var process in Process.GetProcessesByName(launchPathName))
            {
                try
                {
                    // CloseMainWindow only posts a close request; Kill follows immediately without
                    // waiting for the window to close.
                    process.CloseMainWindow();
                    process.Kill();
                    // Waits at most 5000 ms for each process, so killing n processes can block for
                    // up to n times five seconds.
                    process.WaitForExit(5000);
                }
                catch (Win32Exception e)
                {
                    // A Win32Exception whose native code is 0 is swallowed without logging and
                    // does not clear result.
                    var nativeErrorCode = e.NativeErrorCode;
                    if (nativeErrorCode != 0)
                    {
                        result = false;
                        Logger.GetInstance(typeof(DefaultRuntimeManager)).Error($"Can not kill process. nativeErrorCode: {nativeErrorCode}, message: {e.Message}", nameof(OnOverrideKillRuntime));
                    }
                }
                catch (Exception e)
                {
                    result = false;
                    Logger.GetInstance(typeof(DefaultRuntimeManager)).Error($"Can not kill process: {e.Message}", nameof(OnOverrideKillRuntime));
                }
                finally
                {
                    // Each Process object is disposed, whether the kill succeeded or threw.
                    process.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Starts the LaunchPath executable directly. It returns false when there is no LaunchPath
        /// or the file is not there now, and also when Process.Start throws.
        /// </summary>
        protected virtual bool OnOverrideLaunchRuntime(RuntimeInfo runtimeInfo)
        {
            var launchPath = runtimeInfo?.LaunchPath;
            if (launchPath == null || !launchPath.Exists)
            {
                return false;
            }
            try
            {
                var fileName = launchPath.FullName;
                Logger.GetInstance(typeof(DefaultRuntimeManager)).Info($"Try to launch runtime via executable: \"{fileName}\"", nameof(OnOverrideLaunchRuntime));
                // The returned Process is disposed at once, so true means only that the start call
                // did not throw, not that the runtime is up.
                using (var process = Process.Start(fileName))
                {
                    // Do nothing...
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(DefaultRuntimeManager)).Error($"Can not launch runtime: {e.Message}", nameof(OnOverrideLaunchRuntime));
            }
            return false;
        }

        protected override bool OnLaunchRuntimeByUriOption(RuntimeInfo runtimeInfo, UriLaunchRuntimeOption uriLaunchRuntimeOption)
        {
            return OnOverrideLaunchRuntimeByUriOption(runtimeInfo, uriLaunchRuntimeOption);
        }

        protected override bool OnShowPageByUriOption(RuntimeInfo runtimeInfo, UriShowPageOption uriShowPageOption)
        {
            return OnOverrideShowPageByUriOption(runtimeInfo, uriShowPageOption);
        }

        /// <summary>
        /// Builds a URI on the runtime's registered scheme and hands it to Process.Start. The host
        /// starts as launchengine and becomes launchtellemex for the tellemex scheme, while setuphw
        /// takes priority over both. For example, tellemex with SilentStart and LoginEntry SignIn
        /// gives host launchtellemex with parameters bi, silent=1 and signin=1.
        /// </summary>
        protected virtual bool OnOverrideLaunchRuntimeByUriOption(RuntimeInfo runtimeInfo, UriLaunchRuntimeOption uriLaunchRuntimeOption)
        {
            var registeredScheme = runtimeInfo?.RegisteredScheme;
            // Without a scheme there is nothing to address, so a runtime whose registry entry had
            // no RegisteredScheme (other than TellemexDesktop) cannot be launched this way.
            if (string.IsNullOrWhiteSpace(registeredScheme) || uriLaunchRuntimeOption == null)
            {
                return false;
            }
            var uriBuilder = new UriBuilder
            {
                Host = "launchengine",
                Scheme = registeredScheme
            };
            if ("tellemex".Equals(registeredScheme))
            {
                uriBuilder.Host = "launchtellemex";
            }
            if (uriLaunchRuntimeOption.HardwareSetup)
            {
                uriBuilder.Host = "setuphw";
            }
            // bi is always sent, as an empty value when InternalData is null.
            var parameters = new Dictionary<string, string>
            {
                { "bi", uriLaunchRuntimeOption.InternalData ?? string.Empty }
            };
            if (uriLaunchRuntimeOption.SilentStart)
            {
                parameters["silent"] = "1";
            }
            // At most one login flag is added; any other LoginEntry value adds none.
            switch (uriLaunchRuntimeOption.LoginEntry)
            {
                case LoginEntryType.Redeem:
                    parameters["redeem"] = "1";
                    break;
                case LoginEntryType.SignIn:
                    parameters["signin"] = "1";
                    break;
                case LoginEntryType.SignUp:
                    parameters["signup"] = "1";
                    break;
                default:
                    break;
            }
            uriBuilder.Query = parameters.ToEncodedUriQueryParameters();
            try
            {
                var uri = uriBuilder.ToString();
                Logger.GetInstance(typeof(DefaultRuntimeManager)).Info($"Try to launch runtime via URI: \"{uri}\"", nameof(OnOverrideLaunchRuntimeByUriOption));
                // As with executable launches, the Process is disposed at once, and true reports
                // only that no exception was thrown.
                using (var process = Process.Start(uri))
                {
                    // Do nothing...
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(DefaultRuntimeManager)).Error($"Can not launch runtime via URI: {e.Message}", nameof(OnOverrideLaunchRuntimeByUriOption));
            }
            return false;
        }

        /// <summary>
        /// Opens a page in the runtime through a URI. The default is host showpage with path store,
        /// and the tellemex scheme is swapped for a different fixed scheme. Each known page type
        /// then replaces the path, and sometimes the host, and sets the query. It returns false for
        /// a missing scheme or a null option.
        /// </summary>
        protected virtual bool OnOverrideShowPageByUriOption(RuntimeInfo runtimeInfo, UriShowPageOption uriShowPageOption)
        {
            var registeredScheme = runtimeInfo?.RegisteredScheme;
            if (string.IsNullOrWhiteSpace(registeredScheme) || uriShowPageOption == null)
            {
                return false;
            }
            var uriBuilder = new UriBuilder
            {
                Host = "showpage",
                Path = "store",
                Scheme = registeredScheme
            };
            if ("tellemex".Equals(registeredScheme))
            {
                uriBuilder.Scheme = "htcvive";
            }
            // A page type not matched below keeps showpage/store and gets no query at all, not
            // even bi.
            if (uriShowPageOption.Page == PageType.AccountProfile)
            {
                uriBuilder.Path = "accountprofile";
                uriBuilder.Query = new Dictionary<string, string>
                {
                    { "bi", uriShowPageOption.InternalData ?? string.Empty }
                }.ToEncodedUriQueryParameters();
            }
            else if (uriShowPageOption.Page == PageType.Infinity)
            {
                uriBuilder.Path = "infinity";
                uriBuilder.Query = new Dictionary<string, string>
                {
                    { "bi", uriShowPageOption.InternalData ?? string.Empty }
                }.ToEncodedUriQueryParameters();
            }
            else if (uriShowPageOption.Page == PageType.MyPayment)
            {
                uriBuilder.Path = "mypayment";
                uriBuilder.Query = new Dictionary<string, string>
                {
                    { "bi", uriShowPageOption.InternalData ?? string.Empty }
                }.ToEncodedUriQueryParameters();
            }
            else if (uriShowPageOption.Page == PageType.Redeem)
            {
                uriBuilder.Path = "redeem";
                uriBuilder.Query = new Dictionary<string, string>
                {
                    { "bi", uriShowPageOption.InternalData ?? string.Empty }
                }.ToEncodedUriQueryParameters();
            }
            else if (uriShowPageOption.Page == PageType.StoreAppDetail)
            {
                // App detail is the only page that sends Data, as appid. For example, Data 123
                // gives host store, path detail and parameters appid=123 and bi.
                uriBuilder.Host = "store";
                uriBuilder.Path = "detail";
                uriBuilder.Query = new Dictionary<string, string>
                {
                    { "appid", uriShowPageOption.Data ?? string.Empty },
                    { "bi", uriShowPageOption.InternalData ?? string.Empty }
                }.ToEncodedUriQueryParameters();
            }
            else if (uriShowPageOption.Page == PageType.SubscriptionHome)
            {
                uriBuilder.Host = "subscription";
                uriBuilder.Path = "home";
                uriBuilder.Query = new Dictionary<string, string>
                {
                    { "bi", uriShowPageOption.InternalData ?? string.Empty }
                }.ToEncodedUriQueryParameters();
            }
            else if (uriShowPageOption.Page == PageType.SubscriptionPay)
            {
                // Data is sent here as product, alongside bi, for the subscription payment page.
                uriBuilder.Host = "subscription";
                uriBuilder.Path = "subspay";
                uriBuilder.Query = new Dictionary<string, string>
                {
                    { "bi", uriShowPageOption.InternalData ?? string.Empty },
                    { "product", uriShowPageOption.Data ?? string.Empty }
                }.ToEncodedUriQueryParameters();
            }
            else if (uriShowPageOption.Page == PageType.Wallet)
            {
                uriBuilder.Path = "wallet";
                uriBuilder.Query = new Dictionary<string, string>
                {
                    { "bi", uriShowPageOption.InternalData ?? string.Empty }
                }.ToEncodedUriQueryParameters();
            }
            // Launches the URI in the same way as OnOverrideLaunchRuntimeByUriOption: it is logged
            // first, the process is disposed at once, and any exception is logged and turned into
            // false.
            try
            {
                var uri = uriBuilder.ToString();
                Logger.GetInstance(typeof(DefaultRuntimeManager)).Info($"Try to show page via URI: \"{uri}\"", nameof(OnOverrideShowPageByUriOption));
                using (var process = Process.Start(uri))
                {
                    // Do nothing...
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(DefaultRuntimeManager)).Error($"Can not show page via URI: {e.Message}", nameof(OnOverrideShowPageByUriOption));
            }
            return false;
        }
    }
}
