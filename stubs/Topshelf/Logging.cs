// Part of the Topshelf stand-in (see HostFactory.cs): Topshelf.Logging's host logger, writing
// through the NLog factory given to UseNLog, or through NLog's global factory before that.
using System;
using NLog;

namespace Topshelf.Logging
{
    public static class HostLogger
    {
        internal static LogFactory Factory;

        public static LogWriter Get(string name) => new LogWriter((Factory ?? LogManager.LogFactory).GetLogger(name));
    }

    public class LogWriter
    {
        readonly Logger logger;

        internal LogWriter(Logger logger) { this.logger = logger; }

        public void Info(object obj) => logger.Info(Convert.ToString(obj));
        public void Debug(object obj, Exception exception) => logger.Debug(exception, Convert.ToString(obj));
        public void Error(object obj, Exception exception) => logger.Error(exception, Convert.ToString(obj));
    }
}
