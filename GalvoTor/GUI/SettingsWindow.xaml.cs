/*
 * Code-behind for the settings window that keeps the language combo box in step with
 * SettingsViewModel.CurrentLanguage. On load it selects the culture that matches the saved
 * language, and on each change it writes the chosen culture's name back. RequestBringToFront
 * passes window activation through the dispatcher.
 */
namespace ValbeLia.GalvoTor.GUI
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        #region Constructors

        public SettingsWindow()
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
            // Dispatcher.Invoke runs BringToFront on the window's UI thread and waits for it, so
            // this can be called from other threads.
            _ = this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(BringToFront));
        }

        private void BringToFront()
        {
            _ = this.Activate();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is SettingsViewModel viewModel)
            {
                // IndexOf relies on CultureInfo equality, so a new instance with the same name
                // matches the list entry. If the language isn't in the list, the result is -1,
                // which leaves nothing selected.
                this.LanguagesComboBox.SelectedIndex = viewModel.Cultures.IndexOf(new CultureInfo(viewModel.CurrentLanguage, false));
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext is SettingsViewModel viewModel)
            {
                // If nothing is selected, SelectedItem is null, so CurrentLanguage is set to null.
                viewModel.CurrentLanguage = (this.LanguagesComboBox.SelectedItem as CultureInfo)?.Name;
            }
        }

        #endregion
    }
}
