/*
 * Runs mm.exe through mono as a child process and compares its exit code and the whole captured
 * standard output against the expected lines. RunMm is the shared helper, and each test passes it
 * command-line arguments plus the download URL as an environment variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

namespace mm.Tests
{
    /// <summary>
    /// Starts the built mm.exe under mono from the stubs folder, with the main-app stand-in and
    /// the extension placeholder beside it, and reads all that it and what it starts print.
    /// </summary>
    public class LauncherTests
    {
        static readonly string MmFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        /// <summary>
        /// CallerFilePath supplies this source file's compile-time path, so the stubs folder is
        /// found two levels up wherever the build output lands.
        /// </summary>
        static readonly string Stubs = Path.GetFullPath(Path.Combine(SourceFolder(), "..", "..", "stubs"));
        static readonly string InstallLine = $"--install-extension {MmFolder}/VsCode-Documentation-Monster-Syntax-Extension.vsix --force\n";

        static string SourceFolder([CallerFilePath] string path = null) => Path.GetDirectoryName(path);

        static (int, string) RunMm(string args, string downloadUrl)
        {
            var psi = new ProcessStartInfo("mono", $"\"{MmFolder}/mm.exe\" {args}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Stubs
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Stubs;
            psi.EnvironmentVariables["DESKTOP_RUNTIME_DOWNLOAD_URL"] = downloadUrl;
            using (var p = Process.Start(psi))
            {
                // Reading all output before WaitForExit keeps a full pipe from blocking the child
                // while the test waits.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output);
            }
        }

        [Fact]
        public void Launch_StartsMainAppInMmFolderWithArguments()
        {
            var (exitCode, output) = RunMm("\"my notes.md\" b.md", null);

            Assert.Equal(0, exitCode);
            // The quoted "my notes.md" must arrive as one argument, printed on its own line after
            // the working directory.
            Assert.Equal($"DocumentationMonster.exe {MmFolder}\nmy notes.md\nb.md\n", output);
        }

        [Fact]
        public void RuntimeInstallSilent_InstallsExtensionThenDownloadedRuntimeQuietly()
        {
            // A file URI to a file that exists lets the download succeed without a network.
            string url = new Uri(Path.Combine(MmFolder, "DocumentationMonster.exe")).AbsoluteUri;

            var (exitCode, output) = RunMm("-runtimeinstall -silent", url);

            Assert.Equal(0, exitCode);
            Assert.Equal(InstallLine + $"windowsdesktop-runtime-win-x64.exe {Stubs}\n/install\n/quiet\n/norestart\n", output);
        }

        [Fact]
        public void RuntimeInstall_FailedDownload_RunsNoInstaller()
        {
            var (exitCode, output) = RunMm("-runtimeinstall -silent", "file:///missing/installer.exe");

            Assert.Equal(0, exitCode);
            // The missing file makes the download fail, yet the exit code stays 0 and only the
            // extension line appears.
            Assert.Equal(InstallLine, output);
        }
    }
}
