namespace ValbeLia.GalvoTor.GUI
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for LogFilesWindow.xaml
    /// </summary>
    public partial class LogFilesWindow : Window
    {
        #region Constructors

        public LogFilesWindow()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Request to bring the window to the front of the stack, ensure it is visible to the user.
        /// </summary>
        public void RequestBringToFront()
        {
            // Dispatcher.Invoke runs BringToFront on the window's own thread, so this may be
            // called from any thread; the calling thread blocks until activation has run.
            _ = this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(BringToFront));
        }

        private void BringToFront()
        {
            _ = this.Activate();
        }

        #endregion
    }
}
