namespace ValbeLia.GalvoTor.GUI
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using ValbeLia.GalvoTor.Framework;
    using Properties;

    /// <summary>
    /// ViewModel for RestartView.
    /// </summary>
    public class RestartViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Captions for the restart prompt's buttons come from localized resource phrases.
        /// </summary>
        public static readonly RoutedUICommand YesCommand = new RoutedUICommand(Resources.YesPhrase, "Yes", typeof(RestartViewModel));
        public static readonly RoutedUICommand NoCommand = new RoutedUICommand(Resources.NoPhrase, "No", typeof(RestartViewModel));

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="RestartViewModel"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Multiline code.")]
        static RestartViewModel()
        {
            // Same icon conversion as the other dialogs, done once in the static constructor.
            var bmp = Resources.IXTADOR_Icon_Satellite;
            var memory = new MemoryStream();
            bmp.Save(memory);
            WindowIcon = BitmapFrame.Create(memory);
        }

        public RestartViewModel()
        {
            // Yes and No only raise events; the window owner decides what restarting means and
            // closes the window.
            this.RegisterClassCommandBinding(typeof(RestartViewModel), YesCommand, this.YesExecuted);
            this.RegisterClassCommandBinding(typeof(RestartViewModel), NoCommand, this.NoExecuted);
        }

        #endregion Constructors

        #region Events and Delegates

        /// <summary>
        /// Yes event.
        /// </summary>
        public event Action Yes;

        /// <summary>
        /// No event.
        /// </summary>
        public event Action No;

        #endregion Events and Delegates

        #region Properties

        /// <summary>
        /// Gets the window icon.
        /// </summary>
        public static BitmapFrame WindowIcon { get; }

        #endregion Properties

        /// <summary>
        /// Called when [yes executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void YesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Does nothing when no handler is attached.
            this.Yes?.Invoke();
        }

        /// <summary>
        /// Called when [no executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void NoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Does nothing when no handler is attached.
            this.No?.Invoke();
        }
    }
}
