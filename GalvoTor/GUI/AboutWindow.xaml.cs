namespace ValbeLia.GalvoTor.GUI
{
    using System;
    using System.Windows;

    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        #region Constructors

        public AboutWindow()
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
            // Marshals activation onto the window's dispatcher thread, blocking the caller until
            // it is done.
            _ = this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(BringToFront));
        }

        private void BringToFront()
        {
            _ = this.Activate();
        }

        #endregion
    }
}
