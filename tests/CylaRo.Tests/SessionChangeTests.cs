/*
 * Drives Program's non-public session-change handler by reflection. A private subclass of
 * Topshelf's SessionChangedArguments supplies the reason code. The static Log field is set before
 * each call so that the handler has a logger. SessionUser and the SessionLogoff event are read and
 * subscribed the same way. The test then checks logon, logoff and an out-of-range reason in turn.
 */
using System;
using System.Reflection;
using Topshelf;
using Topshelf.Logging;
using Xunit;

namespace CylaRo.Tests
{
    /// <summary>
    /// Program's session-change handler, as Program hands it to the service host. The console host
    /// gets no session changes, so the test makes them.
    /// </summary>
    public class SessionChangeTests
    {
        private class Change : SessionChangedArguments
        {
            public SessionChangeReasonCode ReasonCode { get; set; }
        }

        /// <summary>
        /// Looked up by full name in the assembly that holds DeviceService.
        /// </summary>
        private static readonly Type ProgramType = typeof(DeviceService).Assembly.GetType("CylaRo.Program");

        private static void SessionChanged(SessionChangeReasonCode reason)
        {
            // Program's static Log is set on every call to a Topshelf host logger.
            ProgramType.GetField("Log", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, HostLogger.Get("Program"));
            try
            {
                ProgramType.GetMethod("SessionChanged", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { null, null, new Change { ReasonCode = reason } });
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the handler's own exception so that Assert.Throws sees
                // ArgumentOutOfRangeException rather than the reflection wrapper.
                throw ex.InnerException;
            }
        }

        private static string SessionUser => (string)ProgramType.GetProperty("SessionUser", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        [Fact]
        public void Logon_keeps_the_user_logoff_clears_it_and_tells_subscribers()
        {
            string loggedOff = null;
            Action<string> handler = user => loggedOff = user;
            var logoffEvent = ProgramType.GetEvent("SessionLogoff");
            // The event is static, so the target is null. The handler is removed after logoff so
            // that it does not outlive the test.
            logoffEvent.AddEventHandler(null, handler);

            SessionChanged(SessionChangeReasonCode.SessionLogon);
            // Logon stores the current user as the domain, a backslash, and the user name.
            Assert.Equal(Environment.UserDomainName + "\\" + Environment.UserName, SessionUser);

            SessionChanged(SessionChangeReasonCode.SessionLogoff);
            logoffEvent.RemoveEventHandler(null, handler);
            // The logoff event is raised, and it carries the empty string.
            Assert.Equal(string.Empty, loggedOff);
            Assert.Equal(string.Empty, SessionUser);

            // A reason outside the handled codes throws. 99 is not a defined member of the enum.
            Assert.Throws<ArgumentOutOfRangeException>(() => SessionChanged((SessionChangeReasonCode)99));
        }
    }
}
