namespace ValbeLia.GalvoTor.GUI
{
    using System;
    using System.Reflection;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using Properties;

    /// <summary>
    /// ViewModel for AboutWindow.
    /// </summary>
    public class AboutViewModel : Framework.ViewModel
    {
        #region Static Fields

        public static readonly RoutedUICommand OkCommand = new RoutedUICommand(Resources.OkPhrase, "Ok", typeof(AboutViewModel));
        /// <summary>
        /// Taken from the executing assembly's AssemblyCopyrightAttribute when the type is
        /// initialized, and never changed afterwards.
        /// </summary>
        private static readonly string CopyRightString;
        private static readonly string VersionString;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="AboutViewModel"/> class.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Multiline code.")]
        static AboutViewModel()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var copyRight = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            // Indexing [0] requires the assembly to carry an AssemblyCopyrightAttribute. If it has
            // none, this line throws and type initialization fails.
            CopyRightString = ((AssemblyCopyrightAttribute)copyRight[0]).Copyright;

            var version = assembly.GetName().Version;
            // Only the first three version parts appear before the parenthesis, and Revision is
            // shown as the build number.
            VersionString = $"{version.Major}.{version.Minor}.{version.Build} (Build {version.Revision})";

            var bmp = Properties.Resources.IXTADOR_Icon_Satellite;
            var memory = new System.IO.MemoryStream();
            // The icon resource is written into a memory stream, and BitmapFrame decodes it from
            // there into a WPF image source.
            bmp.Save(memory);
            WindowIcon = BitmapFrame.Create(memory);
        }

        public AboutViewModel()
        {
            this.RegisterClassCommandBinding(typeof(AboutViewModel), OkCommand, this.OkExecuted);
        }

        #endregion Constructors

        #region Events and Delegates

        /// <summary>
        /// Close event.
        /// </summary>
        public event Action Close;

        #endregion Events and Delegates

        #region Properties

        public static string VersionPhrase
        {
            // Joins the localized resource prefix to the cached version text with ": ", so it
            // yields "<prefix>: 2.3.1 (Build 45)".
            get { return Resources.VersionPhrase + ": " + VersionString; }
        }

        public static string CopyRightPhrase
        {
            get { return CopyRightString; }
        }

        /// <summary>
        /// Gets the window icon.
        /// </summary>
        public static BitmapFrame WindowIcon { get; private set; }

        #endregion Properties

        /// <summary>
        /// Called when [ok executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close?.Invoke();
        }
    }
}
