/*
 * Runs DeviceServiceManager as an automatically started Windows service under LocalSystem, with
 * restarts after crashes. Main builds the Topshelf host, wiring NLog to a size-rolled file under
 * the common application data folder. It then runs the host and turns the result into the process
 * exit code.
 */
using Topshelf;
using Topshelf.Logging;
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Configuration;
using System.IO;

namespace DalmeTec
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal static class Program
    {
        // ReSharper disable once NotAccessedField.Local
        private static LogWriter Log;
        private const string CompanyFolderName = "ValbeLia";
        private const string ServiceName = "IXTADOR Device Service Manager";

        private static readonly string ProgramDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private static readonly string LogFilePath = Path.Combine(ProgramDataFolder, CompanyFolderName, "IXTADOR Instrument Service", "Logs");
        /// <summary>
        /// A private NLog factory rather than the global LogManager, so the configuration set in
        /// Main applies only to loggers created through it.
        /// </summary>
        private static readonly LogFactory LogFactory = new LogFactory();

        // ReSharper disable once UnusedVariable
        private const string StandardLayout =
			"${longdate} " +
			"${pad:padding=-20:fixedlength=true:alignmentOnTruncation=right:${logger}} " +
			"[${pad:padding=3:${threadid}}] " +
			"${pad:padding=-5:${level:uppercase=true}} " +
			"- ${message} ${exception:format=toString,Data:maxInnerExceptionLevel=10}";

        private static void Main(string[] args)
        {
            Host host = HostFactory.New(x =>                                 
            {
                x.Service<DeviceServiceManager>(sc =>            
                {
                    sc.ConstructUsing(() => new DeviceServiceManager());

                    sc.WhenStarted(s => s.Start());              
                    sc.WhenStopped(s => s.Stop());               
                });
                x.RunAsLocalSystem();                            

                x.StartAutomatically();

                x.SetDisplayName(ServiceName);
                x.SetDescription(ServiceName);
                x.SetServiceName(ServiceName);

                //  NLog documentation: https://github.com/NLog/NLog/wiki
                LogFactory.Configuration = ConfigureLogging(LogFilePath, "DalmeTec.log", StandardLayout, LogLevel.Debug);          // Debug or higher
                // The configuration is assigned before UseNLog, so HostLogger writers, including
                // the one DeviceServiceManager fetches, write to the file target from the start.
                x.UseNLog(LogFactory);

                x.EnableSessionChanged();

                //  In case of crash, restart the service
                x.EnableServiceRecovery(rc =>
                {
                    // Crash-only recovery: Windows restarts immediately after the first failure,
                    // after one minute on the second, and after five minutes on later ones,
                    // resetting the failure count after one day.
                    rc.OnCrashOnly();
                    rc.RestartService(0);
                    rc.RestartService(1);
                    rc.RestartService(5);
                    rc.SetResetPeriod(1);
                });
            });

            Log = HostLogger.Get(nameof(Program));
            Log.Info("---------------------------------");
            Log.Info("The IXTADOR Device Service Manager Is Starting Up...");

            int rc;
            try
            {
                Console.WriteLine("The IXTADOR Device Service Manager Is Starting Up...");
                Console.WriteLine("Press Control-C to exit");
                TopshelfExitCode exitCode = host.Run();
                // TopshelfExitCode is int-backed, so GetTypeCode yields Int32 and the conversion
                // gives its numeric value; for example, Ok becomes 0.
                rc = (int) Convert.ChangeType(exitCode, exitCode.GetTypeCode());
            }
            catch (Exception ex)
            {
                Log.Error("The IXTADOR Device Service Manager terminated abnormally", ex);
                // An exception escaping Run is logged and reported as AbnormalExit instead of
                // crashing the process.
                rc = (int) TopshelfExitCode.AbnormalExit;
            }

            Environment.ExitCode = rc;
        }

        /// <summary>
        /// Builds one file target at logDirectory\logFileName. Above 500000 bytes the file is moved
        /// to a numbered archive, keeping at most 10 archives. Levels minLogLevel through Fatal are
        /// routed to it, so Debug from Main drops only Trace.
        /// </summary>
        private static LoggingConfiguration ConfigureLogging(string logDirectory, string logFileName, string layout, LogLevel minLogLevel)
        {
            LoggingConfiguration loggingConfiguration = new LoggingConfiguration();

            // Target where to log to: File
            var fileTarget = new FileTarget()
            {
                Name = logFileName,
                FileName = logDirectory + @"\" + logFileName,
                ArchiveAboveSize = 500000,
                ArchiveNumbering = ArchiveNumberingMode.Rolling,
                MaxArchiveFiles = 10,
                Layout = layout
            };

            // Rules for mapping loggers to targets ** Important first
            loggingConfiguration.AddRule(minLogLevel, LogLevel.Fatal, fileTarget);

            return loggingConfiguration;
        }
    }
}
