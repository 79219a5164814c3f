// Stand-in for the main app, DocumentationMonster.exe, and for the .NET Desktop Runtime installer
// that DesktopRuntimeInstaller downloads and runs: it prints its own file name (which tells the
// two roles apart) and working folder on one line, then each argument on a line of its own.
using System;
using System.IO;

namespace MainAppStub
{
    static class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine(Path.GetFileName(typeof(Program).Assembly.Location) + " " + Environment.CurrentDirectory);
            foreach (string arg in args)
                Console.WriteLine(arg);
        }
    }
}
