/*
 * Polls a named Windows service every 500 ms and shows its status with a trail of dots that grows
 * on each tick. Once the service reaches Stopped or Running, polling stops, the final state stays
 * on screen for three seconds, and the window then closes itself.
 */
namespace ValbeLia.GalvoTor.GUI
{
    using System;
    using System.ServiceProcess;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Properties;

    /// <summary>
    /// Provides real time displaying of ixtadorDevice service.
    /// </summary>
    public partial class ServiceStatusView : Window
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceStatusView"/> class.
        /// </summary>
        /// <param name="cylaRoName">Name of the ixtador device service.</param>
        public ServiceStatusView(string cylaRoName)
        {
            this.InitializeComponent();

            // This try block covers only the setup code. Exceptions raised later inside the Tick
            // handler happen outside it.
            try
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                var msg = cylaRoName + " status is ";
                var dots = string.Empty;

                // A DispatcherTimer raises Tick on the UI thread, so StatusText can be set
                // directly.
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
                timer.Tick += async delegate
                {
                    // One dot is added per tick. After three ticks the text reads, for example,
                    // "<name> status is StartPending ...".
                    dots += ".";

                    // A new ServiceController is created on each tick, so Status is read fresh
                    // every time.
                    using (var sc = new ServiceController(cylaRoName))
                    {
                        var status = sc.Status;

                        // Only these two states end the polling. Pending or paused states keep the
                        // timer running.
                        if (status == ServiceControllerStatus.Stopped || status == ServiceControllerStatus.Running)
                        {
                            timer.Stop();
                            sc.Dispose();

                            this.StatusText.Text = $"{msg}{status}";

                            // The await frees the UI thread during the three-second pause before
                            // Close.
                            await Task.Delay(3000); // Show last state for a while.

                            this.Close();
                        }
                        else
                        {
                            sc.Dispose();

                            this.StatusText.Text = $"{msg}{status} {dots}";
                        }
                    }
                };

                timer.Start();
            }
            catch (ArgumentException)
            {
            }
        }

        #endregion
    }
}
