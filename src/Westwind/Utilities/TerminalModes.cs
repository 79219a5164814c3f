/*
 * Lists three terminal kinds whose implicit values run from Powershell as 0 to Bash as 2.
 */
namespace Westwind.Utilities
{
    public enum TerminalModes
    {
        Powershell,
        Command,
        Bash
    }

}
