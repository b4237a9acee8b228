using ValbeLia.GaldaLin.Properties;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Framework.Constraints;
using ValbeLia.ObdeVo.Util;
using System.Collections.Generic;

namespace ValbeLia.ObdeVo.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     <para>Represents a screening data frequency.</para>
    /// </summary>
    public sealed class ScreeningDataFrequency
    {
        #region Public Constants

        /// <summary>
        ///     <para>The minimum valid <see cref="Value"/> of a screening data frequency (500 Hz).</para>
        /// </summary>
        public static readonly ScreeningDataFrequency MinimumValue = new ScreeningDataFrequency(MinValue);

        /// <summary>
        ///     <para>The maximum valid <see cref="Value"/> of a screening data frequency (4000 Hz).</para>
        /// </summary>
        public static readonly ScreeningDataFrequency MaximumValue = new ScreeningDataFrequency(MaxValue);

        /// <summary>
        ///     <para>The default <see cref="Value"/> of a screening data frequency (500 Hz).</para>
        /// </summary>
        public static readonly ScreeningDataFrequency DefaultValue = new ScreeningDataFrequency(500);

        #endregion

        #region Private Constants

        /// <summary>
        /// These bounds match MinimumValue and MaximumValue. The ValidValues list alone decides
        /// what is accepted.
        /// </summary>
        private const int MinValue = 500;
        private const int MaxValue = 4000;

        #endregion

        #region Private Members

        /// <summary>
        /// Only these exact values are accepted, so a value between them such as 3000 throws even
        /// though it lies within 500..4000. This is an instance field, so it is set before the
        /// constructor body runs its check.
        /// </summary>
        private List<int> ValidValues = new List<int> { 500, 1000, 2000, 4000 };

        #endregion

        #region Public Properties

        public int Value { get; private set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Throws through ConstraintUtil when value is not in ValidValues. An instance never holds
        /// an unlisted frequency.
        /// </summary>
        public ScreeningDataFrequency(int value)
        {
            ConstraintUtil.Verify(new MustEqualOneOf<int>(ValidValues), value);
            Value = value;
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     <para>Convert internal <see cref="string"/> to <see cref="int"/>.</para>
        /// </summary>
        /// <param name="value">
        ///     <para>The <see cref="ScreeningDataFrequency.Value"/> as text.</para>
        ///     <para>When <see langword="null"/> or white space, the default value is returned.</para>
        /// </param>
        /// <returns>
        ///     <para>Internal <see cref="string"/> <paramref name="value"/> converted to <see cref="int"/>.</para>
        /// </returns>
        public static int Convert(string value)
        {
            // Blank text maps to the default of 500.
            if (string.IsNullOrWhiteSpace(value))
            {
                return DefaultValue.Value;
            }

            int uConvValue;
            // The TryParseInt result is not checked. Unparsable text leaves uConvValue at whatever
            // TryParseInt writes, and that value is then checked by the constructor below.
            ParseUtil.TryParseInt(value, out uConvValue);

            // Building an instance only for its Value applies the ValidValues check. For example,
            // "1000" returns 1000, and "1500" throws.
            return new ScreeningDataFrequency(uConvValue).Value;
        }

        /// <summary>
        ///     <para>Format <see cref="ScreeningDataFrequency"/> to display <see cref="string"/>.</para>
        /// </summary>
        /// <param name="frequency">
        ///     <para>The <see cref="ScreeningDataFrequency"/>.</para>
        ///     <para>An empty <see cref="string"/> is returned when <paramref name="frequency"/> is <see langword="null"/>.</para>
        /// </param>
        /// <returns>
        ///     <para>New display <see cref="string"/>.</para>
        /// </returns>
        public static string Format(ScreeningDataFrequency frequency)
        {
            // Produces text such as "2000 Hz". A null argument gives an empty string.
            return frequency == null ? string.Empty : string.Format("{0} {1}", frequency.Value, Resources.Hz);
        }

        #endregion
    }
}
