/*
 * Sets an existing machine-wide named event to signal the Instrument Service to stop, then exits
 * after a two-second pause.
 */
using System;
using System.Security.AccessControl;
using System.Threading;

namespace KillInstrumentService
{
    internal static class Program
    {
        /// <summary>
        /// The Global\ prefix puts the event in the machine-wide namespace, so it is visible across
        /// sessions.
        /// </summary>
        private const string EwhName = @"Global\TerminateInstrumentService";

        private static EventWaitHandle _ewh;

        /// <summary>
        ///     The main entry point for the application.
        /// </summary>
        private static void Main()
        {
            try
            {
                Console.WriteLine("Stopping Instrument Service");

                // If no event with this name exists, or access is denied, this throws, so the
                // empty catch ends the program without signalling. Modify rights are what allow
                // the Set call.
                _ewh = EventWaitHandle.OpenExisting(EwhName, EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize);
                _ewh?.Set();
                Thread.Sleep(2000);
                Environment.Exit(0);
            }
            catch (Exception)
            {
                // IGNORE
            }
        }
    }
}
