using System.Diagnostics;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// The program run as the README starts it, with real key presses sent to its window; in the
    /// game collection so that it does not run beside the in-process game.
    /// </summary>
    [Collection("Game")]
    public class ExitTests
    {
        private static string Run(string command)
        {
            ProcessStartInfo info = new ProcessStartInfo("bash", new[] { "-c", command });
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        [Fact]
        public void DownAndEnterOnTheMainMenuExitEndTheProgram()
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "Fensavex.CoreGame.dll");
            info.WorkingDirectory = System.AppContext.BaseDirectory;
            info.Environment["FENSAVEX_STORAGE"] = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fensavex-exit-test");
            using (Process game = Process.Start(info))
            {
                string window = Run("timeout 120 xdotool search --sync --onlyvisible --pid " + game.Id + " | head -1");
                Assert.NotEqual("", window);
                // The first frames open the startup scene; then Down moves the focus to Exit.
                Run("sleep 8; xdotool windowfocus --sync " + window + " key --delay 500 Down Return");

                bool exited = game.WaitForExit(60000);
                if (!exited)
                {
                    game.Kill();
                }
                Assert.True(exited);
                Assert.Equal(0, game.ExitCode);
            }
        }
    }
}
