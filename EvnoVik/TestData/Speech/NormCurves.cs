/*
 * Reads the four speech norm curves from session settings (phone and free field, each multi and
 * single) and turns them into points, with intensity as X and percentage as Y. Every getter
 * returns an empty list when the settings or their SpeechNormCurves are null. GetCurveData stops
 * at the first point whose intensity is below -10, so only the leading run of points at or above
 * -10 comes back.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.TestData.Speech
{
    public static class NormCurveHelper
    {
        public static bool HasCurveData(AudSessionAudSettings audSettings)
        {
            // The non-short-circuit | checks all four curves. A curve counts only if it has a
            // point with intensity at least -10 and a positive percentage. Null settings make each
            // operand null, which is not equal to true, so the result is false.
            return audSettings?.SpeechNormCurves?.PhoneMultiCurve.Any(x => x.Intensity >= -10 && x.Percentage > 0) == true | 
                audSettings?.SpeechNormCurves?.PhoneSingleCurve.Any(x => x.Intensity >= -10 && x.Percentage > 0) == true | 
                audSettings?.SpeechNormCurves?.FFMultiCurve.Any(x => x.Intensity >= -10 && x.Percentage > 0) == true | 
                audSettings?.SpeechNormCurves?.FFSingleCurve.Any(x => x.Intensity >= -10 && x.Percentage > 0) == true;
        }

        public static IEnumerable<NormCurveData> GetPhoneSingleCurveData(AudSessionAudSettings audSettings)
        {
            return GetCurveData(audSettings?.SpeechNormCurves?.PhoneSingleCurve);
        }

        public static IEnumerable<NormCurveData> GetPhoneMultiCurveData(AudSessionAudSettings audSettings)
        {
            return GetCurveData(audSettings?.SpeechNormCurves?.PhoneMultiCurve);
        }

        public static IEnumerable<NormCurveData> GetFreeFieldSingleCurveData(AudSessionAudSettings audSettings)
        {
            return GetCurveData(audSettings?.SpeechNormCurves?.FFSingleCurve);
        }

        public static IEnumerable<NormCurveData> GetFreeFieldMultiCurveData(AudSessionAudSettings audSettings)
        {
            return GetCurveData(audSettings?.SpeechNormCurves?.FFMultiCurve);
        }

        private static IEnumerable<NormCurveData> GetCurveData(List<NormCurveDataTypeXYData> sessionCurve)
        {
            var list = new List<NormCurveData>();
            if(sessionCurve == null)
            {
                return list;
            }

            foreach (var item in sessionCurve)
            {
                if (item.Intensity < -10)
                {
                    // Example: intensities 0, 10, -20, 30 give points for 0 and 10 only, and a
                    // leading -20 gives an empty list.
                    break;
                }
                list.Add(new NormCurveData(item.Intensity, item.Percentage));
            }
            return list;
        }
    }

    /// <summary>
    /// An immutable pair; GetCurveData fills X with intensity and Y with percentage.
    /// </summary>
    public struct NormCurveData
    {
        public NormCurveData(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; }
		public double Y { get; }
    }
}
