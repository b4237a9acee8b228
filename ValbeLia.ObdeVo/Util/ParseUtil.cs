using System.Globalization;

namespace ValbeLia.ObdeVo.Util
{
    public static class ParseUtil
    {
        /// <summary>
        /// Parses invariant-culture integer text; on failure returns false and sets result to 0.
        /// </summary>
        public static bool TryParseInt(string value, out int result)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }
    }
}
