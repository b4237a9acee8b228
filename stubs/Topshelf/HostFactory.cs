// Stand-in for Topshelf and Topshelf.NLog, the Windows service host, which the package registry
// does not serve. It is a console host with only the members CylaRo and DalmeTec call.
// Host.Run() acts on the program's command line:
//   (none)     runs the service in the console until SIGINT (Control-C), see Hosts.ConsoleRunHost;
//              started by the System.ServiceProcess stand-in, it reports when the service runs.
//   install    writes the install record read by the System.ServiceProcess stand-in.
//   uninstall  removes that record.
// Install record: a file named after the service name (SetServiceName) whose one line is the
// program's full path, in the folder named by the environment variable STANDIN_SERVICES_DIR, or
// else in <CommonApplicationData>/StandInServices (/usr/share/StandInServices under Mono).
using System;
using System.IO;
using System.Linq;
using NLog;
using Topshelf.Hosts;
using Topshelf.Logging;

namespace Topshelf
{
    public static class HostFactory
    {
        public static Host New(Action<HostConfigurator> configureCallback)
        {
            var configurator = new HostConfigurator();
            configureCallback(configurator);
            return new Host(configurator);
        }
    }

    public class HostConfigurator
    {
        internal string ServiceName;
        internal Action<Action> RunService;

        public void Service<T>(Action<ServiceConfigurator<T>> configureCallback) where T : class
        {
            var sc = new ServiceConfigurator<T>();
            configureCallback(sc);
            RunService = sc.Run;
        }

        public void SetServiceName(string name) => ServiceName = name;
        public void SetDisplayName(string name) { }
        public void SetDescription(string description) { }

        // Account, start mode, session events and recovery are settings of the Windows service
        // control manager; a console host has none of them.
        public void RunAsLocalSystem() { }
        public void StartAutomatically() { }
        public void EnableSessionChanged() { }
        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configureCallback) => configureCallback(new ServiceRecoveryConfigurator());

        /// <summary>Topshelf.NLog: HostLogger.Get writes through this factory from now on.</summary>
        public void UseNLog(LogFactory factory) => HostLogger.Factory = factory;
    }

    public class ServiceConfigurator<T> where T : class
    {
        Func<T> factory;
        Action<T> started, stopped;

        public void ConstructUsing(Func<T> serviceFactory) => factory = serviceFactory;
        public void WhenStarted(Action<T> callback) => started = callback;
        public void WhenStopped(Action<T> callback) => stopped = callback;

        // A console host gets no Windows session changes.
        public void WhenSessionChanged(Action<T, HostControl, SessionChangedArguments> callback) { }

        /// <summary>Builds the service, starts it, waits for the stop request, and stops it.</summary>
        internal void Run(Action waitForStop)
        {
            T service = factory();
            started(service);
            waitForStop();
            stopped(service);
        }
    }

    public class ServiceRecoveryConfigurator
    {
        public void OnCrashOnly() { }
        public void RestartService(int delayInMinutes) { }
        public void SetResetPeriod(int days) { }
    }

    public class Host
    {
        readonly HostConfigurator configurator;

        internal Host(HostConfigurator configurator) { this.configurator = configurator; }

        public TopshelfExitCode Run()
        {
            string command = Environment.GetCommandLineArgs().Skip(1).FirstOrDefault();
            switch (command)
            {
                case null:
                    return new ConsoleRunHost(configurator).Run();
                case "install":
                case "uninstall":
                    return new InstallHost(configurator.ServiceName, command == "install").Run();
                default:
                    Console.WriteLine($"Unknown command: {command}. Use install, uninstall or no argument.");
                    return TopshelfExitCode.AbnormalExit;
            }
        }
    }

    public enum TopshelfExitCode
    {
        Ok = 0,
        AbnormalExit = 1067,
    }

    public interface HostControl
    {
    }

    public interface SessionChangedArguments
    {
        SessionChangeReasonCode ReasonCode { get; }
    }

    public enum SessionChangeReasonCode
    {
        ConsoleConnect = 1,
        ConsoleDisconnect = 2,
        RemoteConnect = 3,
        RemoteDisconnect = 4,
        SessionLogon = 5,
        SessionLogoff = 6,
        SessionLock = 7,
        SessionUnlock = 8,
        SessionRemoteControl = 9,
    }
}
