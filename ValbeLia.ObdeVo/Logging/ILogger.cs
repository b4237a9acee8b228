/*
 * Declares the narrow logging surface the code relies on: a debug-level check, plus debug, info
 * and warning calls taking a plain string, an exception, or up to three format arguments.
 */
using System;

namespace ValbeLia.ObdeVo.Logging
{
    public interface ILogger
    {
        bool IsDebugEnabled { get; }

        void Debug(string s);

        void DebugFormat(string format, object o1);

        void DebugFormat(string format, object o1, object o2);

        void InfoFormat(string format, object o1);

        void Warn(string s);

        void Warn(object o, Exception e);
        
        void WarnFormat(string format, object o1);

        void WarnFormat(string format, object o1, object o2);

        void WarnFormat(string format, object o1, object o2, object o3);
    }


}
