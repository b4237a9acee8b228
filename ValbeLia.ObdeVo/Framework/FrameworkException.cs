using System;

namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// Thrown when a value breaks a rule of the framework, such as a constraint.
    /// </summary>
    public class FrameworkException : Exception
    {
        public FrameworkException(string message)
            : base(message)
        {
        }
    }
}
