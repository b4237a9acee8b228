using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

namespace ValbeLia.Source.ValbeLia.GalvoTor.GUI
{
   /// <summary>
   /// Interaction logic for the text settings dialog
   /// </summary>
   public partial class DevicePdfSettingsWindow
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="DevicePdfSettingsWindow"/> class.
      /// </summary>
      public DevicePdfSettingsWindow()
      {
         InitializeComponent();
      }

      /// <summary>
      /// Brings window to front
      /// </summary>
      public void RequestBringToFront()
      {
         // The null-conditional skips the call when the window has no dispatcher, and Invoke
         // blocks until Activate has run on the UI thread, so callers on any thread may use this.
         Dispatcher?.Invoke(DispatcherPriority.Normal, new System.Action(BringToFront));
      }

      private void BringToFront()
      {
         Activate();
      }
   }
}
