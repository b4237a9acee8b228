using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Services;

namespace ValbeLia.Source.ValbeLia.GalvoTor.GUI
{
   /// <summary>
   /// The text settings view model
   /// </summary>
   public class DevicePdfSettingsViewModel : ViewModel, System.ComponentModel.IDataErrorInfo
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="DevicePdfSettingsViewModel"/> class.
      /// </summary>
      public DevicePdfSettingsViewModel()
      {
         // The icon is saved to an in-memory stream and decoded as a BitmapFrame, because WPF
         // cannot use a System.Drawing.Icon directly.
         var iconStream = new System.IO.MemoryStream();
         Properties.Resources.IXTADOR_Icon_Satellite.Save(iconStream);
         // WindowIcon is static, so every new instance replaces the icon shared by all dialogs.
         WindowIcon = BitmapFrame.Create(iconStream);

         // These are class-level bindings keyed on this type, so they are registered again each
         // time an instance is created.
         RegisterClassCommandBinding(typeof(DevicePdfSettingsViewModel), OkCommand, OkExecuted);
         RegisterClassCommandBinding(typeof(DevicePdfSettingsViewModel), CancelCommand, CancelExecuted);
         RegisterClassCommandBinding(typeof(DevicePdfSettingsViewModel), BrowseCommand, BrowseExecuted);
      }

      #region Interface Events
      public event Action Save;
      public event Action Cancel;
      #endregion

      #region Public Properties

      /// <summary>
      /// Gets the window icon.
      /// </summary>
      /// <value>The window icon.</value>
      public static BitmapFrame WindowIcon { get; private set; }


      /// <summary>
      /// Gets or sets the device pdf settings folder.
      /// </summary>
      /// <value>The device PDF settings folder.</value>
      public string DevicePdfSettingsFolder { get; set; } = string.Empty;


      /// <summary>
      /// Gets or sets a value indicating whether the folder path is valid
      /// </summary>
      /// <value>The folder path is valid.</value>
      public bool IsPathValid { get; set; }

      #endregion

      #region Private/Protected Methods
      private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         Save?.Invoke();
      }

      private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         Cancel?.Invoke();
      }

      private void BrowseExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         var folderDialog = FileNameDialogBuilder.CreateFolderBrowseDialog();
         folderDialog.ShowDialog();

         if (string.IsNullOrEmpty(folderDialog.FolderPath) == false)
         {
            DevicePdfSettingsFolder = folderDialog.FolderPath;
            // This notification makes the binding query the validation indexer again, which in
            // turn refreshes IsPathValid.
            RaisePropertyChangedEvent(nameof(DevicePdfSettingsFolder));
         }
      }
      #endregion

      #region Validation Interface

      public string this[string columnName]
      {
         get
         {
            if (columnName == nameof(DevicePdfSettingsFolder))
            {
               // An empty folder is not flagged, so a cleared or never-chosen path still validates
               // and sets IsPathValid to true.
               if (!System.IO.Directory.Exists(DevicePdfSettingsFolder))
               {
                  if (!DevicePdfSettingsFolder.Equals(string.Empty))
                  {
                     // IsPathValid is only updated when the binding engine queries
                     // DevicePdfSettingsFolder, so it can lag until that query happens.
                     IsPathValid = false;
                     RaisePropertyChangedEvent(nameof(IsPathValid));
                     return Properties.Resources.InvalidFolder;
                  }
               }
            }
            // Any other column name also lands here and resets IsPathValid to true.
            IsPathValid = true;
            RaisePropertyChangedEvent(nameof(IsPathValid));
            return string.Empty;
         }
      }

      public string Error => null;

      #endregion

      #region Command Handlers

      /// <summary>
      /// The Ok command
      /// </summary>
      public static readonly RoutedUICommand OkCommand =
           new RoutedUICommand("Save", "Save", typeof(DevicePdfSettingsViewModel));

      /// <summary>
      /// The Cancel command
      /// </summary>
      public static readonly RoutedUICommand CancelCommand =
           new RoutedUICommand("Close", "Close", typeof(DevicePdfSettingsViewModel));

      /// <summary>
      /// The Browse command
      /// </summary>
      public static readonly RoutedUICommand BrowseCommand =
           new RoutedUICommand(nameof(Properties.Resources.Browse), nameof(Properties.Resources.Browse), typeof(DevicePdfSettingsViewModel));
      #endregion
   }
}
