// Stand-in for System.ServiceProcess.ServiceController, whose members throw NotImplementedException
// under Mono. It controls the programs installed by the Topshelf stand-in's `install` command: the
// install record is a file named after the service whose one line is the program's full path, in the
// folder named by the environment variable STANDIN_SERVICES_DIR, or else in
// <CommonApplicationData>/StandInServices (/usr/share/StandInServices under Mono).
// Start runs that program under Mono with STANDIN_SERVICE_NAME set to the service name, so the
// Topshelf stand-in reports the running service as "<name>.running" (its process id) next to the
// record. Status is Running while that report names a live process of the program (read from /proc,
// so this stand-in serves Linux). Stop sends that process SIGINT, as Control-C in its console would.
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }

    public class ServiceController : IDisposable
    {
        const int SIGINT = 2;

        [DllImport("libc", SetLastError = true)]
        static extern int kill(int pid, int sig);

        readonly string serviceName;

        public ServiceController(string name) { serviceName = name; }

        static string RecordFolder =>
            Environment.GetEnvironmentVariable("STANDIN_SERVICES_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "StandInServices");

        string Record => Path.Combine(RecordFolder, serviceName);

        /// <summary>The program path of the installed service; an unknown name throws as the real one does.</summary>
        string ProgramPath
        {
            get
            {
                if (!File.Exists(Record))
                    throw new InvalidOperationException($"Service {serviceName} was not found on computer '.'.");
                return File.ReadAllText(Record).Trim();
            }
        }

        public ServiceControllerStatus Status =>
            RunningProcessId(ProgramPath) > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;

        public void Start()
        {
            string program = ProgramPath;
            if (RunningProcessId(program) > 0)
                throw new InvalidOperationException($"Cannot start service {serviceName} on computer '.': it is already running.");

            var info = new ProcessStartInfo("mono", $"\"{program}\"") { UseShellExecute = false };
            info.EnvironmentVariables["STANDIN_SERVICE_NAME"] = serviceName;
            if (info.EnvironmentVariables["MONO_IOMAP"] == null)
                info.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process.Start(info).Dispose();
        }

        public void Stop()
        {
            int pid = RunningProcessId(ProgramPath);
            if (pid <= 0)
                throw new InvalidOperationException($"Cannot stop service {serviceName} on computer '.': it is not running.");
            kill(pid, SIGINT);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (Status != desiredStatus)
            {
                if (watch.Elapsed > timeout)
                    throw new TimeoutException($"Service {serviceName} did not reach {desiredStatus} in {timeout}.");
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The reported process id while that process lives and runs the program, else 0; an ended
        /// process (with an empty command line as a zombie) or a reused id counts as stopped.
        /// </summary>
        int RunningProcessId(string program)
        {
            string report = Record + ".running";
            if (!File.Exists(report) || !int.TryParse(File.ReadAllText(report), out int pid))
                return 0;
            string cmdline = $"/proc/{pid}/cmdline";
            return File.Exists(cmdline) && File.ReadAllText(cmdline).Contains(program) ? pid : 0;
        }

        public void Dispose()
        {
        }
    }
}
