using System.Diagnostics;
using Xunit;

namespace Program.Tests
{
    public class AppStartTests
    {
        // Runs the start program in its own process, as it is run, and returns what it wrote.
        private static string RunStart(string arguments)
        {
            // The assembly path is quoted so that a folder with spaces stays one argument; 20000
            // always comes before the test's arguments.
            var start = new ProcessStartInfo("dotnet", "\"" + typeof(Start.Boot).Assembly.Location + "\" 20000 " + arguments)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using (var process = Process.Start(start))
            {
                // All output is read before WaitForExit; waiting first could block the child once
                // the pipe's buffer fills.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The start must exit with 0, even in the run that ends waiting in the account
                // choice.
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private static void AssertInOrder(string output, params string[] lines)
        {
            int at = 0;
            foreach (var line in lines)
            {
                // Each search starts where the previous line was found, so the lines must appear
                // in this order; the "\n" makes only a line's end match.
                at = output.IndexOf(line + "\n", at);
                Assert.True(at >= 0, line + " missing from:\n" + output);
            }
        }

        // The start creates the boot scene and the backend stand-in, the platform signs in the account it is given,
        // and the app signs it in and runs by itself through the account data to the avatar choice, where it waits.
        [Fact]
        public void StartSignsInThePlatformAccountAndRunsToTheAvatarChoice()
        {
            string output = RunStart("--account alice-id Alice");

            AssertInOrder(output,
                "state: InitAppState", "state: LoadCommonResourceState", "state: SelectVRNonVRModeState",
                "state: LoadUserLoginSceneState", "state: CheckSSOState", "state: SelectAccountState",
                "state: LoadPersonalResourceState", "state: CheckAndWaitTellemexState", "state: BootUpScreenState",
                "state: AvatarSetupState", "waiting for the user in AvatarSetupState");
        }

        // Without an account on the platform the sign-in fails and the app waits in the account choice.
        [Fact]
        public void StartWithoutAPlatformAccountWaitsInTheAccountChoice()
        {
            string output = RunStart("");

            AssertInOrder(output, "state: CheckSSOState", "state: SelectAccountState", "waiting for the user in SelectAccountState");
            // Without a platform account, the personal resources are never loaded.
            Assert.DoesNotContain("state: LoadPersonalResourceState", output);
        }
    }
}
