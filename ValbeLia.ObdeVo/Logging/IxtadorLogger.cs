/*
 * Adapts log4net to ILogger, so code holding an ILogger sees none of log4net's types. Each
 * constructor gets a log4net logger, either by name or by type, and every member passes its
 * arguments unchanged to the log4net call with the same name and level.
 */
using System;

namespace ValbeLia.ObdeVo.Logging
{
    public class IxtadorLogger : ILogger
    {
        private readonly log4net.ILog Logger;

        /// <summary>
        /// log4net returns the same logger for equal names, so instances built with one name share
        /// its configured level and appenders.
        /// </summary>
        public IxtadorLogger(string s)
        {
            Logger = log4net.LogManager.GetLogger(s);
        }

        /// <summary>
        /// log4net names the logger after the type's full name, so namespace-based configuration
        /// applies to it.
        /// </summary>
        public IxtadorLogger(Type t)
        {
            Logger = log4net.LogManager.GetLogger(t);
        }

        public bool IsDebugEnabled 
        {
            // Read on every call, so it follows changes to log4net's configuration at run time.
            get { return Logger.IsDebugEnabled;}
        }

        public void Debug(string s)
        {
            Logger.Debug(s);
        }

        public void DebugFormat(string format, object o1, object o2)
        {
            Logger.DebugFormat(format, o1, o2);
        }


        public void DebugFormat(string format, object o1)
        {
            Logger.DebugFormat(format, o1);
        }

        public void InfoFormat(string format, object o1)
        {
            Logger.InfoFormat(format, o1);
        }


        public void Warn(string s)
        {
            Logger.Warn(s);
        }

        /// <summary>
        /// log4net logs o as the message and records e with it.
        /// </summary>
        public void Warn(object o, Exception e)
        {
            Logger.Warn(o, e);
        }

        public void WarnFormat(string format, object o1)
        {
            Logger.WarnFormat(format, o1);
        }

        public void WarnFormat(string format, object o1, object o2)
        {
            Logger.WarnFormat(format, o1, o2);
        }

        public void WarnFormat(string format, object o1, object o2, object o3)
        {
            Logger.WarnFormat(format, o1, o2, o3);
        }

    }
}
