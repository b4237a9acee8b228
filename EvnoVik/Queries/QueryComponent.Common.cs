using System;
using System.Collections.Generic;
using System.Linq;
using EvnoVik.Helper;
using EvnoVik.ModelData.PureTone.Binaural;
using EvnoVik.ModelData.Speech.SRT;

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        #region Common

        /// <summary>
        /// Removes each given point from the test and drops its measurement condition once no other
        /// point refers to that condition's GUID. A null test, or a null or empty list, does
        /// nothing.
        /// </summary>
        private static void RemovePointsFromSpeechTest(SpeechDataSpeechTest test
            , List<SpeechPointsRecord> removedPoints)
        {
            if (test == null)
                return;

            if (removedPoints != null && removedPoints.Any())
            {
                foreach (var point in removedPoints)
                {
                    // The point is removed before the check below, so the check sees only what
                    // remains. Copies equal to the removed point are not counted as remaining.
                    test.SpeechResultPoint.Remove(point);
                    
                    //has no more point, remove the corresponding condition
                    if (test.SpeechResultPoint
                        .FirstOrDefault(p => p != null 
                            && p.SpeechMeasConditionGUID == point.SpeechMeasConditionGUID 
                            && !p.Equals(point)) == null)
                    {
                        var condition = test.SpeechMeasurementConditions.FirstOrDefault(
                            c => c != null && c.GUID == point.SpeechMeasConditionGUID);
                        
                        test.SpeechMeasurementConditions.Remove(condition);
                    }
                }
            }
        }
        /// <summary>
        /// Get all the points with not applying bilaterl logic (SF) and black symbol (non-masking)
        /// </summary>
        /// <param name="t">Pure tone test</param>
        /// <returns>match points</returns>
        public static IEnumerable<AudTonePointRecord> GetPureToneBlackNonBilateralSfPoints(PureToneDataPureToneTest t)
        {
            var pointList = new List<AudTonePointRecord>();
            // A null test yields an empty list, never null.
            if (t != null)
            {
                // Keeps free-field points drawn with a black symbol for this test type whose
                // condition does not apply bilateral logic.
                pointList = t.AudTonePoint.Where(p =>
                                                 p.IsFFConduction && p.UsingBlackSymbol(t.TestType) &&
                                                 !p.Wrapper.Condition.ApplyBilateralLogic).ToList();
            }

            return pointList;
        }

        /// <summary>
        /// Get AC points at standard frequencies within the normal range from one side
        /// of the pure tone test
        /// </summary>
        /// <param name="toneTest">Pure tone test</param>
        /// <param name="earSide">Ear side</param>
        /// <returns>point list only for calculation</returns>
        public static IEnumerable<AudTonePointRecord> GetOneSideStardardHzACPointsFromTest(PureToneDataPureToneTest toneTest, EarSide earSide)
        {
            var helper = new Frequencies();
            var onesidePoints = GetOneSidePointsFromPureToneTest(toneTest, earSide, visibleOnly:true);
            if (onesidePoints == null)
                return null;

            // Bounds are inclusive, so a standard frequency equal to the NormalRange minimum or
            // maximum is kept. Only air-conduction points pass.
            var resultPoints = onesidePoints.Where(p => helper.IsStandardHzFrequency(p.StimulusFrequency)
                && p.StimulusFrequency >= helper.NormalRange.Min() && p.StimulusFrequency <= helper.NormalRange.Max()
                && p.IsACConduction);
            if (resultPoints == null)
                return null;

            // Materialized so callers get a fixed list rather than a deferred query.
            return resultPoints.ToList();
        }

        #endregion
    }
}
