namespace ValbeLia.GalvoTor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.ServiceModel;
    using System.Threading;
    using System.Windows;
    using NLog;
    using NLog.Config;
    using NLog.Targets;
    using SyveVan;
    using ValbeLia.GalvoTor.GUI;
    using ValbeLia.GalvoTor.PublicInterface;
    using ValbeLia.Properties;
    using ValbeLia.Source.ValbeLia.GalvoTor.GUI;
    using Configuration = ValbeLia.GalvoTor.Settings.Configuration;
    using NotifyIcon = System.Windows.Forms.NotifyIcon;

    /// <summary>
    /// GalvoTor, the instrument service tray program: its start, its tray menu and its dialogs.
    /// </summary>
    internal static class Program
    {
        #region Fields

        /// <summary>
        /// KillInstrumentService sets this event to make the program exit.
        /// </summary>
        private const string TerminateEventName = @"Global\TerminateInstrumentService";

        /// <summary>
        /// The device service's name, as CylaRo registers it.
        /// </summary>
        private const string CylaRoName = "CylaRo";

        /// <summary>
        /// The configuration file that SettingsViewModel uses.
        /// </summary>
        private static readonly string ConfigurationPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
            + @"\ValbeLia\GalvoTor\Configuration.xml";

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private static Mutex singleInstance;
        private static Application application;
        private static NotifyIcon trayIcon;
        private static InstrumentInterfaceService instrumentInterfaceService;

        private static AboutWindow aboutWindow;
        private static LogFilesWindow logFilesWindow;
        private static RestartView restartView;
        private static SettingsWindow settingsWindow;
        private static DevicePdfSettingsWindow devicePdfSettingsWindow;
        private static ErrorView errorView;

        #endregion

        #region Start

        [STAThread]
        private static void Main()
        {
            singleInstance = new Mutex(true, "ValbeLia.GalvoTor", out var createdNew);
            if (!createdNew)
            {
                return;
            }

            LogManager.Configuration = ConfigureLogging();
            Log.Info("GalvoTor is starting");
            // Configuration.Save writes nothing into a folder that does not exist.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigurationPath));

            // The language is set before any view model is touched: their commands take their
            // texts from the resources when the type is first used.
            var culture = new CultureInfo(Configuration.Load(ConfigurationPath).Language);
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;

            application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            using (var terminate = CreateTerminateEvent())
            {
                ThreadPool.RegisterWaitForSingleObject(terminate, (state, timedOut) => application.Dispatcher.BeginInvoke(new Action(application.Shutdown)), null, Timeout.Infinite, true);

                trayIcon = CreateTrayIcon();
                instrumentInterfaceService = new InstrumentInterfaceService(trayIcon);
                // The first use of DeviceService connects and calls SetInstrumentServiceGuid.
                application.Startup += (sender, e) => RunOnDeviceService(deviceService => { });
                application.Run();

                trayIcon.Dispose();
            }

            singleInstance?.Dispose();
            Log.Info("GalvoTor has stopped");
        }

        /// <summary>
        /// Creates the terminate event. Anyone may open it to set it (Modify) and wait on it
        /// (Synchronize), so KillInstrumentService can set it from any account.
        /// </summary>
        private static EventWaitHandle CreateTerminateEvent()
        {
            var security = new EventWaitHandleSecurity();
            security.AddAccessRule(new EventWaitHandleAccessRule(WindowsIdentity.GetCurrent().User, EventWaitHandleRights.FullControl, AccessControlType.Allow));
            security.AddAccessRule(new EventWaitHandleAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize, AccessControlType.Allow));
            try
            {
                return new EventWaitHandle(false, EventResetMode.ManualReset, TerminateEventName, out _, security);
            }
            catch (UnauthorizedAccessException)
            {
                // Another user's GalvoTor made the event: open it only to wait on it.
                return EventWaitHandle.OpenExisting(TerminateEventName, EventWaitHandleRights.Synchronize);
            }
        }

        private static NotifyIcon CreateTrayIcon()
        {
            var menu = new System.Windows.Forms.ContextMenuStrip();
            menu.Items.Add(Resources.SettingsPhrase, null, (sender, e) => ShowSettings());
            menu.Items.Add(Resources.DevicePdfSettings, null, (sender, e) => ShowDevicePdfSettings());
            menu.Items.Add(Resources.LogFilesPhrase, null, (sender, e) => ShowLogFiles());
            menu.Items.Add(Resources.StartDeviceService, null, (sender, e) => ControlDeviceService(true));
            menu.Items.Add(Resources.StopDeviceService, null, (sender, e) => ControlDeviceService(false));
            menu.Items.Add(Resources.RestartPhrase, null, (sender, e) => ShowRestart());
            menu.Items.Add(Resources.AboutPhrase, null, (sender, e) => ShowAbout());

            return new NotifyIcon { Icon = Resources.IXTADOR_Icon_Satellite, ContextMenuStrip = menu, Visible = true };
        }

        /// <summary>
        /// Logs to GalvoTor.log beside the device services' logs, so the saved logs include it.
        /// </summary>
        private static LoggingConfiguration ConfigureLogging()
        {
            var fileTarget = new FileTarget
            {
                Name = "GalvoTor.log",
                FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "IXTADOR Instrument Service", "Logs", "GalvoTor.log"),
                ArchiveAboveSize = 500000,
                ArchiveNumbering = ArchiveNumberingMode.Rolling,
                MaxArchiveFiles = 10,
                Layout = "${longdate} ${logger} [${threadid}] ${level:uppercase=true} - ${message} ${exception:format=toString}"
            };

            var configuration = new LoggingConfiguration();
            configuration.AddRule(LogLevel.Debug, LogLevel.Fatal, fileTarget);
            return configuration;
        }

        #endregion

        #region Dialogs

        private static void ShowAbout()
        {
            if (aboutWindow != null)
            {
                aboutWindow.RequestBringToFront();
                return;
            }

            var viewModel = new AboutViewModel();
            aboutWindow = new AboutWindow { DataContext = viewModel, Icon = AboutViewModel.WindowIcon };
            viewModel.Close += aboutWindow.Close;
            aboutWindow.Closed += (sender, e) => aboutWindow = null;
            aboutWindow.Show();
        }

        /// <summary>
        /// Save and E-mail run in the view model, through InstrumentInterfaceService.
        /// </summary>
        private static void ShowLogFiles()
        {
            if (logFilesWindow != null)
            {
                logFilesWindow.RequestBringToFront();
                return;
            }

            var viewModel = new LogFilesViewModel();
            logFilesWindow = new LogFilesWindow { DataContext = viewModel, Icon = LogFilesViewModel.WindowIcon };
            viewModel.Close += logFilesWindow.Close;
            logFilesWindow.Closed += (sender, e) => logFilesWindow = null;
            logFilesWindow.Show();
        }

        private static void ShowRestart()
        {
            if (restartView != null)
            {
                restartView.RequestBringToFront();
                return;
            }

            var viewModel = new RestartViewModel();
            restartView = new RestartView { DataContext = viewModel, Icon = RestartViewModel.WindowIcon };
            viewModel.Yes += Restart;
            viewModel.No += restartView.Close;
            restartView.Closed += (sender, e) => restartView = null;
            restartView.Show();
        }

        /// <summary>
        /// Starts a new GalvoTor and ends this one. The single instance mutex is closed first, so
        /// the new one can take it.
        /// </summary>
        private static void Restart()
        {
            Log.Info("GalvoTor restarts");
            singleInstance.Dispose();
            singleInstance = null;
            Process.Start(Assembly.GetEntryAssembly().Location);
            application.Shutdown();
        }

        private static void ShowSettings()
        {
            if (settingsWindow != null)
            {
                settingsWindow.RequestBringToFront();
                return;
            }

            var deviceIds = new List<int>();
            var devices = new List<Tuple<int, string, string>>();
            var messages = new List<string>();
            try
            {
                var deviceService = instrumentInterfaceService.DeviceService;
                deviceIds = deviceService.GetConnectedInstrumentIds();
                foreach (var deviceId in deviceIds)
                {
                    devices.Add(Tuple.Create(deviceId, deviceService.GetInstrumentFirmwareVersion(deviceId).ToString(), deviceService.GetDeviceDetails(deviceId)?.ProductName));
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "The device service can't be reached");
                messages.Add(Resources.DeviceServiceRegistrationError);
            }

            if (devices.Count == 0)
            {
                messages.Add(Resources.NoDevicesConnectedPhrase);
            }

            // The date and time update is kept in the configuration, so a restart does not turn it off.
            var viewModel = new SettingsViewModel { AutoUpdateDateTime = Configuration.Load(ConfigurationPath).AutoUpdateDateTime };
            viewModel.Init(devices, messages);
            settingsWindow = new SettingsWindow { DataContext = viewModel, Icon = SettingsViewModel.WindowIcon };
            viewModel.Close += () =>
            {
                var config = Configuration.Load(ConfigurationPath);
                config.AutoUpdateDateTime = viewModel.AutoUpdateDateTime;
                config.Save();
                RunOnDeviceService(deviceService => deviceIds.ForEach(deviceId => deviceService.UpdateDateTime(deviceId, viewModel.AutoUpdateDateTime)));
                settingsWindow.Close();
            };
            settingsWindow.Closed += (sender, e) => settingsWindow = null;
            settingsWindow.Show();
        }

        /// <summary>
        /// The folder is kept in the configuration and sent to every device the device service
        /// knows.
        /// </summary>
        private static void ShowDevicePdfSettings()
        {
            if (devicePdfSettingsWindow != null)
            {
                devicePdfSettingsWindow.RequestBringToFront();
                return;
            }

            var viewModel = new DevicePdfSettingsViewModel { DevicePdfSettingsFolder = Configuration.Load(ConfigurationPath).DevicePdfSettingsFolder };
            devicePdfSettingsWindow = new DevicePdfSettingsWindow { DataContext = viewModel, Icon = DevicePdfSettingsViewModel.WindowIcon };
            viewModel.Save += () =>
            {
                var config = Configuration.Load(ConfigurationPath);
                config.DevicePdfSettingsFolder = viewModel.DevicePdfSettingsFolder;
                config.Save();
                RunOnDeviceService(deviceService => deviceService.GetKnownDevices().ForEach(deviceId => deviceService.UpdateDevicePdfSettingsFolder(deviceId, viewModel.DevicePdfSettingsFolder)));
            };
            viewModel.Cancel += devicePdfSettingsWindow.Close;
            devicePdfSettingsWindow.Closed += (sender, e) => devicePdfSettingsWindow = null;
            devicePdfSettingsWindow.Show();
        }

        private static void ShowError(List<string> messages)
        {
            if (errorView != null)
            {
                errorView.RequestBringToFront();
                return;
            }

            var viewModel = new ErrorViewModel(messages);
            errorView = new ErrorView { DataContext = viewModel, Icon = ErrorViewModel.WindowIcon };
            viewModel.Close += errorView.Close;
            errorView.Closed += (sender, e) => errorView = null;
            errorView.Show();
        }

        #endregion

        #region Services

        /// <summary>
        /// Asks the device service manager to start or stop the device service, then shows the
        /// device service's status.
        /// </summary>
        private static void ControlDeviceService(bool start)
        {
            try
            {
                var factory = new ChannelFactory<IDeviceServiceManager>(new NetNamedPipeBinding("BindingSettings"),
                    SharedStrings.BaseAddress + "/" + SharedStrings.DeviceManagerEndpoint);
                var manager = factory.CreateChannel();
                if (start)
                {
                    manager.StartDeviceService();
                }
                else
                {
                    manager.StopDeviceService();
                }

                factory.Close();
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "The device service manager can't be reached");
                ShowError(new List<string> { ex.Message });
                return;
            }

            new ServiceStatusView(CylaRoName).Show();
        }

        /// <summary>
        /// Runs the action on the device service; when it can't be reached, the error dialog
        /// tells so.
        /// </summary>
        private static void RunOnDeviceService(Action<IDeviceService> action)
        {
            try
            {
                action(instrumentInterfaceService.DeviceService);
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "The device service can't be reached");
                ShowError(new List<string> { Resources.DeviceServiceRegistrationError });
            }
        }

        #endregion
    }
}
