/*
 * Backs the log files window: OK raises Close, Save asks for a zip file path and Email needs no
 * path, and both then hand the work to InstrumentInterfaceService on a thread-pool task. While
 * that task runs, AreButtonsEnabled is false and IsProgressBarVisible is true. A finally block
 * restores both whether the service call succeeds or throws. Exceptions from the service are
 * logged as warnings and go no further. The two observable setters raise PropertyChanged only when
 * the value actually changes.
 */
namespace ValbeLia.GalvoTor.GUI
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using ValbeLia.GalvoTor.Framework;
    using ValbeLia.GalvoTor.PublicInterface;
    using NLog;
    using Properties;

    /// <summary>
    /// ViewModel for LogFilesWindow.
    /// </summary>
    public class LogFilesViewModel : ViewModel
    {
        #region Fields

        public static readonly RoutedUICommand OkCommand = new RoutedUICommand(Resources.OkPhrase, "Ok", typeof(LogFilesViewModel));
        public static readonly RoutedUICommand EmailLogsCommand = new RoutedUICommand(Resources.EmailLogsPhrase, "Email", typeof(LogFilesViewModel));
        public static readonly RoutedUICommand SaveLogsCommand = new RoutedUICommand(Resources.SaveLogsPhrase, "Save", typeof(LogFilesViewModel));
        /// <summary>
        /// Starts out true, so the buttons can be used until a save or an email run begins.
        /// </summary>
        private bool areButtonsEnabled = true;
        /// <summary>
        /// Starts out false, so the progress bar stays hidden until a run begins.
        /// </summary>
        private bool isProgressBarVisible = false;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="LogFilesViewModel"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Multiline code.")]
        static LogFilesViewModel()
        {
            // Built once per process in the static constructor, so every instance shares the same
            // icon frame.
            var bmp = Resources.IXTADOR_Icon_Satellite;
            var memory = new MemoryStream();
            bmp.Save(memory);
            WindowIcon = BitmapFrame.Create(memory);
        }

        public LogFilesViewModel()
        {
            this.RegisterClassCommandBinding(typeof(LogFilesViewModel), OkCommand, this.OkExecuted);
            this.RegisterClassCommandBinding(typeof(LogFilesViewModel), EmailLogsCommand, this.EmailLogsExecuted);
            this.RegisterClassCommandBinding(typeof(LogFilesViewModel), SaveLogsCommand, this.SaveLogsExecuted);
        }

        #endregion Constructors

        #region Events and Delegates

        /// <summary>
        /// Close event.
        /// </summary>
        public event Action Close;

        #endregion Events and Delegates

        #region Properties

        /// <summary>
        /// Gets the window icon.
        /// </summary>
        public static BitmapFrame WindowIcon { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the progress bar is visible.
        /// </summary>
        public bool IsProgressBarVisible
        {
            get { return this.isProgressBarVisible; }
            set
            {
                // Setting the current value again does nothing, so bindings see no redundant
                // notification.
                if (value == this.isProgressBarVisible)
                {
                    return;
                }

                this.isProgressBarVisible = value;
                this.OnPropertyChanged(nameof(this.IsProgressBarVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the checkbox include device files is checked.
        /// </summary>
        public bool IsIncludeDeviceFilesChecked { get; set; }

        public bool AreButtonsEnabled
        {
            get { return this.areButtonsEnabled; }
            set
            {
                // Same guard as IsProgressBarVisible: a notification is raised only on a real
                // change.
                if (value == this.areButtonsEnabled)
                {
                    return;
                }

                this.areButtonsEnabled = value;
                this.OnPropertyChanged(nameof(this.AreButtonsEnabled));
            }
        }

        #endregion Properties

        /// <summary>
        /// Execute the OK command.
        /// </summary>
        /// <param name="sender">Sender of the Click Event.</param>
        /// <param name="e">Parameters passed in the Click Event.</param>
        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close?.Invoke();
        }

        /// <summary>
        /// Execute the SaveLogs command.
        /// </summary>
        /// <param name="sender">Sender of the Click Event.</param>
        /// <param name="e">Parameters passed in the Click Event.</param>
        private void SaveLogsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // This name is pre-filled in the dialog, and the user can overwrite it.
            var filename = "GalvoTor Logs";
            Log.Info("SaveLogsCommandExecute");

            using (var dlg = new System.Windows.Forms.SaveFileDialog())
            {
                dlg.RestoreDirectory = true;
                dlg.FileName = filename;
                // With DefaultExt set to "zip", a name typed without an extension gets ".zip"
                // added by the dialog.
                dlg.DefaultExt = "zip";
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                // If the user cancels, the method ends here and no state changes.
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filename = dlg.FileName;
                    // Buttons are turned off and the progress bar is shown before the task starts.
                    // The finally block inside the task turns them back.
                    this.AreButtonsEnabled = false;
                    this.IsProgressBarVisible = true;
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            // IsIncludeDeviceFilesChecked is read on the worker thread at the
                            // moment the call runs, not at the moment the command fired.
                            InstrumentInterfaceService.SaveLogs(filename, this.IsIncludeDeviceFilesChecked);
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged and dropped; nothing here tells the user
                            // that the save failed.
                            Log.Warn(ex, "Exception caught in SaveLogsCommandExecute.");
                        }
                        finally
                        {
                            this.IsProgressBarVisible = false;
                            this.AreButtonsEnabled = true;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Execute the EmailLogs command.
        /// </summary>
        /// <param name="sender">Sender of the Click Event.</param>
        /// <param name="e">Parameters passed in the Click Event.</param>
        private void EmailLogsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Follows the same pattern as SaveLogsExecuted, but shows no dialog and gives the
            // service only the device-files flag.
            Log.Info("EmailLogsCommandExecute");

            this.AreButtonsEnabled = false;
            this.IsProgressBarVisible = true;
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    InstrumentInterfaceService.EmailLogs(this.IsIncludeDeviceFilesChecked);
                }
                catch (Exception ex)
                {
                    // A failure is only logged, and the finally block still re-enables the
                    // buttons.
                    Log.Warn(ex, "Exception caught in EmailLogsCommandExecute.");
                }
                finally
                {
                    this.IsProgressBarVisible = false;
                    this.AreButtonsEnabled = true;
                }
            });
        }
    }
}
