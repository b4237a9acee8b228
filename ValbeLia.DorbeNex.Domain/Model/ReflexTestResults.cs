/*
 * Defines a fixed set of reflex test outcomes as static instances with private construction, each
 * pairing a moniker with a resource phrase, and sets NoData as the default. ReflexFound reduces an
 * outcome to whether a reflex was detected.
 */
namespace ValbeLia.DorbeNex.Domain.Model
{
    using ValbeLia.DorbeNex.Properties;

    using ValbeLia.ObdeVo.Framework;

    public class ReflexTestResults : Enumeration<ReflexTestResults>
    {
        /// <summary>
        /// Several instances share a display phrase but have distinct monikers. For example, NT,
        /// NT_ and NotTested all use NotTestedPhrase, and NR, NR_ and NoReflex all use
        /// NoReflexPhrase. Code must therefore tell them apart by instance or moniker, not by
        /// phrase.
        /// </summary>
        public static readonly ReflexTestResults DNT = new ReflexTestResults("DNT", Resources.DidNotTestPhrase);

        public static readonly ReflexTestResults NS = new ReflexTestResults("NS", Resources.NotSetPhrase);

        public static readonly ReflexTestResults CNTTNF = new ReflexTestResults(
            "CNTTNF",
            Resources.CouldNotTestThresholdNotFoundPhrase);

        public static readonly ReflexTestResults CNTITH = new ReflexTestResults(
            "CNTITH",
            Resources.CouldnotTestIntensityTooHighPhrase);

        public static readonly ReflexTestResults ERROR = new ReflexTestResults("ERROR", Resources.TSPReflexResultErrorPhrase);

        public static readonly ReflexTestResults NA = new ReflexTestResults("NA", Resources.NotAvailablePhrase);

        public static readonly ReflexTestResults NT = new ReflexTestResults("NT", Resources.NotTestedPhrase);

        public static readonly ReflexTestResults NR = new ReflexTestResults("NR", Resources.NoReflexPhrase);

        public static readonly ReflexTestResults Yes = new ReflexTestResults("Yes", Resources.Yes);

        public static readonly ReflexTestResults NT_ = new ReflexTestResults("NT_", Resources.NotTestedPhrase);

        public static readonly ReflexTestResults NR_ = new ReflexTestResults("NR_", Resources.NoReflexPhrase);

        public static readonly ReflexTestResults NtCal = new ReflexTestResults("NtCal", Resources.NtCalPhrase);

        public static readonly ReflexTestResults NotTested = new ReflexTestResults(
            "NotTested",
            Resources.NotTestedPhrase);

        public static readonly ReflexTestResults RefexDetected = new ReflexTestResults(
            "RefexDetected",
            Resources.ReflexDetectedPhrase);

        public static readonly ReflexTestResults NoReflex = new ReflexTestResults("NoReflex", Resources.NoReflexPhrase);

        /// <summary>
        /// Its display text is a single space rather than a resource phrase.
        /// </summary>
        public static readonly ReflexTestResults NoData = new ReflexTestResults("NoData", " ");

        static ReflexTestResults()
        {
            // Field initializers run in text order before this body, so NoData is already
            // constructed when it is registered as the default.
            DefaultValue = NoData;
        }

        private ReflexTestResults(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
            // nothing
        }

        /// <summary>
        /// Returns TRUE if Reflex Detected
        /// </summary>
        /// <returns> Bool</returns>
        public bool ReflexFound()
        {
            // Only the Yes and RefexDetected instances return true. NR, NoReflex and the
            // could-not-test outcomes all return false.
            return Equals(Yes) || Equals(RefexDetected);
        }
    }
}
