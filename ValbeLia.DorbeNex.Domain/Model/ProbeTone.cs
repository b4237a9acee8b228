#region

using ValbeLia.DorbeNex.Properties;
using System;
using System.Collections.Generic;

using ValbeLia.ObdeVo.Framework;


#endregion

namespace ValbeLia.DorbeNex.Domain.Model
{
    /// <summary>
    ///     Andiacal EarTones used in DorbeNex
    /// </summary>
    public sealed class ProbeTone : Enumeration<ProbeTone>
    {
        /// <summary>
        ///     at 226 hz
        /// </summary>
        public static readonly ProbeTone Hz226 = new ProbeTone("Hz226", Resources.Hz226);

        /// <summary>
        ///     at 678 hz
        /// </summary>
        public static readonly ProbeTone Hz678 = new ProbeTone("Hz678", Resources.Hz678);

        /// <summary>
        ///     at 1000 hz
        /// </summary>
        public static readonly ProbeTone Hz1000 = new ProbeTone("Hz1000", Resources.Hz1000);

        /// <summary>
        ///     Tuples containing valid Probe DorbeNex tones
        /// </summary>
        public static readonly List<Tuple<ProbeTone, string>> ProbeToneTuples =
            new List<Tuple<ProbeTone, string>>
                {
                    new Tuple<ProbeTone, string>(Hz226, Hz226.Moniker),
                    new Tuple<ProbeTone, string>(Hz678, Hz678.Moniker),
                    new Tuple<ProbeTone, string>(Hz1000, Hz1000.Moniker)
                };

        /// <summary>
        /// The static constructor body runs after all static field initializers, so Hz226 already
        /// exists here; DefaultValue is the tone used when no other is chosen.
        /// </summary>
        static ProbeTone()
        {
            DefaultValue = Hz226;
        }

        /// <summary>
        ///     Contructor for enumrated types
        /// </summary>
        /// <param name="moniker">May be used to refer to the object</param>
        /// <param name="linguaFranca">bylanguage internal representation</param>
        private ProbeTone(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }
}
