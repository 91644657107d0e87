using System.Diagnostics;
using Xunit;

namespace Program.Tests
{
    public class AppStartTests
    {
        // Job 1: the start program (in its own process, as it is run) creates the boot scene and the backend
        // stand-in, and the app runs its states up to the first one that waits for the user.
        [Fact]
        public void StartRunsTheStatesUpToTheAccountChoice()
        {
            var start = new ProcessStartInfo("dotnet", "\"" + typeof(Start.Boot).Assembly.Location + "\" 20000")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                Assert.Equal(0, process.ExitCode);
                int at = 0;
                foreach (var line in new[]
                {
                    "state: InitAppState", "state: LoadCommonResourceState", "state: SelectVRNonVRModeState",
                    "state: LoadUserLoginSceneState", "state: CheckSSOState", "state: SelectAccountState",
                    "waiting for the user in SelectAccountState",
                })
                {
                    at = output.IndexOf(line + "\n", at);
                    Assert.True(at >= 0, line + " missing from:\n" + output);
                }
            }
        }
    }
}
