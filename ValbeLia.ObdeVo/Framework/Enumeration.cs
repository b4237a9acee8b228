using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// Base of the enumeration classes: each value is a static instance of T with a moniker (the
    /// persisted value) and a display text. Every instance registers itself, so Convert can find
    /// it by moniker.
    /// </summary>
    public abstract class Enumeration<T> where T : Enumeration<T>
    {
        private static readonly List<T> Values = new List<T>();

        private readonly string linguaFranca;

        /// <summary>
        /// The value Convert returns for an unknown moniker; each enumeration sets it in its
        /// static constructor.
        /// </summary>
        protected static T DefaultValue { get; set; }

        /// <summary>
        /// The moniker doubles as the display text.
        /// </summary>
        protected Enumeration(string moniker)
            : this(moniker, moniker)
        {
        }

        protected Enumeration(string moniker, string linguaFranca)
        {
            Moniker = moniker;
            this.linguaFranca = linguaFranca;

            lock (Values)
            {
                Values.Add(this as T);
            }
        }

        public string Moniker { get; private set; }

        /// <summary>
        /// Returns the value with this moniker, or DefaultValue when none has it.
        /// </summary>
        public static T Convert(string moniker)
        {
            // Callers may reach this through Enumeration<T> before T's static fields exist, so
            // T's static constructor is run first to register its values.
            RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);

            lock (Values)
            {
                foreach (var value in Values)
                {
                    if (value.Moniker == moniker)
                    {
                        return value;
                    }
                }
            }

            return DefaultValue;
        }

        public override string ToString()
        {
            return linguaFranca;
        }
    }
}
