/*
 * Defines the fixed set of probe tones for a multi-frequency sweep as single instances of an
 * Enumeration base type, each built from a moniker and a localized display string. The 37 tones
 * run from 226 Hz through 250 Hz to 2000 Hz in 50 Hz steps. ProbeToneTuples pairs each instance
 * with its moniker, in ascending frequency order. C# runs static field initializers in the order
 * they appear in the text, and the static constructor runs after them. So the tone fields are
 * already built when the list reads them, and when Hz226 is made the default.
 */
#region

using ValbeLia.DorbeNex.Properties;
using System;
using System.Collections.Generic;

using ValbeLia.ObdeVo.Framework;


#endregion

namespace ValbeLia.DorbeNex.Domain.Model
{
    /// <summary>
    ///     Probe tones of the multi-frequency sweep
    /// </summary>
    public sealed class MultiHzProbeTone : Enumeration<MultiHzProbeTone>
    {
        /// <summary>
        /// Each tone is a fixed instance built once when the type loads. The first argument is the
        /// moniker other code can use to find or save it, and the second is the localized display
        /// text.
        /// </summary>
        public static readonly MultiHzProbeTone Hz226 = new MultiHzProbeTone("Hz226", Resources.Hz226);

        /// <summary>
        /// From here the tones rise in even 50 Hz steps up to 2000 Hz. Only the first tone, 226 Hz,
        /// falls outside that grid.
        /// </summary>
        public static readonly MultiHzProbeTone Hz250 = new MultiHzProbeTone("Hz250", Resources.Hz250);

        /// <summary>
        /// Every tone uses a moniker string and a resource name that match its field name exactly.
        /// Keep all three names the same when adding or renaming a tone, so the moniker stays
        /// consistent with the field it names.
        /// </summary>
        public static readonly MultiHzProbeTone Hz300 = new MultiHzProbeTone("Hz300", Resources.Hz300);

        /// <summary>
        /// The constructor takes no numeric frequency, only the moniker and the display text. The
        /// frequency appears only in those strings, so the ascending order of the tones depends on
        /// how entries are listed in ProbeToneTuples.
        /// </summary>
        public static readonly MultiHzProbeTone Hz350 = new MultiHzProbeTone("Hz350", Resources.Hz350);

        public static readonly MultiHzProbeTone Hz400 = new MultiHzProbeTone("Hz400", Resources.Hz400);

        public static readonly MultiHzProbeTone Hz450 = new MultiHzProbeTone("Hz450", Resources.Hz450);

        public static readonly MultiHzProbeTone Hz500 = new MultiHzProbeTone("Hz500", Resources.Hz500);

        public static readonly MultiHzProbeTone Hz550 = new MultiHzProbeTone("Hz550", Resources.Hz550);

        public static readonly MultiHzProbeTone Hz600 = new MultiHzProbeTone("Hz600", Resources.Hz600);

        public static readonly MultiHzProbeTone Hz650 = new MultiHzProbeTone("Hz650", Resources.Hz650);

        public static readonly MultiHzProbeTone Hz700 = new MultiHzProbeTone("Hz700", Resources.Hz700);

        public static readonly MultiHzProbeTone Hz750 = new MultiHzProbeTone("Hz750", Resources.Hz750);

        public static readonly MultiHzProbeTone Hz800 = new MultiHzProbeTone("Hz800", Resources.Hz800);

        public static readonly MultiHzProbeTone Hz850 = new MultiHzProbeTone("Hz850", Resources.Hz850);

        public static readonly MultiHzProbeTone Hz900 = new MultiHzProbeTone("Hz900", Resources.Hz900);

        public static readonly MultiHzProbeTone Hz950 = new MultiHzProbeTone("Hz950", Resources.Hz950);

        public static readonly MultiHzProbeTone Hz1000 = new MultiHzProbeTone("Hz1000", Resources.Hz1000);

        public static readonly MultiHzProbeTone Hz1050 = new MultiHzProbeTone("Hz1050", Resources.Hz1050);

        public static readonly MultiHzProbeTone Hz1100 = new MultiHzProbeTone("Hz1100", Resources.Hz1100);

        public static readonly MultiHzProbeTone Hz1150 = new MultiHzProbeTone("Hz1150", Resources.Hz1150);

        public static readonly MultiHzProbeTone Hz1200 = new MultiHzProbeTone("Hz1200", Resources.Hz1200);

        public static readonly MultiHzProbeTone Hz1250 = new MultiHzProbeTone("Hz1250", Resources.Hz1250);

        public static readonly MultiHzProbeTone Hz1300 = new MultiHzProbeTone("Hz1300", Resources.Hz1300);

        public static readonly MultiHzProbeTone Hz1350 = new MultiHzProbeTone("Hz1350", Resources.Hz1350);

        public static readonly MultiHzProbeTone Hz1400 = new MultiHzProbeTone("Hz1400", Resources.Hz1400);

        public static readonly MultiHzProbeTone Hz1450 = new MultiHzProbeTone("Hz1450", Resources.Hz1450);

        public static readonly MultiHzProbeTone Hz1500 = new MultiHzProbeTone("Hz1500", Resources.Hz1500);

        public static readonly MultiHzProbeTone Hz1550 = new MultiHzProbeTone("Hz1550", Resources.Hz1550);

        public static readonly MultiHzProbeTone Hz1600 = new MultiHzProbeTone("Hz1600", Resources.Hz1600);

        public static readonly MultiHzProbeTone Hz1650 = new MultiHzProbeTone("Hz1650", Resources.Hz1650);

        public static readonly MultiHzProbeTone Hz1700 = new MultiHzProbeTone("Hz1700", Resources.Hz1700);

        public static readonly MultiHzProbeTone Hz1750 = new MultiHzProbeTone("Hz1750", Resources.Hz1750);

        public static readonly MultiHzProbeTone Hz1800 = new MultiHzProbeTone("Hz1800", Resources.Hz1800);

        public static readonly MultiHzProbeTone Hz1850 = new MultiHzProbeTone("Hz1850", Resources.Hz1850);

        public static readonly MultiHzProbeTone Hz1900 = new MultiHzProbeTone("Hz1900", Resources.Hz1900);

        public static readonly MultiHzProbeTone Hz1950 = new MultiHzProbeTone("Hz1950", Resources.Hz1950);

        /// <summary>
        /// 2000 Hz is the highest tone in the sweep. Adding a tone means adding a field here and a
        /// matching entry in ProbeToneTuples.
        /// </summary>
        public static readonly MultiHzProbeTone Hz2000 = new MultiHzProbeTone("Hz2000", Resources.Hz2000);

        /// <summary>
        ///     Tuples containing the multi-frequency probe tones
        /// </summary>
        public static readonly List<Tuple<MultiHzProbeTone, string>> ProbeToneTuples =
            new List<Tuple<MultiHzProbeTone, string>>
                {
                    new Tuple<MultiHzProbeTone, string>(Hz226, Hz226.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz250, Hz250.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz300, Hz300.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz350, Hz350.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz400, Hz400.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz450, Hz450.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz500, Hz500.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz550, Hz550.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz600, Hz600.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz650, Hz650.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz700, Hz700.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz750, Hz750.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz800, Hz800.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz850, Hz850.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz900, Hz900.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz950, Hz950.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1000, Hz1000.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1050, Hz1050.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1100, Hz1100.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1150, Hz1150.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1200, Hz1200.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1250, Hz1250.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1300, Hz1300.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1350, Hz1350.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1400, Hz1400.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1450, Hz1450.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1500, Hz1500.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1550, Hz1550.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1600, Hz1600.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1650, Hz1650.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1700, Hz1700.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1750, Hz1750.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1800, Hz1800.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1850, Hz1850.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1900, Hz1900.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz1950, Hz1950.Moniker),
                    new Tuple<MultiHzProbeTone, string>(Hz2000, Hz2000.Moniker)
                };

        /// <summary>
        /// Runs after every field initializer above, so Hz226 is already built when it becomes the
        /// default.
        /// </summary>
        static MultiHzProbeTone()
        {
            // DefaultValue is inherited from the Enumeration base type, so the default is stored
            // there rather than in a field of this class. Changing the default tone means changing
            // only this assignment, and the new value must be one of the fields above.
            DefaultValue = Hz226;
        }

        /// <summary>
        /// Private so the fields above remain the only instances of the type. Equality checks
        /// against them depend on that.
        /// </summary>
        private MultiHzProbeTone(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }
}
