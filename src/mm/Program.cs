using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Westwind.Utilities;


namespace mm
{
    public class Program
    {
        public static string StartupDirectory { get; set; }
        public static string InstallDirectory { get; set; }

        static void Main(string[] args)
        {
            // Captured before anything else runs, so it holds the directory the launcher was
            // started from rather than the install folder.
            StartupDirectory = Environment.CurrentDirectory;
            // The main app is resolved relative to this folder, so launching from any other
            // working directory still finds DocumentationMonster.exe.
            InstallDirectory = Path.GetDirectoryName(typeof(Program).Assembly.Location);

            var dmProcInfo = new ProcessStartInfo()
            {
                FileName = Path.Combine(Program.InstallDirectory, "DocumentationMonster.exe"),
                WorkingDirectory = Program.InstallDirectory,
                WindowStyle = ProcessWindowStyle.Hidden,   // if we don't hide we get a CMD window
                CreateNoWindow = true

            };

            // Install mode never starts the main app; it returns here whether or not the runtime
            // install succeeds.
            if (Environment.CommandLine.Contains("-runtimeinstall"))
            {
                // always install VS Code extension (ignore return value)
                try
                {
                    // Any failure, such as a missing VSIX or no VS Code install, is swallowed so
                    // the runtime check below still runs.
                    InstallVsCodeVsix();
                }
                catch
                {
                    // ignore
                }

                // The -silent switch is detected anywhere in the raw command line and passed on to
                // the runtime installer.
                if (DesktopRuntimeInstaller.CheckAndInstallRuntime(Environment.CommandLine.Contains("-silent")))
                {
                    Environment.Exit(0);
                }

                return;
            }

            if (args != null)
            {
                // need to properly escape args with space
                string arguments = "";
                // Empty args and args with spaces or quotes are quoted; quotes, and backslashes
                // before a quote or the closing quote, are escaped. For example, args "a b" and
                // "c" become "\"a b\" c " with a trailing space.
                foreach (string arg in args)
                {
                    if (arg.Length == 0 || arg.Contains(" ") || arg.Contains("\""))
                    {
                        arguments += "\"" + Regex.Replace(Regex.Replace(arg, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\" ";
                    }
                    else
                    {
                        arguments += arg + " ";
                    }
                }
                dmProcInfo.Arguments = arguments;
            }
            Process.Start(dmProcInfo);
        }

        /// <summary>
        /// Installs the VSIX into VS Code (if installed). 
        /// </summary>
        /// <param name="vsixPath"></param>
        /// <returns></returns>
        static bool InstallVsCodeVsix(string vsixPath = null)
        {
            if (string.IsNullOrEmpty(vsixPath))
            {
                vsixPath = Path.Combine(InstallDirectory, "VsCode-Documentation-Monster-Syntax-Extension.vsix");
            }
            if (!File.Exists(vsixPath))
                throw new FileNotFoundException("VSIX file not found.", vsixPath);

            string codeCmd = FindVsCodeCmd();
            if (codeCmd == null)
            {
                throw new InvalidOperationException("VS Code 'code.cmd' not found.");
            }

            var psi = new ProcessStartInfo
            {
                FileName = codeCmd,
                Arguments = $"--install-extension \"{vsixPath}\" --force",
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using (var p = new Process { StartInfo = psi })
            {
                try
                {
                    p.Start();
                    // After five seconds this stops waiting, and the extension install may still
                    // be running.
                    p.WaitForExit(5 * 1000); // Wait for 5 seconds
                }
                catch
                {
                    // ignore
                }
                // Reading ExitCode throws if the process never started or has not exited, and the
                // caller's catch absorbs that.
                return p.ExitCode == 0;
            }
        }

        /// <summary>
        /// Looks for VS Code 'code.cmd' in LocalAppData, then ProgramFiles paths.
        /// </summary>
        /// <returns></returns>
        static string FindVsCodeCmd()
        {
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            string pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string pf86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);


            // Checked in order: the per-user install first, then the machine-wide 64-bit and
            // 32-bit Program Files locations.
            string[] candidates =
            {
                Path.Combine(local, @"Programs\Microsoft VS Code\bin\code.cmd"),
                Path.Combine(pf,    @"Microsoft VS Code\bin\code.cmd"),
                Path.Combine(pf86,  @"Microsoft VS Code\bin\code.cmd"),
            };
            foreach (var c in candidates)
                if (File.Exists(c)) return c;

            return null;
        }
    }
}
