/*
 * Each test builds a fresh temporary services file and a temporary folder holding an empty
 * MyService.exe, and points SERVICES_FILE at that file. The installutil.exe found on PATH records
 * each installed service as one tab-separated line of name, account, user name, description and
 * full path, and removes the line again on uninstall. The tests check the line written by Install
 * and that Uninstall leaves the file empty. The remote test also resolves psexec through the
 * working directory the constructor sets.
 */
using System;
using System.IO;
using ServiceInstaller;
using Xunit;

namespace DynWinServiceInstaller.Tests
{
    // Reaches the stand-ins as the program does: stubs/ on PATH and PsTools under the working directory.
    public class WindowsServiceInstallUtilTests
    {
        /// <summary>
        /// GetTempFileName creates the file empty, so it reads as no lines until something is
        /// installed.
        /// </summary>
        private readonly string servicesFile = Path.GetTempFileName();
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly string servicePath;

        public WindowsServiceInstallUtilTests()
        {
            // Climbs four levels from the test output directory to reach the stubs folder.
            string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));
            // Prepending puts the stubs folder ahead of any other installutil.exe; the ":"
            // separator is the Unix PATH separator.
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("SERVICES_FILE", servicesFile);
            // RemoteWindowsServiceInstallUtil looks for PsTools/psexec.exe under the working
            // directory, so this makes it resolve inside stubs.
            Directory.SetCurrentDirectory(stubs);
            servicePath = Path.Combine(folder, "MyService.exe");
            File.WriteAllText(servicePath, "");
        }

        [Fact]
        public void InstallsUnderTheFileNameAndUninstalls()
        {
            WindowsServiceInstallUtil util = new WindowsServiceInstallUtil(
                new WindowsServiceInstallInfo(folder, "MyService.exe", WindowsServiceAccountType.LocalService));

            Assert.True(util.Install());
            // With no /ServiceName the recorded name is taken from the file name, and the empty
            // user and description leave two empty fields.
            Assert.Equal(new[] { "MyService\tLocalService\t\t\t" + servicePath }, File.ReadAllLines(servicesFile));
            Assert.True(util.Uninstall());
            Assert.Empty(File.ReadAllLines(servicesFile));
        }

        [Fact]
        public void InstallsAndUninstallsUnderTheGivenNameAndDescription()
        {
            WindowsServiceInstallUtil util = new WindowsServiceInstallUtil(new WindowsServiceInstallInfo(
                "MyService_StartWithLocalSystem", "MyService Description", folder, "MyService.exe",
                WindowsServiceAccountType.LocalSystem));

            Assert.True(util.Install());
            // The given name replaces the file-derived one, and the description fills the fourth
            // field.
            Assert.Equal(new[] { "MyService_StartWithLocalSystem\tLocalSystem\t\tMyService Description\t" + servicePath },
                         File.ReadAllLines(servicesFile));
            Assert.True(util.Uninstall());
            Assert.Empty(File.ReadAllLines(servicesFile));
        }

        [Fact]
        public void InstallsUnderAUserWithAnEmptyPassword()
        {
            WindowsServiceInstallUtil util = new WindowsServiceInstallUtil(
                new WindowsServiceInstallInfo(folder, "MyService.exe", @".\ServiceUser", ""));

            Assert.True(util.Install());
            // The password is not part of the record, so the line ends with an empty description
            // field and the path.
            Assert.Equal(new[] { "MyService\tUser\t.\\ServiceUser\t\t" + servicePath }, File.ReadAllLines(servicesFile));
        }

        [Fact]
        public void InstallsAndUninstallsThroughPsExec()
        {
            RemoteWindowsServiceInstallUtil util = new RemoteWindowsServiceInstallUtil("localhost", new WindowsServiceInstallInfo(
                "MyService_StartWithUsernameAndPassword", "This service will start with username and password",
                folder, "MyService.exe", @".\ServiceUser", ""));

            Assert.True(util.Install());
            // Going through psexec to localhost must produce the same record as a local install
            // with these values.
            Assert.Equal(new[] { "MyService_StartWithUsernameAndPassword\tUser\t.\\ServiceUser\t"
                                 + "This service will start with username and password\t" + servicePath },
                         File.ReadAllLines(servicesFile));
            Assert.True(util.Uninstall());
            Assert.Empty(File.ReadAllLines(servicesFile));
        }

        [Fact]
        public void InstallFailsWithoutTheServiceFile()
        {
            // Missing.exe does not exist in the temp path, so the tool exits nonzero and writes
            // nothing to the services file.
            WindowsServiceInstallUtil util = new WindowsServiceInstallUtil(
                new WindowsServiceInstallInfo(Path.GetTempPath(), "Missing.exe", WindowsServiceAccountType.LocalService));

            Assert.False(util.Install());
            Assert.Empty(File.ReadAllLines(servicesFile));
        }
    }
}
