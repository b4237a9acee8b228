using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Util;
using System.Collections.Generic;
using ValbeLia.ObdeVo.Framework.Constraints;

namespace ValbeLia.ObdeVo.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     <para>Represents a screening result total score.</para>
    /// </summary>
    public sealed class ScreeningResultTotal
    {
        #region Public Constants

        /// <summary>
        ///     <para>The minimum valid <see cref="Value"/> of a screening result total score (0).</para>
        /// </summary>
        public static readonly ScreeningResultTotal MinimumValue = new ScreeningResultTotal(MinValue);

        /// <summary>
        ///     <para>The maximum valid <see cref="Value"/> of a screening result total score (4).</para>
        /// </summary>
        public static readonly ScreeningResultTotal MaximumValue = new ScreeningResultTotal(MaxValue);

        /// <summary>
        ///     <para>The default <see cref="Value"/> of a screening result total score (0).</para>
        /// </summary>
        public static readonly ScreeningResultTotal DefaultValue = new ScreeningResultTotal(0);

        #endregion

        #region Private Constants

        private const int MinValue = 0;
        private const int MaxValue = 4;

        #endregion

        #region Private Members

        /// <summary>
        /// Every integer from 0 to 4 is valid, which matches MinValue..MaxValue.
        /// </summary>
        private List<int> ValidValues = new List<int> { 0, 1, 2, 3, 4 };

        #endregion

        #region Public Properties

        public int Value { get; private set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Throws through ConstraintUtil for any value outside 0..4.
        /// </summary>
        public ScreeningResultTotal(int value)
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
        ///     <para>The <see cref="ScreeningResultTotal.Value"/> as text.</para>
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

            // For example, "3" returns 3 and "5" throws.
            return new ScreeningResultTotal(uConvValue).Value;
        }

        #endregion
    }
}
