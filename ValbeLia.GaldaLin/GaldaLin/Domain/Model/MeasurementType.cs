/*
 * Defines the fixed set of measurement kinds as singleton instances of the shared Enumeration
 * base, each carrying a moniker and a short display label. The kinds come in pairs, a single-ear
 * form and a bilateral form, for hearing level, most comfortable level, uncomfortable level and
 * tinnitus, and HearingLevel is the default.
 */
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.GaldaLin.GaldaLin.Domain.Model
{
    public sealed class MeasurementType : Enumeration<MeasurementType>
    {
        public static readonly MeasurementType HearingLevel;
        public static readonly MeasurementType HearingLevelBilateral;
        public static readonly MeasurementType MostComfortableLevel;
        public static readonly MeasurementType MostComfortableLevelBilateral;
        public static readonly MeasurementType UncomfortableLevel;
        public static readonly MeasurementType UncomfortableLevelBilateral;
        public static readonly MeasurementType Tinnitus;
        public static readonly MeasurementType TinnitusBilateral;

        /// <summary>
        /// Every instance is built here before DefaultValue is set, so the default never points at
        /// an unassigned field.
        /// </summary>
        static MeasurementType()
        {
            HearingLevel = new MeasurementType("HearingLevel", "HL");
            // Each bilateral moniker ends in "BoundRouting" rather than matching its field name,
            // and the moniker, not the field name, is what goes to the base.
            HearingLevelBilateral = new MeasurementType("HearingLevelBoundRouting", "HL Bilateral");
            MostComfortableLevel = new MeasurementType("MostComfortableLevel", "MCL");
            MostComfortableLevelBilateral = new MeasurementType("MostComfortableLevelBoundRouting", "MCL Bilateral");
            UncomfortableLevel = new MeasurementType("UncomfortableLevel", "UCL");
            UncomfortableLevelBilateral = new MeasurementType("UncomfortableLevelBoundRouting", "UCL Bilateral");
            Tinnitus = new MeasurementType("Tinnitus", "Tinn");
            TinnitusBilateral = new MeasurementType("TinnitusBoundRouting", "Tinn Bilateral");

            DefaultValue = HearingLevel;
        }

        /// <summary>
        /// Being private, this constructor limits the type to the eight instances above.
        /// </summary>
        private MeasurementType(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }
}
