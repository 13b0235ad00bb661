/*
 * Builds an installutil.exe command line from a WindowsServiceInstallInfo and runs it as a child
 * process, counting success only when that process exits with code 0. Install passes the optional
 * name and description, the account, and for User accounts the credentials, then the service
 * executable path last; Uninstall passes /u with only the optional name and the path. Both go
 * through the virtual RunInstallUtil, which the remote subclass overrides to prefix the target
 * machine and route the same arguments through psexec. The info object is read-only once built and
 * serves both operations.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ServiceInstaller
{
    /// <summary>
    /// Each member name is written verbatim into the /Account= option, so renaming a member changes
    /// the value the installers receive.
    /// </summary>
    public enum WindowsServiceAccountType
    {
        LocalService,
        LocalSystem,
        User
    }

    public class WindowsServiceInstallInfo
    {
        public string ServiceName { get; }
        public string Description { get; }
        public string Directory { get; }
        public string ServiceFileName { get; }
        public WindowsServiceAccountType AccountType { get; }
        /// <summary>
        /// These stay empty unless a constructor taking a user name and password sets them.
        /// </summary>
        public string UserName { get; } = "";
        public string Password { get; } = "";

        /// <summary>
        /// Empty name and description make Install and Uninstall leave out /ServiceName and
        /// /Description altogether.
        /// </summary>
        public WindowsServiceInstallInfo(string directory, string serviceFileName, WindowsServiceAccountType accountType)
            : this("", "", directory, serviceFileName, accountType)
        {
        }

        public WindowsServiceInstallInfo(string serviceName, string description, string directory,
                                         string serviceFileName, WindowsServiceAccountType accountType)
        {
            ServiceName = serviceName;
            Description = description;
            Directory = directory;
            ServiceFileName = serviceFileName;
            AccountType = accountType;
        }

        public WindowsServiceInstallInfo(string directory, string serviceFileName, string userName, string password)
            : this("", "", directory, serviceFileName, userName, password)
        {
        }

        /// <summary>
        /// Chains through the five-argument constructor to fix AccountType to User, then stores the
        /// credentials.
        /// </summary>
        public WindowsServiceInstallInfo(string serviceName, string description, string directory,
                                         string serviceFileName, string userName, string password)
            : this(serviceName, description, directory, serviceFileName, WindowsServiceAccountType.User)
        {
            UserName = userName;
            Password = password;
        }
    }

    // Runs installutil.exe, found on PATH, which hands the /key=value options to the service's installers.
    public class WindowsServiceInstallUtil
    {
        private readonly WindowsServiceInstallInfo serviceInfo;

        public WindowsServiceInstallUtil(WindowsServiceInstallInfo serviceInfo)
        {
            this.serviceInfo = serviceInfo;
        }

        public bool Install()
        {
            List<string> arguments = new List<string>();
            if (serviceInfo.ServiceName != "")
                arguments.Add("/ServiceName=" + serviceInfo.ServiceName);
            if (serviceInfo.Description != "")
                arguments.Add("/Description=" + serviceInfo.Description);
            // The enum is converted with its name, giving for example "/Account=LocalService".
            arguments.Add("/Account=" + serviceInfo.AccountType);
            if (serviceInfo.AccountType == WindowsServiceAccountType.User)
            {
                arguments.Add("/Username=" + serviceInfo.UserName);
                // The password option is added even when empty, producing "/Password=" with no
                // value.
                arguments.Add("/Password=" + serviceInfo.Password);
            }
            // The executable path comes after every option, e.g. directory "C:\svc" and
            // "MyService.exe" give "C:\svc\MyService.exe".
            arguments.Add(System.IO.Path.Combine(serviceInfo.Directory, serviceInfo.ServiceFileName));
            return RunInstallUtil(arguments);
        }

        public bool Uninstall()
        {
            // "/u" leads the list so the same tool removes the service instead of installing it.
            List<string> arguments = new List<string> { "/u" };
            if (serviceInfo.ServiceName != "")
                arguments.Add("/ServiceName=" + serviceInfo.ServiceName);
            arguments.Add(System.IO.Path.Combine(serviceInfo.Directory, serviceInfo.ServiceFileName));
            return RunInstallUtil(arguments);
        }

        protected virtual bool RunInstallUtil(List<string> arguments)
        {
            return Run("installutil.exe", arguments);
        }

        protected static bool Run(string fileName, List<string> arguments)
        {
            // ArgumentList passes each element as its own argument with runtime quoting, so a
            // description containing spaces stays one argument.
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName);
            foreach (string argument in arguments)
                startInfo.ArgumentList.Add(argument);
            using (Process process = Process.Start(startInfo))
            {
                // Blocks until the tool finishes; if the executable cannot be started,
                // Process.Start throws instead of returning false.
                process.WaitForExit();
                return process.ExitCode == 0;
            }
        }
    }

    // Runs the same installutil.exe command on another machine through PsTools/psexec.exe in the
    // current working directory; psexec exits with the remote command's exit code.
    public class RemoteWindowsServiceInstallUtil : WindowsServiceInstallUtil
    {
        private readonly string machine;

        public RemoteWindowsServiceInstallUtil(string machine, WindowsServiceInstallInfo serviceInfo)
            : base(serviceInfo)
        {
            this.machine = machine;
        }

        protected override bool RunInstallUtil(List<string> arguments)
        {
            // Mutates the caller's list, so Install's arguments become "\\machine",
            // "installutil.exe", then the original options and path.
            arguments.InsertRange(0, new[] { @"\\" + machine, "installutil.exe" });
            // The psexec path is resolved against the working directory at call time, so changing
            // that directory changes which psexec runs.
            return Run(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "PsTools", "psexec.exe"),
                       arguments);
        }
    }
}
