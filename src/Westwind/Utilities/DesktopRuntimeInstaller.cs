using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace Westwind.Utilities
{
    /// <summary>
    /// Makes sure the .NET Desktop Runtime that the main app runs on is installed.
    /// </summary>
    public static class DesktopRuntimeInstaller
    {
        /// <summary>
        /// Checks for the .NET 10 Desktop Runtime and, when it is missing, downloads and runs
        /// its installer (DESKTOP_RUNTIME_DOWNLOAD_URL replaces its address). Unless silent, asks first.
        /// </summary>
        /// <param name="silent">Installs without asking and without installer UI.</param>
        /// <returns>true if the runtime is installed now, false otherwise</returns>
        public static bool CheckAndInstallRuntime(bool silent)
        {
            if (IsRuntimeInstalled())
                return true;

            try
            {
                if (!silent &&
                    MessageBox.Show("The .NET 10 Desktop Runtime is not installed.\n\nDownload and install it now?",
                        ".NET Desktop Runtime", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return false;

                string url = Environment.GetEnvironmentVariable("DESKTOP_RUNTIME_DOWNLOAD_URL");
                if (string.IsNullOrEmpty(url))
                    url = "https://aka.ms/dotnet/10.0/windowsdesktop-runtime-win-x64.exe";

                string installer = Path.Combine(Path.GetTempPath(), "windowsdesktop-runtime-win-x64.exe");
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, installer);
                }

                var psi = new ProcessStartInfo
                {
                    FileName = installer,
                    Arguments = silent ? "/install /quiet /norestart" : "/install /passive /norestart"
                };
                using (var p = Process.Start(psi))
                {
                    p.WaitForExit();
                    return p.ExitCode == 0;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Looks for the .NET 10 Desktop Runtime in the output of `dotnet --list-runtimes`.
        /// </summary>
        static bool IsRuntimeInstalled()
        {
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = "dotnet",
                    Arguments = "--list-runtimes",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                using (var p = Process.Start(psi))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    return output.Contains("Microsoft.WindowsDesktop.App 10.");
                }
            }
            catch
            {
                // no dotnet: counts as missing
                return false;
            }
        }
    }
}
