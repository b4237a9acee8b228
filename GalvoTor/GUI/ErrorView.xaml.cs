namespace ValbeLia.GalvoTor.GUI
{
    using System.Windows;
    using Properties;

    /// <summary>
    /// Interaction logic for ErrorView.xaml
    /// </summary>
    public partial class ErrorView : Window
    {
        #region Constructors

        public ErrorView()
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
            // Safe to call from any thread; the window is activated on its dispatcher thread.
            _ = this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(BringToFront));
        }

        private void BringToFront()
        {
            _ = this.Activate();
        }

        #endregion
    }
}
