using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Util;
using System.Collections.Generic;
using ValbeLia.ObdeVo.Framework.Constraints;

namespace ValbeLia.ObdeVo.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     <para>Represents a screening pass criteria.</para>
    /// </summary>
    public sealed class ScreeningPassCriteria
    {
        #region Public Constants

        /// <summary>
        ///     <para>The minimum valid <see cref="Value"/> of a screening pass criteria (2).</para>
        /// </summary>
        public static readonly ScreeningPassCriteria MinimumValue = new ScreeningPassCriteria(MinValue);

        /// <summary>
        ///     <para>The maximum valid <see cref="Value"/> of a screening pass criteria (4).</para>
        /// </summary>
        public static readonly ScreeningPassCriteria MaximumValue = new ScreeningPassCriteria(MaxValue);

        /// <summary>
        ///     <para>The default <see cref="Value"/> of a screening pass criteria (2).</para>
        /// </summary>
        public static readonly ScreeningPassCriteria DefaultValue = new ScreeningPassCriteria(2);

        #endregion

        #region Private Constants

        private const int MinValue = 2;
        private const int MaxValue = 4;

        /// <summary>
        /// Criteria text may carry this prefix, for example "&gt;=3". It is removed before parsing.
        /// </summary>
        private const string GreaterThanEqualTo = ">=";

        #endregion

        #region Private Members

        /// <summary>
        /// The allowed values are 2, 3 and 4 inclusive.
        /// </summary>
        private List<int> ValidValues = new List<int> { 2, 3, 4 };

        #endregion

        #region Public Properties

        public int Value { get; private set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Throws through ConstraintUtil unless value is 2, 3 or 4.
        /// </summary>
        public ScreeningPassCriteria(int value)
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
        ///     <para>The <see cref="ScreeningPassCriteria.Value"/> as text.</para>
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
            // For example, ">=3" becomes "3", which yields 3. Text without the prefix is parsed as
            // it is. The parse result is not checked.
            ParseUtil.TryParseInt(value.Replace(GreaterThanEqualTo, string.Empty), out uConvValue);

            // Building an instance only for its Value applies the ValidValues check, so ">=5"
            // throws.
            return new ScreeningPassCriteria(uConvValue).Value;
        }

        #endregion
    }
}
