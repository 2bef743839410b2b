using System;
using System.Collections;
using System.Configuration.Install;
using System.Linq;

namespace InstallerExample
{
    // Runs the MultiWinWeb installer as Windows Installer does:
    //   InstallerExample.exe /ProgramMenuFolder=<menu folder> /TARGETDIR=<install folder>      Install, then Commit
    //   InstallerExample.exe /u /ProgramMenuFolder=<menu folder>                               Uninstall
    static class Program
    {
        static void Main(string[] args)
        {
            bool uninstall = args.Length > 0 && (args[0] == "/u" || args[0] == "/uninstall");
            var installer = new MultiWinWeb_Installer.Installer();
            // Windows Installer passes /name=value parameters. Mono's InstallContext(null, args) keeps the '/'
            // in the name and lowercases the value (the path), so they are put in Parameters here.
            installer.Context = new InstallContext();
            foreach (string a in args.Where(a => a.Contains("=")))
                installer.Context.Parameters[a.Substring(0, a.IndexOf('=')).TrimStart('/', '-')] = a.Substring(a.IndexOf('=') + 1);
            if (uninstall)
            {
                installer.Uninstall(null);
                Console.WriteLine("Uninstall done");
            }
            else
            {
                var state = new Hashtable();
                installer.Install(state);
                installer.Commit(state);
                Console.WriteLine("Install and Commit done");
            }
        }
    }
}
