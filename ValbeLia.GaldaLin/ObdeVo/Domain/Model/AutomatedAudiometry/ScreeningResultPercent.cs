using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Util;
using System.Collections.Generic;
using ValbeLia.ObdeVo.Framework.Constraints;

namespace ValbeLia.ObdeVo.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     <para>Represents a screening result percent.</para>
    /// </summary>
    public sealed class ScreeningResultPercent
    {
        #region Public Constants

        /// <summary>
        ///     <para>The minimum valid <see cref="Value"/> of a screening result percent (0 %).</para>
        /// </summary>
        public static readonly ScreeningResultPercent MinimumValue = new ScreeningResultPercent(MinValue);

        /// <summary>
        ///     <para>The maximum valid <see cref="Value"/> of a screening result percent (100 %).</para>
        /// </summary>
        public static readonly ScreeningResultPercent MaximumValue = new ScreeningResultPercent(MaxValue);

        /// <summary>
        ///     <para>The default <see cref="Value"/> of a screening result percent (0 %).</para>
        /// </summary>
        public static readonly ScreeningResultPercent DefaultValue = new ScreeningResultPercent(0);

        #endregion

        #region Private Constants

        private const int MinValue = 0;
        private const int MaxValue = 100;

        #endregion

        #region Private Members

        /// <summary>
        /// Only steps of 25 are valid, so for example 30 throws even though it lies within 0..100.
        /// </summary>
        private List<int> ValidValues = new List<int> { 0, 25, 50, 75, 100 };

        #endregion

        #region Public Properties

        public int Value { get; private set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Throws through ConstraintUtil unless value is 0, 25, 50, 75 or 100.
        /// </summary>
        public ScreeningResultPercent(int value)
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
        ///     <para>The <see cref="ScreeningResultPercent.Value"/> as text.</para>
        ///     <para>When <see langword="null"/> or white space, the default value is returned.</para>
        /// </param>
        /// <returns>
        ///     <para>Internal <see cref="string"/> <paramref name="value"/> converted to <see cref="int"/>.</para>
        /// </returns>
        public static int Convert(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return DefaultValue.Value;
            }

            int uConvValue;
            // Text that is no number is rejected like a value outside the list; the constructor
            // below validates the resulting value.
            if (!ParseUtil.TryParseInt(value, out uConvValue))
            {
                throw new FrameworkException(value + " is not a number");
            }

            // For example, "75" returns 75 and "80" throws.
            return new ScreeningResultPercent(uConvValue).Value;
        }

        #endregion
    }
}
