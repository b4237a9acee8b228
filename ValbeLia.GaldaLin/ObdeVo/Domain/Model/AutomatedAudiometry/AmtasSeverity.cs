/*
 * Lists the severity values an AMTAS result can take, each a singleton of the shared Enumeration
 * base, with Normal as the default. Nineteen instances exist: five single grades (Normal, Mild,
 * Moderate, Severe, Profound) and fourteen two-grade combinations whose monikers join both grades
 * with a hyphen, for example "Mild-Moderate". Per the constructor's own comment, the moniker
 * serves serialization and comparison, while the text from Resources is what is displayed. Because
 * the constructor is private, these fields are the only values, and adding a severity means adding
 * a field, its construction and its resource phrase.
 */
using ValbeLia.GaldaLin.Properties;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     <para><see cref="Enumeration{T}"/> for possible severities.</para>
    /// </summary>
    public sealed class AmtasSeverity : Enumeration<AmtasSeverity>
    {
        #region Public Fields

        /// <summary>
        /// Not every pairing of grades exists; Profound, for example, combines only with Severe, so
        /// a combination missing from this list has no value.
        /// </summary>
        public static readonly AmtasSeverity Normal;
        public static readonly AmtasSeverity NormalMild;
        public static readonly AmtasSeverity NormalModerate;
        public static readonly AmtasSeverity NormalSevere;
        public static readonly AmtasSeverity Mild;
        public static readonly AmtasSeverity MildNormal;
        public static readonly AmtasSeverity MildModerate;
        public static readonly AmtasSeverity MildSevere;
        public static readonly AmtasSeverity Moderate;
        public static readonly AmtasSeverity ModerateMild;
        public static readonly AmtasSeverity ModerateNormal;
        public static readonly AmtasSeverity ModerateSevere;
        public static readonly AmtasSeverity Profound;
        public static readonly AmtasSeverity ProfoundSevere;
        public static readonly AmtasSeverity Severe;
        public static readonly AmtasSeverity SevereMild;
        public static readonly AmtasSeverity SevereModerate;
        public static readonly AmtasSeverity SevereNormal;
        public static readonly AmtasSeverity SevereProfound;
        #endregion

        #region Static Ctor

        /// <summary>
        /// All instances are created before DefaultValue is assigned, so that it refers to a built
        /// object.
        /// </summary>
        static AmtasSeverity()
        {
            // The display text comes from the Resources class rather than a literal, while the
            // moniker stays a fixed string.
            Normal = new AmtasSeverity("Normal", Resources.NormalSeverityPhrase);
            NormalMild = new AmtasSeverity("Normal-Mild", Resources.NormalMildSeverityPhrase);
            NormalModerate = new AmtasSeverity("Normal-Moderate", Resources.NormalModerateSeverityPhrase);
            NormalSevere = new AmtasSeverity("Normal-Severe", Resources.NormalSevereSeverityPhrase);
            // Its resource name follows a different pattern from its neighbours, so keep it as
            // written when matching resource keys.
            Mild = new AmtasSeverity("Mild", Resources.MildSeveritySeverityPhrase);
            MildNormal = new AmtasSeverity("Mild-Normal", Resources.MildNormalSeverityPhrase);
            MildModerate = new AmtasSeverity("Mild-Moderate", Resources.MildModerateSeverityPhrase);
            MildSevere = new AmtasSeverity("Mild-Severe", Resources.MildSevereSeverityPhrase);
            Moderate = new AmtasSeverity("Moderate", Resources.ModerateSeverityPhrase);
            ModerateMild = new AmtasSeverity("Moderate-Mild", Resources.ModerateMildSeverityPhrase);
            ModerateNormal = new AmtasSeverity("Moderate-Normal", Resources.ModerateNormalSeverityPhrase);
            ModerateSevere = new AmtasSeverity("Moderate-Severe", Resources.ModerateSevereSeverityPhrase);
            // Profound and its combination come before Severe here, and the same order holds in
            // the field list.
            Profound = new AmtasSeverity("Profound", Resources.ProfoundSeverityPhrase);
            ProfoundSevere = new AmtasSeverity("Profound-Severe", Resources.ProfoundSevereSeverityPhrase);
            Severe = new AmtasSeverity("Severe", Resources.SevereSeverityPhrase);
            SevereMild = new AmtasSeverity("Severe-Mild", Resources.SevereMildSeverityPhrase);
            SevereModerate = new AmtasSeverity("Severe-Moderate", Resources.SevereModerateSeverityPhrase);
            SevereNormal = new AmtasSeverity("Severe-Normal", Resources.SevereNormalSeverityPhrase);
            SevereProfound = new AmtasSeverity("Severe-Profound", Resources.SevereProfoundSeverityPhrase);

            // Normal, the first single grade, is the fallback value.
            DefaultValue = Normal;
        }

        #endregion

        #region Ctor

        /// <summary>
        ///     <para>Full ctor.</para>
        /// </summary>
        /// <param name="moniker">
        ///     <para>Value for serialization and IComparable.</para>
        ///     <para>By design, cannot be <see langword="null"/> or empty.</para>
        /// </param>
        /// <param name="linguaFranca">
        ///     <para>Value for String display.</para>
        ///     <para>By design, cannot be <see langword="null"/>.</para>
        /// </param>
        private AmtasSeverity(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        #endregion
    }
}
