using ValbeLia.GaldaLin.Properties;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     <para><see cref="Enumeration{T}"/> for possible sites of lesion.</para>
    /// </summary>
    public class AmtasSiteOfLesion : Enumeration<AmtasSiteOfLesion>
    {
        #region Public Fields

        /// <summary>
        /// None means no site of lesion. Undefined is a separate value, displayed with the
        /// CannotDetermine text.
        /// </summary>
        public static readonly AmtasSiteOfLesion None;
        public static readonly AmtasSiteOfLesion Undefined;
        public static readonly AmtasSiteOfLesion Conductive;
        public static readonly AmtasSiteOfLesion Sensorineural;
        public static readonly AmtasSiteOfLesion Mixed;
        public static readonly AmtasSiteOfLesion SensorineuralOrMixed;

        #endregion

        #region Static Ctor

        /// <summary>
        /// DefaultValue is assigned last, after all the values it could refer to exist.
        /// </summary>
        static AmtasSiteOfLesion()
        {
            // The monikers here are persisted. Changing one breaks reading values that were saved
            // earlier.
            None = new AmtasSiteOfLesion("None", Resources.None);
            Undefined = new AmtasSiteOfLesion("Undefined", Resources.CannotDetermine);
            Conductive = new AmtasSiteOfLesion("Conductive", Resources.ConductivePhrase);
            Sensorineural = new AmtasSiteOfLesion("Sensorineural", Resources.SensorineuralPhrase);
            Mixed = new AmtasSiteOfLesion("Mixed", Resources.MixedPhrase);
            SensorineuralOrMixed = new AmtasSiteOfLesion("SensorineuralOrMixed", Resources.SensorineuralOrMixedPhrase);

            // The default is None, not Undefined.
            DefaultValue = None;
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
        private AmtasSiteOfLesion(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        #endregion
    }
}
