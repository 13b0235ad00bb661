/*
 * Runs a console walkthrough that installs and then uninstalls a Windows service five times, once
 * for each way of building the install settings. Each round builds a WindowsServiceInstallInfo,
 * wraps it in an install utility, calls Install, prints the boolean result and waits for a key. It
 * then calls Uninstall on the same utility instance, prints that result and waits again. Every
 * round points at MyService.exe in the process's current working directory, so the program has to
 * be started from the folder that holds that executable.
 */
using System;

namespace DynWinServiceInstaller
{
    public class Program
    {
        public static void Main()
        {
            // The three-argument form gives only the folder, the executable and a built-in account
            // type, with no service name or description, unlike the six-argument form used in the
            // second round.
            ServiceInstaller.WindowsServiceInstallInfo serviceInfo = new ServiceInstaller.WindowsServiceInstallInfo
                                                                    (System.IO.Directory.GetCurrentDirectory(),
                                                                    "MyService.exe",
                                                                    ServiceInstaller.WindowsServiceAccountType.LocalService);
            ServiceInstaller.WindowsServiceInstallUtil util = new ServiceInstaller.WindowsServiceInstallUtil
                                                                                        (serviceInfo);

            // Install reports success only as a bool, and that bool is just printed, so a false
            // result does not stop the walkthrough and the uninstall below still runs.
            bool result = util.Install();
            Console.Out.WriteLine("Installed : " + result);
            Console.Out.WriteLine("Press any key to continue ...");
            // Pausing here gives the operator time to check the installed service before Uninstall
            // removes it.
            Console.ReadKey();

            // Uninstall is called on the same utility object as Install, so it acts on the same
            // WindowsServiceInstallInfo settings.
            result = util.Uninstall();
            Console.Out.WriteLine("Uninstalled : " + result);
            Console.Out.WriteLine("Press any key to continue ...");
            Console.ReadKey();

            // The six-argument form adds an explicit name and description in front of the folder
            // and executable, and runs the service under LocalSystem instead of LocalService.
            serviceInfo = new ServiceInstaller.WindowsServiceInstallInfo
                                                (
                                                "MyService_StartWithLocalSystem",
                                                "MyService Description",
                                                System.IO.Directory.GetCurrentDirectory(),
                                                "MyService.exe",
                                                ServiceInstaller.WindowsServiceAccountType.LocalSystem
                                                );
            util = new ServiceInstaller.WindowsServiceInstallUtil(serviceInfo);

            result = util.Install();
            Console.Out.WriteLine("Installed : " + result);
            Console.Out.WriteLine("Press any key to continue ...");
            Console.ReadKey();

            result = util.Uninstall();
            Console.Out.WriteLine("Uninstalled : " + result);
            Console.Out.WriteLine("Press any key to continue ...");
            Console.ReadKey();

            // This form takes an account name and a password string in place of an account type;
            // the ".\" prefix refers to an account on the local machine.
            serviceInfo = new ServiceInstaller.WindowsServiceInstallInfo
                                                                (System.IO.Directory.GetCurrentDirectory(),
                                                                "MyService.exe",
                                                                @".\ServiceUser",
                                                                "");
            util = new ServiceInstaller.WindowsServiceInstallUtil(serviceInfo);

            result = util.Install();
            Console.Out.WriteLine("Installed : " + result);
            Console.Out.WriteLine("Press any key to continue ...");
            Console.ReadKey();

            result = util.Uninstall();
            Console.Out.WriteLine("Uninstalled : " + result);
            Console.Out.WriteLine("Press any key to continue ...");
            Console.ReadKey();

            serviceInfo = new ServiceInstaller.WindowsServiceInstallInfo
                                                                (
                                                                "MyService_StartWithUsernameAndPassword",
                                                                "This service will start with username and password",
                                                                System.IO.Directory.GetCurrentDirectory(),
                                                                "MyService.exe",
                                                                @".\ServiceUser",
                                                                ""
                                                                );
            // The remote utility takes the target machine name first and the same kind of install
            // info second; here it is pointed at localhost.
            ServiceInstaller.RemoteWindowsServiceInstallUtil remoteServiceInstaller
                = new ServiceInstaller.RemoteWindowsServiceInstallUtil("localhost", serviceInfo);

            result = remoteServiceInstaller.Install();
            Console.Out.WriteLine("Installed : " + result);
            Console.Out.WriteLine("Press any key to continue ...");
            Console.ReadKey();

            result = remoteServiceInstaller.Uninstall();
            Console.Out.WriteLine("Uninstalled : " + result);
            Console.Out.WriteLine("Press any key to continue ...");
            Console.ReadKey();

            // This round reuses the service name from the previous round, and that service's
            // Uninstall call has already run just above.
            serviceInfo = new ServiceInstaller.WindowsServiceInstallInfo
                                                                (
                                                                "MyService_StartWithUsernameAndPassword",
                                                                "This service will start with username and password",
                                                                System.IO.Directory.GetCurrentDirectory(),
                                                                "MyService.exe",
                                                                @".\ServiceUser",
                                                                ""
                                                                );
            util = new ServiceInstaller.WindowsServiceInstallUtil(serviceInfo);

            // These lines only print prerequisites for the operator and do not check any of them.
            Console.Out.WriteLine("Before installing service remotely, make sure:");
            Console.Out.WriteLine("1. You've run PsTools/psexec.exe the first time and agreed to PsTools Policy");
            Console.Out.WriteLine("2. The remote machine also has installutil.exe");

            result = util.Install();
            Console.Out.WriteLine("Remote Installed : " + result);
            Console.Out.WriteLine("Press any key to continue ...");
            Console.ReadKey();

            // This uninstall uses the same util instance that was built from the settings created
            // just above.
            result = util.Uninstall();
            Console.Out.WriteLine("Remote Uninstalled : " + result);
            Console.Out.WriteLine("Press any key to continue ...");
            Console.ReadKey();
        }
    }
}
