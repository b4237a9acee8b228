namespace ValbeLia.GalvoTor.GUI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using ValbeLia.GalvoTor.Framework;
    using Properties;

    /// <summary>
    /// Ok ViewModel.
    /// </summary>
    public class ErrorViewModel : ViewModel
    {
        #region Static Fields

        public static readonly RoutedUICommand OkCommand = new RoutedUICommand(Resources.OkPhrase, "Ok", typeof(ErrorViewModel));

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorViewModel"/> class.
        /// </summary>
        /// <param name="errorMessages">The error messages.</param>
        public ErrorViewModel(List<string> errorMessages)
        {
            // Stores the caller's list without copying it, so later changes to it show through.
            this.ErrorMessages = errorMessages;
            // Unlike the other view models, the static icon is rebuilt on every construction.
            var bmp = Properties.Resources.IXTADOR_Icon_Satellite;
            var memory = new MemoryStream();
            bmp.Save(memory);
            WindowIcon = BitmapFrame.Create(memory);

            this.RegisterClassCommandBinding(typeof(ErrorViewModel), OkCommand, this.OkExecuted);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorViewModel"/> class.
        /// </summary>
        public ErrorViewModel()
        {
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Closing event.
        /// </summary>
        public event Action Close;

        #endregion Events

        #region Properties

        public List<string> ErrorMessages { get; private set; }

        /// <summary>
        /// Gets the window icon.
        /// </summary>
        public static BitmapFrame WindowIcon { get; private set; }

        #endregion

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
