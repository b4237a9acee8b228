using ValbeLia.ObdeVo.Framework;
using ValbeLia.GaldaLin.Properties;
using System;
using System.Collections.Generic;
using ValbeLia.ObdeVo.Framework.Constraints;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     <para>Represents a screening level.</para>
    /// </summary>
    public sealed class ScreeningLevel
    {
        #region Public Constants

        /// <summary>
        ///     <para>The minimum valid <see cref="Value"/> of a screening level (20 dB).</para>
        /// </summary>
        public static readonly ScreeningLevel MinimumValue = new ScreeningLevel(MinValue);

        /// <summary>
        ///     <para>The maximum valid <see cref="Value"/> of a screening level (25 dB).</para>
        /// </summary>
        public static readonly ScreeningLevel MaximumValue = new ScreeningLevel(MaxValue);

        /// <summary>
        ///     <para>The default <see cref="Value"/> of a screening level (25 dB).</para>
        /// </summary>
        public static readonly ScreeningLevel DefaultValue = new ScreeningLevel(25);

        #endregion

        #region Private Constants

        /// <summary>
        /// These bounds mirror the public limits. Acceptance depends only on ValidValues.
        /// </summary>
        private const int MinValue = 20;
        private const int MaxValue = 25;

        #endregion

        #region Private Members

        /// <summary>
        /// Only 20 and 25 are valid. For example, 22 throws.
        /// </summary>
        private List<int> ValidValues = new List<int> { 20, 25 };

        #endregion

        #region Public Properties

        public int Value { get; private set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Throws through ConstraintUtil when value is not 20 or 25.
        /// </summary>
        public ScreeningLevel(int value)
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
        ///     <para>The <see cref="ScreeningLevel.Value"/> as text.</para>
        ///     <para>When <see langword="null"/> or white space, the default value is returned.</para>
        /// </param>
        /// <returns>
        ///     <para>Internal <see cref="string"/> <paramref name="value"/> converted to <see cref="int"/>.</para>
        /// </returns>
        public static int Convert(string value)
        {
            // Blank text maps to the default level of 25.
            if (string.IsNullOrWhiteSpace(value))
            {
                return DefaultValue.Value;
            }

            int uConvValue;
            // The parse result is ignored. The constructor below is what rejects values that are
            // not allowed.
            ParseUtil.TryParseInt(value, out uConvValue);

            // Building an instance only for its Value applies the ValidValues check.
            return new ScreeningLevel(uConvValue).Value;
        }

        /// <summary>
        ///     <para>Format <see cref="ScreeningLevel"/> to display <see cref="string"/>.</para>
        /// </summary>
        /// <param name="screeningLevel">
        ///     <para>The <see cref="ScreeningLevel"/>.</para>
        /// </param>
        /// <returns>
        ///     <para>New display <see cref="string"/>.</para>
        /// </returns>
        public static string Format(ScreeningLevel screeningLevel)
        {
            // Produces text such as "25 dB". A null argument gives an empty string.
            return screeningLevel == null ? string.Empty : string.Format("{0} {1}", screeningLevel.Value, Resources.Db);
        }

        #endregion
    }
}
