/*
 * Drives MultiWinWeb_Installer.Installer directly with a fresh InstallContext: Uninstall gets a
 * temporary menu root through the ProgramMenuFolder parameter, and Install followed by Commit runs
 * with no parameters at all.
 */
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Xunit;

namespace MultiWinWeb.Tests
{
    public class InstallerTests
    {
        [Fact]
        public void Uninstall_DeletesEveryFileInTheMenuFolder_AndLeavesTheFolder()
        {
            // A random name keeps runs apart; Uninstall finds the MultiWinWeb folder under this
            // root.
            string menu = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string folder = Path.Combine(menu, "MultiWinWeb");
            Directory.CreateDirectory(folder);
            // other.txt is no shortcut, yet the assertion expects it deleted as well.
            foreach (string f in new[] { "MultiWinWeb.lnk", "ReadMe.txt.lnk", "other.txt" })
                File.WriteAllText(Path.Combine(folder, f), "x");
            try
            {
                var inst = new MultiWinWeb_Installer.Installer { Context = new InstallContext() };
                inst.Context.Parameters["ProgramMenuFolder"] = menu;
                inst.Uninstall(null);

                Assert.True(Directory.Exists(folder));
                Assert.Empty(Directory.GetFiles(folder));
            }
            finally { Directory.Delete(menu, true); }
        }

        [Fact]
        public void Commit_WithoutItsParameters_DoesNotThrow()
        {
            var inst = new MultiWinWeb_Installer.Installer { Context = new InstallContext() };
            var state = new Hashtable();
            // One Hashtable is passed to both Install and Commit, so Commit sees whatever Install
            // stored.
            inst.Install(state);
            inst.Commit(state);
        }
    }
}
