/*
 * Stops the service before the install copies files, then afterwards creates a key file if it is
 * missing, registers the service, sets it to start automatically and starts it. Each step runs an
 * external program through ExecuteToCompletion, which logs the command line and blocks until the
 * program exits, so the steps run strictly in order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace FreeSSHDInstaller
{
    [RunInstaller(true)]
    public class Installer : System.Configuration.Install.Installer
    {
        public const string LogSource = "SYDARA Setup";

        public Installer()
        {
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            EventLog.WriteEntry(LogSource, "FreeSSHDInstaller OnBeforeInstall", EventLogEntryType.Information);

            base.OnBeforeInstall(savedState);
            var win = Environment.GetFolderPath(Environment.SpecialFolder.System);

            // The exit code is not checked, so if the service is absent or already stopped, the
            // install still goes on.
            ExecuteToCompletion(win, "net", "stop FreeSSHDService");

            EventLog.WriteEntry(LogSource, "FreeSSHDInstaller OnBeforeInstall Done", EventLogEntryType.Information);
        }
        protected override void OnAfterInstall(IDictionary savedState)
        {
            EventLog.WriteEntry(LogSource, "FreeSSHDInstaller OnAfterInstall", EventLogEntryType.Information);
            base.OnAfterInstall(savedState);

            // Key generation runs only when the key file is missing, so a reinstall keeps the
            // existing file.
            if (!File.Exists(@"C:\Program Files\freeSSHd\DSAKey.cfg"))
                ExecuteToCompletion(@"C:\Program Files\freeSSHd", "FreeSSHDService.exe", "/KeyGen");
            ExecuteToCompletion(@"C:\Program Files\freeSSHd", "FreeSSHDService.exe", "/Service");

            var win = Environment.GetFolderPath(Environment.SpecialFolder.System);
            // sc needs the space after "start=", so this argument text must keep it.
            ExecuteToCompletion(win, "sc", "config FreeSSHDService start= auto");
            ExecuteToCompletion(win, "net", "start FreeSSHDService");

            EventLog.WriteEntry(LogSource, "FreeSSHDInstaller OnAfterInstall Done", EventLogEntryType.Information);
        }

        static void ExecuteToCompletion(string dir, string app, string arguments)
        {
            var path = dir + @"\" + app;

            EventLog.WriteEntry(LogSource, path + ' ' + arguments, EventLogEntryType.Information);

            var startInfo = new ProcessStartInfo(path, arguments);
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = dir;

            // The child's exit code is never read; only completion is awaited.
            var p = Process.Start(startInfo);
            p.WaitForExit();
        }
    }
}
