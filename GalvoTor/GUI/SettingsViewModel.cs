/*
 * Backs the settings window. The static constructor fixes the configuration file path and builds
 * the icon. Init must run before the window is used: it registers the OK binding, builds the
 * display lists of devices and messages, loads the configuration and its cultures, and reads the
 * USB selective suspend state. When OK is pressed, the chosen language is saved if it changed, the
 * USB state is written back, and Close is raised.
 */
namespace ValbeLia.GalvoTor.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using ValbeLia.GalvoTor.Framework;
    using Properties;

    /// <summary>
    /// Ok ViewModel.
    /// </summary>
    public class SettingsViewModel : ViewModel
    {
        #region Static Fields

        public static readonly RoutedUICommand OkCommand = new RoutedUICommand(Resources.OkPhrase, "Ok", typeof(SettingsViewModel));
        /// <summary>
        /// Because this field is static, its value is shared by every instance and survives when a
        /// settings window is closed and a new one opened.
        /// </summary>
        private static bool _autoUpdateDateTime;
        private static readonly string ConfigurationPath;

        #endregion

        #region Fields

        /// <summary>
        /// This stays null until Init loads it. OkExecuted dereferences it, so Init has to come
        /// first.
        /// </summary>
        private ValbeLia.GalvoTor.Settings.Configuration config;
        private readonly ObservableCollection<CultureInfo> supportedCultures = new ObservableCollection<CultureInfo>();
        /// <summary>
        /// Holds the raw integer from PowerProfileUtil. Zero is shown as unchecked and any other
        /// value as checked.
        /// </summary>
        private int usbSelectiveSuspendState;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="SettingsViewModel"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Multiline code.")]
        static SettingsViewModel()
        {
            // Resolves to the machine-wide application data folder, for example
            // C:\ProgramData\ValbeLia\GalvoTor\Configuration.xml.
            ConfigurationPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                + @"\ValbeLia\GalvoTor\Configuration.xml";

            var bmp = Resources.IXTADOR_Icon_Satellite;
            var memory = new MemoryStream();
            bmp.Save(memory);
            WindowIcon = BitmapFrame.Create(memory);
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Closing event.
        /// </summary>
        public event Action Close;

        #endregion Events

        #region Methods

        /// <summary>
        /// deviceWithFirmwareVersion must not be null, because Count is read from it. messages may
        /// be null, which leaves Messages empty.
        /// </summary>
        public void Init(List<Tuple<int, string, string>> deviceWithFirmwareVersion, IEnumerable<string> messages)
        {
            this.RegisterClassCommandBinding(typeof(SettingsViewModel), OkCommand, this.OkExecuted);

            // Build list of connected devices
            this.ConnectedDevices = new List<string>();
            if (deviceWithFirmwareVersion.Count > 0)
                foreach (var connectedDevice in deviceWithFirmwareVersion)
                {
                    // A code from 1 to 6 is turned into a name by ToInstrumentString; any other
                    // code uses Item3 as the name. For example, (0, "1.2", "Probe") becomes "Probe
                    // Version 1.2", with two spaces before "Version".
                    if (connectedDevice.Item1 > 0 && connectedDevice.Item1 < 7)
                    {
                        this.ConnectedDevices.Add(ValbeLia.PublicInterface.IxtadorInstrumentConstants.ToInstrumentString(connectedDevice.Item1) + "  Version " + connectedDevice.Item2);
                    }
                    else
                    {
                        this.ConnectedDevices.Add(connectedDevice.Item3 + "  Version " + connectedDevice.Item2);
                    }
                }

            // Create message list
            this.Messages = new List<string>();
            if (messages != null)
                foreach (var logMessage in messages)
                {
                    this.Messages.Add(logMessage);
                }

            // This is set once here. HasMessages is a plain auto-property, so later changes raise
            // no notification.
            this.HasMessages = this.Messages.Any();

            this.config = ValbeLia.GalvoTor.Settings.Configuration.Load(ConfigurationPath);
            foreach (var culture in this.config.SupportedCultures)
            {
                // Passing false for useUserOverride means each culture uses its default settings
                // rather than the user's overrides. A name the system doesn't know makes the
                // CultureInfo constructor throw.
                this.supportedCultures.Add(new CultureInfo(culture, false));
            }

            // This starts as the saved language. SettingsWindow.OnLoaded later matches it against
            // Cultures to select the combo box item.
            this.CurrentLanguage = this.config.Language;

            this.usbSelectiveSuspendState = ValbeLia.ObdeVo.Util.PowerProfileUtil.UsbSelectiveSuspendState;
            // Any nonzero state shows as checked. For example, both 1 and 2 give true.
            this.UsbSuspendStateBinding = this.usbSelectiveSuspendState != 0;
        }

        public List<string> Messages { get; private set; }

        public bool HasMessages { get; set; }

        public List<string> ConnectedDevices { get; private set; }

        /// <summary>
        /// Gets the window icon.
        /// </summary>
        public static BitmapFrame WindowIcon { get; private set; }

        public bool AutoUpdateDateTime
        {
            get { return _autoUpdateDateTime; }
            set
            {
                // No notification is raised when the value doesn't change.
                if (_autoUpdateDateTime == value)
                {
                    return;
                }

                _autoUpdateDateTime = value;
                this.OnPropertyChanged(nameof(this.AutoUpdateDateTime));
            }
        }

        /// <summary>
        /// Gets the usb selective suspend state.
        /// </summary>
        public int UsbSelectiveSuspendState
        {
            get { return this.usbSelectiveSuspendState; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [USB suspend state binding].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [USB suspend state binding]; otherwise, <c>false</c>.
        /// </value>
        public bool UsbSuspendStateBinding { get; set; }

        /// <summary>
        /// Gets the cultures.
        /// </summary>
        public ObservableCollection<CultureInfo> Cultures
        {
            get { return this.supportedCultures; }
        }

        /// <summary>
        /// Gets or sets the current culture.
        /// </summary>
        public string CurrentLanguage { get; set; }

        /// <summary>
        /// Gets or sets the status of the device manager service
        /// </summary>
        public string DeviceManagerServiceStatus { get; set; }

        /// <summary>
        /// Gets or sets the status of the device service
        /// </summary>
        public string DeviceServiceStatus { get; set; }

        /// <summary>
        /// Called when [ok executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Check for new language selection.
            if (!this.config.Language.Equals(this.CurrentLanguage))
            {
                // The configuration is written only when the selected language differs by string
                // equality, which is ordinal and case-sensitive.
                this.config.Language = this.CurrentLanguage;
                this.config.Save();

                // This only informs the user. Nothing here changes the culture of the running UI.
                System.Windows.Forms.MessageBox.Show(Resources.LanguageRestartPhrase, Resources.LanguageRestartTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }

            // The state is written on every OK, even if nothing changed. An original value of 2
            // that is left checked is written back as 1.
            ValbeLia.ObdeVo.Util.PowerProfileUtil.UsbSelectiveSuspendState = this.UsbSuspendStateBinding ? 1 : 0;

            // Close is raised only after both settings have been saved.
            this.Close?.Invoke();
        }

        #endregion
    }
}
