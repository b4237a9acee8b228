/*
 * A WPF window that other threads can bring forward: RequestBringToFront hands Activate to the
 * window's own Dispatcher thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ValbeLia.GalvoTor.GUI
{
    /// <summary>
    /// Interaction logic for RestartView.xaml
    /// </summary>
    public partial class RestartView : Window
    {
        public RestartView()
        {
            InitializeComponent();
        }

        public void RequestBringToFront()
        {
            // Invoke is synchronous, so the calling thread waits until Activate has run on the UI
            // thread.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(BringToFront));
        }

        private void BringToFront()
        {
            this.Activate();
        }
    }
}
