using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The engine stand-in keeps one frame loop and one scene: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Program.Tests.BootingTestsLast", "Program.Tests")]

namespace Program.Tests
{
    // A test run keeps the app's saved data (its settings, the backend addresses each boot writes) in a fresh folder of its
    // own, as a new device has it: a run beside it (the start, another test run) writes its own backend's addresses.
    internal static class DataFolder
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Fresh()
        {
            string folder = System.IO.Directory.CreateTempSubdirectory("pdata-").FullName;
            System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            System.AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { System.IO.Directory.Delete(folder, true); } catch (System.IO.IOException) { } };
        }
    }

    // The tests that boot the whole app leave its singletons' static state behind (input switched off in viewer
    // mode, listeners of the boot scene), so they run after the others, each class in name order.
    public class BootingTestsLast : ITestCollectionOrderer
    {
        private static readonly string[] Booting = { "AccountDataTests", "AccountRoomJoinAndBookingTests", "MultiplayerRoomTests", "SyncMenuAndDialogTests", "ViewerModeTests", "SignInTests", "AppFlowTests", "RoomCommunicationTests", "AvatarTests", "SettingsAndDeviceTests", "RoomContentTests", "InvitationAndCaptionTests", "AssistantTests", "RoomMediaTests", "NewLobbyTests", "VersionAndNetworkCheckTests" };

        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections
                .OrderBy(c => Booting.Any(b => c.DisplayName.EndsWith("." + b)) ? 1 : 0)
                .ThenBy(c => c.DisplayName);
        }
    }
}
