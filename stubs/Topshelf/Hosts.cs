// Part of the Topshelf stand-in (see HostFactory.cs): the console run host and the install host.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Topshelf.Hosts
{
    public class ConsoleRunHost
    {
        readonly HostConfigurator configurator;

        public ConsoleRunHost(HostConfigurator configurator) { this.configurator = configurator; }

        public TopshelfExitCode Run()
        {
            // Started by the System.ServiceProcess stand-in, the host reports the service running
            // next to its install record, as "<name>.running" holding this process id, from the
            // end of WhenStarted until WhenStopped has run.
            string serviceName = Environment.GetEnvironmentVariable("STANDIN_SERVICE_NAME");
            string report = serviceName == null ? null : Path.Combine(InstallHost.RecordFolder, serviceName + ".running");
            configurator.RunService(() =>
            {
                WaitHandle stop = StopRequest();
                if (report != null)
                    File.WriteAllText(report, Process.GetCurrentProcess().Id.ToString());
                Console.WriteLine($"The {configurator.ServiceName} service is now running, press Control+C to exit.");
                stop.WaitOne();
                Console.WriteLine("Control+C detected, attempting to stop service.");
            });
            if (report != null)
                File.Delete(report);
            return TopshelfExitCode.Ok;
        }

        /// <summary>
        /// Signalled on SIGINT. Under Mono, Console.CancelKeyPress fires only with a terminal, so
        /// Mono.Posix's UnixSignal (a WaitHandle) is used there, which also works for a process
        /// started without one, as the System.ServiceProcess stand-in starts it.
        /// </summary>
        static WaitHandle StopRequest()
        {
            const string posix = ", Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";
            Type unixSignal = Type.GetType("Mono.Runtime") != null ? Type.GetType("Mono.Unix.UnixSignal" + posix) : null;
            if (unixSignal != null)
            {
                object sigint = Enum.Parse(Type.GetType("Mono.Unix.Native.Signum" + posix, true), "SIGINT");
                return (WaitHandle)Activator.CreateInstance(unixSignal, sigint);
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            return stop;
        }
    }

    public class InstallHost
    {
        /// <summary>Folder of the install records, shared with the System.ServiceProcess stand-in.</summary>
        public static string RecordFolder =>
            Environment.GetEnvironmentVariable("STANDIN_SERVICES_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "StandInServices");

        readonly string serviceName;
        readonly bool install;

        public InstallHost(string serviceName, bool install)
        {
            this.serviceName = serviceName;
            this.install = install;
        }

        public TopshelfExitCode Run()
        {
            string record = Path.Combine(RecordFolder, serviceName);
            if (install)
            {
                Directory.CreateDirectory(RecordFolder);
                File.WriteAllText(record, System.Reflection.Assembly.GetEntryAssembly().Location);
                Console.WriteLine($"The {serviceName} service was installed: {record}");
            }
            else
            {
                File.Delete(record);
                Console.WriteLine($"The {serviceName} service was uninstalled.");
            }
            return TopshelfExitCode.Ok;
        }
    }
}
