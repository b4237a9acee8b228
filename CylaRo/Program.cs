/*
 * Runs CylaRo as an auto-starting Windows service that uses Topshelf for hosting and NLog for
 * logging. Main configures the host, including file logging, session-change notification and crash
 * recovery. It then logs the current user, the OS, and the file versions of the DLLs beside the
 * executable. Next it loads Configuration and blocks in host.Run until the service stops.
 * SessionChanged keeps SessionUser up to date as users log on, unlock or log off, and it raises
 * SessionLogoff on logoff.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;

using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

using Topshelf;
using Topshelf.Logging;

namespace CylaRo
{
    static class Program
    {
        static LogWriter Log;

        const string CompanyFolderName = "ValbeLia";
        const string CylaRoName = "CylaRo";
        const string LogFolder = @"IXTADOR Instrument Service\Logs";
        /// <summary>
        /// Each log line starts with the date. The logger name is left-aligned and padded to 20
        /// characters; longer names are cut from the left, so their right end is kept. The thread
        /// id is padded to 3 characters and the upper-case level to 5. After the message comes the
        /// exception, with its Data and up to 10 inner exceptions.
        /// </summary>
        const string StandardLayout =
            "${longdate} " +
            "${pad:padding=-20:fixedlength=true:alignmentOnTruncation=right:${logger}} " +
            "[${pad:padding=3:${threadid}}] " +
            "${pad:padding=-5:${level:uppercase=true}} - " +
            "${message} " +
            "${exception:format=toString,Data:maxInnerExceptionLevel=10}";

		static readonly string ProgramDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        static readonly string LogFilePath = Path.Combine(ProgramDataFolder, CompanyFolderName, LogFolder);
        static readonly LogFactory LogFactory = LogManager.LogFactory;

        const string ConfigurationPath = @"\Grason-Velritec\IXTADOR Instrument Service\";
        const string ConfigurationFile = "Configuration.xml";
        static string _configurationPath;
		/// <summary>
		/// Raised with an empty string when a session logs off.
		/// </summary>
		public static event Action<string> SessionLogoff;

        internal static Configuration Configuration;

        /// <summary>
        /// Windows Identity of current logged in user
        /// 
        /// </summary>
        internal static string SessionUser { get; private set; }

        static void Main(string[] args)
        {
            var host = HostFactory.New(x =>
            {
                x.Service<DeviceService>(sc =>
                {
                    sc.ConstructUsing(() => new DeviceService());                           
                    sc.WhenSessionChanged(SessionChanged);
                    sc.WhenStarted(s => s.Start());
                    sc.WhenStopped(s => s.Stop());
                });
                x.RunAsLocalSystem();
                x.StartAutomatically();

                x.SetDisplayName(CylaRoName);
                x.SetDescription(CylaRoName);
                x.SetServiceName(CylaRoName);

                // Logging is configured inside the host configurator, before UseNLog hands the
                // factory to Topshelf.
                LogFactory.Configuration = ConfigureLogging(LogFilePath, "CylaRo.log", StandardLayout, LogLevel.Debug);

                x.UseNLog(LogFactory);

                x.EnableSessionChanged();
                // Recovery applies only to crashes. Topshelf restarts the service after 0 minutes,
                // then 1, then 5 on later failures, and the failure count resets after 1 day.
                x.EnableServiceRecovery(rc =>
                {
                    rc.OnCrashOnly();
                    rc.RestartService(0);
                    rc.RestartService(1);
                    rc.RestartService(5);
                    rc.SetResetPeriod(1);
                });
            });

            // The logger is obtained only after HostFactory.New has run the configurator that
            // installed NLog.
            Log = HostLogger.Get("Program");

            Log.Info("---------------------------------");
            Log.Info("The CylaRo Is Starting Up...");
            // This can be null when no interactive user is signed in. SessionUser then stays null
            // until a logon or unlock event.
            SessionUser = GetWindowsIdentity();
            Log.Info($@"Current logged in user is {SessionUser}");

            LogOsNameAndVersion();
            LogAppDlls();

            _configurationPath = $@"{ProgramDataFolder}{ConfigurationPath}{ConfigurationFile}";
            // The configuration is loaded before host.Run, so it is already in place when the
            // service starts.
            Configuration = Configuration.Load(_configurationPath);

            var exitCode = TopshelfExitCode.Ok;
            try
            {
                exitCode = host.Run();
            }
            catch (Exception ex)
            {
                Log.Error("The CylaRo terminated abnormally", ex);
                Environment.ExitCode = (int)TopshelfExitCode.AbnormalExit;
                return;
            }

            // Converts the exit code enum to its underlying integer type, then casts that to int
            // for the process exit code.
            Environment.ExitCode = (int)Convert.ChangeType(exitCode, exitCode.GetTypeCode());
        }

        static void LogOsNameAndVersion()
        {
            var sb = new StringBuilder();
            var searcher = new ManagementObjectSearcher("SELECT Caption, Version FROM Win32_OperatingSystem");
            // If the registry read or the WMI query fails, the catch returns early. Neither the OS
            // line nor the CylaRo version is logged.
            try
            {
                var releaseId = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", @"ReleaseId", @"").ToString();
                foreach (var os in searcher.Get())
                {
                    var version = os["Version"].ToString();
                    var name = os["Caption"].ToString();
                    // One entry is appended for each Win32_OperatingSystem object returned.
                    sb.Append($@"{name}, Version {releaseId} [{version}]");
                }
            }
            catch (Exception ex)
            {
                Log.Debug("LogOsNameAndVersion: " + MethodBase.GetCurrentMethod()?.Name, ex);
                return;
            }
            finally
            {
                searcher.Dispose();
            }

            Log.Info($@"OS: {sb}");

            var fileInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            Log.Info($@".CylaRo Version {fileInfo.FileVersion}");
        }


        static void LogAppDlls()
        {
            var runningPath = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ?? ".");
            try
            {
                if (runningPath != null)
                {
                    var azureDlls = Directory.EnumerateFiles(runningPath, "azure*.dll");
                    var microsoftDlls = Directory.EnumerateFiles(runningPath, "microsoft*.dll");
                    var systemDlls = Directory.EnumerateFiles(runningPath, "system*.dll");
                    // Lists every DLL except those whose names start with azure, microsoft or
                    // system. For example, NLog.dll is kept and System.Xml.dll is dropped. Except
                    // compares full path strings, which works here because all four lists come
                    // from the same folder.
                    var nugetDlls = Directory.EnumerateFiles(runningPath, "*.dll")
                        .Except(azureDlls)
                        .Except(microsoftDlls)
                        .Except(systemDlls)
                        .ToList();

                    Log.Info("*** App dll's ***");
                    foreach (var s in nugetDlls)
                    {
                        var fileInfo = FileVersionInfo.GetVersionInfo(s);
                        Log.Info(@"	" + Path.GetFileName(s) + @"  " + fileInfo.FileVersion);
                    }
                }

                // The closing marker is logged even when runningPath is null and no DLLs were
                // listed.
                Log.Info("*** App dll's ***");
            }
            catch (Exception ex)
            {
                Log.Debug("LogAppDlls: " + MethodBase.GetCurrentMethod()?.Name, ex);
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// return the Windows Identity of gsidevice service.  If the username is @Administrator, it is the Windows Identity that is logged in interactively.  However,
        /// null will result if this is done from the DOS command line ... why that is the case is unknown.  But this means, however, that you can run the command line
        /// Gsidevice.exe and this test will not be done.
        /// </summary>
        /// <returns></returns>
        static string GetWindowsIdentity()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem"))
            using (var results = searcher.Get())
            {
                // Takes the first Win32_ComputerSystem row and returns its UserName value, which
                // may be null.
                return (string)results.Cast<ManagementBaseObject>().First()["UserName"];
            }
        }

        /// <summary>
        /// Capture the UserName in AppEnv for later use
        /// Save the user name globally in SessionUser to enable log messages to use with session 0 (NotInUser) for a system service
        /// Note what happens with SessionStates that are SessionChangeReasonCode values that have values 1,2,3,4, etc.
        /// </summary>
        /// <param name="service"></param>
        /// <param name="hostControl"></param>
        /// <param name="args"></param>
        static void SessionChanged(DeviceService service, HostControl hostControl, SessionChangedArguments args)
            {
            var userName = GetWindowsIdentity();

            // Connect and disconnect events leave SessionUser unchanged. Logon and unlock refresh
            // it from WMI, and logoff clears it after raising SessionLogoff. Any reason code not
            // listed throws ArgumentOutOfRangeException inside the Topshelf callback.
            switch (args.ReasonCode)
                {
                case SessionChangeReasonCode.ConsoleConnect:
                case SessionChangeReasonCode.ConsoleDisconnect:
                case SessionChangeReasonCode.RemoteConnect:
                case SessionChangeReasonCode.RemoteDisconnect:
                    break;
                case SessionChangeReasonCode.SessionLogon:
                    LogSessionChangedArguments(userName, args);
                    SessionUser = userName;
                    break;
                case SessionChangeReasonCode.SessionLogoff:
                    // Logs a fixed text instead of userName because the user has already logged
                    // off.
                    LogSessionChangedArguments($"No Name: User Logged Out", args);
                    SessionLogoff?.Invoke(string.Empty);
                    SessionUser = string.Empty;
                    break;
                case SessionChangeReasonCode.SessionLock:
                    LogSessionChangedArguments(userName, args);
                    break;
                case SessionChangeReasonCode.SessionUnlock:
                    Log.Info($@"Current logged in user is {userName}");
                    LogSessionChangedArguments(userName, args);
                    SessionUser = userName;
                    break;
                case SessionChangeReasonCode.SessionRemoteControl:
                    LogSessionChangedArguments(userName, args);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                }
            }

		static void LogSessionChangedArguments(string name, SessionChangedArguments sessionChangedArguments)
			{
			// A null or empty name is logged as "Identity Unavailable".
			var winName = string.IsNullOrEmpty(name) ? "Identity Unavailable" : name;
			Log.Info($@"{winName}:	SessionChanged().  Reason is {sessionChangedArguments.ReasonCode}.");
			}

		/// <summary>
		/// Builds a single rolling file target. When the log passes 500,000 bytes it is archived
		/// with rolling numbers, and at most 10 archives are kept.
		/// </summary>
		static LoggingConfiguration ConfigureLogging(string logDirectory, string logFileName, string layout, LogLevel minLogLevel)
			{
			var loggingConfiguration = new LoggingConfiguration();
			var logFileTarget = new FileTarget
				{
				Name = logFileName,
				FileName = logDirectory + @"\" + logFileName,
				ArchiveAboveSize = 500 * 1000, // 500k archive
				ArchiveNumbering = ArchiveNumberingMode.Rolling,
				MaxArchiveFiles = 10,
				Layout = layout
				};

			// Logs every level from minLogLevel up to Fatal. Main passes Debug, so only Trace
			// messages are dropped.
			loggingConfiguration.AddRule(minLogLevel, LogLevel.Fatal, logFileTarget);

			return loggingConfiguration;
			}
        }
	}
