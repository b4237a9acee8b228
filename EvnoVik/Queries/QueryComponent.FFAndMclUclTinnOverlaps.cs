using System;
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        #region FF + HC (MASK, MASK_NR, MASK_TEMPLATE)
        public static IEnumerable<AudTonePointRecord> GetFFHearConditionAndFFPointsInTheSameLocation(HearingConditionDevice hc, PureToneDataPureToneTest test, EarSide earSide, int intensityLevel, int frequency, bool bothSide, out bool hasBoth)
        {
            // When no group has this level, FirstOrDefault yields a default pair whose Value is
            // null. samePoints is then null, and the null-conditional chains below keep hasBoth
            // false.
            var samePoints = GetFFHearConditionFFIntensityLevelPointsDictionaryByFrequency(hc, test, earSide, frequency, bothSide).FirstOrDefault(p => p.Key == intensityLevel).Value;
            var ffPoints = samePoints?.Where(p => p.ConductionType == SymbolConductionTypes.FF);
            var conductionType = MapHearConditionToSymbolCunductionType(hc);
            // The != FF guard keeps plain FF points out of this set even if the mapped type were
            // FF, so hasBoth needs two distinct kinds at one location.
            var hcPoints = samePoints?.Where(p => p.ConductionType == conductionType && p.ConductionType != SymbolConductionTypes.FF);
            hasBoth = ffPoints != null && ffPoints.Any() && hcPoints != null && hcPoints.Any();
            // Returns every point at the location, not only the FF and hearing-condition ones.
            return OrderPointsByImageIndex(earSide, samePoints);
        }
        #endregion

        #region FF
        //get all FF points of comparing neat and hearing condition by frequency
        //the return dictionary is using hearing level as key and list of AudTonePointRecord as value
        public static Dictionary<int, List<AudTonePointRecord>> GetFFIntensityLevelPointsDictionaryByFrequency(PureToneDataPureToneTest test, EarSide earSide, int frequency, HearingConditionDevice hearingCondition, bool bothSide = false)
        {
            var dicFrequencyPoints = new Dictionary<int, List<AudTonePointRecord>>();
            var allPoints = GetAllPointsFromPureToneTest(test);
            var allMeasConditions = GetAllMeasConditionFromPureToneTest(test);

            List<string> condGUIDs = null;
            if(!bothSide) //the overlapping must have same side, used for NEAT/HC comparison
            {
                // A condition qualifies only if it has this ear, free-field output and the
                // requested hearing condition.
                condGUIDs = allMeasConditions.Where(c => c.EarSide == earSide && c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && c.HearingCondition == hearingCondition).Select(g => g.GUID).ToList();
            }
            else //the overlapping isn't necessary to have the same side, used for comparison between the two ff
            {
                condGUIDs = allMeasConditions.Where(c => c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && c.HearingCondition == hearingCondition).Select(g => g.GUID).ToList();
            }

            // Groups the qualifying points at this frequency by level; for example, levels 40, 40
            // and 55 give key 40 with two points and key 55 with one.
            var groupedPoints = allPoints.Where(p => p != null && condGUIDs.Contains(p.AudMeasConditionGUID) && p.StimulusFrequency == frequency).GroupBy(g => g.StimulusLevel);
            if (groupedPoints == null) return null;

            // GroupBy already makes the keys unique, so ToDictionary cannot hit a duplicate key
            // here.
            return groupedPoints.OrderBy(g => g.Key).ToDictionary(g => g.Key, g => g.ToList());
        }

        //searching for black FF points and colored FF points from two speakers
        //if black FF points existing, then using black FF as base comparing with colored FF points
        /// <param name="test"></param>
        /// <param name="earSide"></param>
        /// <param name="intensityLevel"></param>
        /// <param name="frequency"></param>
        /// <param name="hearingCondition"></param>
        /// <param name="hasBoth">if colored points exists</param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetBlackFFAndColoredFFInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide, int intensityLevel, int frequency, HearingConditionDevice hearingCondition, bool bothSide, out bool hasBoth)
        {
            var samePoints = GetFFIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, hearingCondition, bothSide).FirstOrDefault(p => p.Key == intensityLevel).Value;
            // Black points are the unoccluded statuses, with or without a response.
            var blackPoints = samePoints?.Where(p => p.TonePointStatus == PointStatus.Normal || p.TonePointStatus == PointStatus.NoResponse);
            var redPoints = samePoints?.Where(p => p.TonePointStatus == PointStatus.NonTestEarOccluded || p.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse);
            // True only when both a black and an occluded point share this frequency and level.
            hasBoth = blackPoints != null && blackPoints.Any() && redPoints != null && redPoints.Any();
            return OrderPointsByImageIndex(earSide, samePoints);
        }

        //search and mark for Black FF and Colored FF overlap type
        public static IEnumerable<AudTonePointRecord> MarkBlackFFColoredFFOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency, HearingConditionDevice hearingCondition)
        {
            var hasBoth = false;
            // With bothSide true the condition filter ignores the ear side, so Left only affects
            // the ordering of the result.
            var samePoints = GetBlackFFAndColoredFFInTheSameLocation(test, EarSide.Left, dbLevel, frequency, hearingCondition, true, out hasBoth);
            if (samePoints == null) return null;

            var overlapPoints = samePoints.Where(p => p != null && (p.TonePointStatus == PointStatus.NonTestEarOccluded || p.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse));
            if (overlapPoints == null) return null;
            // Flags are cleared before the hasBoth check so that a location which no longer holds
            // both kinds loses earlier marks. Only the occluded points are flagged; the black ones
            // serve as the base.
            ResetSameKindOverlapFlags(overlapPoints);
            if (overlapPoints.Any() && hasBoth)
            {
                MarkPointsSameKindOverlapType(samePoints, overlapPoints);
                return overlapPoints;
            }

            return null;
        }

        //get two colored points that come from both side, get the ff points
        //it search the points that in the same location
        //Get both Speaker points, point group filter by frequency and level
        public static IEnumerable<AudTonePointRecord> GetTwoSideFFPointsInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide, int intensityLevel, int frequency, HearingConditionDevice hearingCondition, bool bothSide, out bool hasBoth)
        {
            var ffTwoSidePoints = GetFFIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, hearingCondition, bothSide).FirstOrDefault(p => p.Key == intensityLevel).Value;
            var thisEarPoints = ffTwoSidePoints?.Where(p => p.Wrapper.Condition.EarSide == earSide);
            var otherEarPoints = ffTwoSidePoints?.Where(p => p.Wrapper.Condition.EarSide == earSide.OppositeSideEar());
            // Needs points from both ears at the same frequency and level.
            hasBoth = (thisEarPoints != null && thisEarPoints.Any() && otherEarPoints != null && otherEarPoints.Any());
            return OrderPointsByImageIndex(earSide, ffTwoSidePoints);
        }

        //overlapping of FF+HC that have payout on white and masking on red from both side
        public static void MarkFFPointsOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency, HearingConditionDevice hearingCondition)
        {
            // Order matters: the first call resets the same-kind flags of all occluded points,
            // including the left ones the second call marks. Swapping the calls would clear those
            // marks.
            MarkBlackFFColoredFFOverlapType(test, dbLevel, frequency, hearingCondition);
            MarkTwoColoredFFFromBothSideOverlapType(test, dbLevel, frequency, hearingCondition);
        }

        /// <summary>
        /// If the colored points exists, then also mark them
        /// </summary>
        /// <param name="test"></param>
        /// <param name="dbLevel"></param>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> MarkFFHearConditionFFOverlapType(HearingConditionDevice hc, PureToneDataPureToneTest test, int dbLevel, int frequency)
        {
            var hasBoth = false;
            var samePoints = GetFFHearConditionAndFFPointsInTheSameLocation(hc, test, EarSide.Left, dbLevel, frequency, true, out hasBoth);
            if (samePoints == null) return null;
            // Here the overlap points are the hearing-condition points, and the plain FF points
            // are the base they are compared against.
            var conductionType = MapHearConditionToSymbolCunductionType(hc);
            var overlapPoints = samePoints.Where(p => p != null && p.ConductionType == conductionType && p.ConductionType != SymbolConductionTypes.FF);
            if (overlapPoints == null) return null;
            // This pair uses ResetOverlapFlags and MarkPointsOverlapType rather than the same-kind
            // variants used between FF points.
            ResetOverlapFlags(overlapPoints);
            if (overlapPoints.Any() && hasBoth)
            {
                MarkPointsOverlapType(samePoints, overlapPoints);
                return overlapPoints;
            }

            return null;
        }

        //overlapping of Free Field that have payout on white and masking on red from both side
        public static IEnumerable<AudTonePointRecord> MarkTwoColoredFFFromBothSideOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency, HearingConditionDevice hearingCondition)
        {
            var hasBoth = false;
            var samePoints = GetTwoSideFFPointsInTheSameLocation(test, EarSide.Left, dbLevel, frequency, hearingCondition, true, out hasBoth);
            // Only occluded points take part, so black points at the same location are not counted
            // in this pairing.
            var maskingPoints = samePoints?.Where(p => p.TonePointStatus == PointStatus.NonTestEarOccluded || p.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse);
            if (maskingPoints == null) return null;
            // Marking only the left test ear's points flags each two-sided pair once, from one
            // side.
            var overlapPoints = maskingPoints.Where(p => p != null && p.Wrapper.Condition.EarSide == EarSide.Left); //only get the left test ear ff
            if (overlapPoints == null) return null;
            // No reset here; this relies on MarkBlackFFColoredFFOverlapType having reset these
            // points first.
            if (overlapPoints.Any() && hasBoth)
            {
                MarkPointsSameKindOverlapType(maskingPoints, overlapPoints, false);
                return overlapPoints;
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Unlike the FF version, conditions are not filtered by signal output or hearing
        /// condition; with bothSide every condition of the test counts.
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetMclUclTinnIntensityLevelPointsDictionaryByFrequency(PureToneDataPureToneTest test, EarSide earSide, int frequency, bool bothSide = false)
        {
            var dicFrequencyPoints = new Dictionary<int, List<AudTonePointRecord>>();
            var allPoints = GetAllPointsFromPureToneTest(test);
            var allMeasConditions = GetAllMeasConditionFromPureToneTest(test);

            List<string> condGUIDs = null;
            if(!bothSide) //the overlapping must have same side
            {
                condGUIDs = allMeasConditions.Where(c => c.EarSide == earSide).Select(g => g.GUID).ToList();
            }
            else //the overlapping isn't necessary to have the same side
            {
                condGUIDs = allMeasConditions.Select(g => g.GUID).ToList();
            }

            var groupedPoints = allPoints.Where(p => p != null && condGUIDs.Contains(p.AudMeasConditionGUID) && p.StimulusFrequency == frequency).GroupBy(g => g.StimulusLevel);
            if (groupedPoints == null) return null;

            // Keys are unique levels, as in the FF version.
            return groupedPoints.OrderBy(g => g.Key).ToDictionary(g => g.Key, g => g.ToList());
        }

        public static void MarkMclUclTinnPointsOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency)
        {
            // Same order rule as the FF pair: the first call resets the same-kind flags of all
            // non-black points, so it must run before the two-sided marking.
            MarkMclUclTinnBlackSymColoredSymOverlapType(test, dbLevel, frequency);
            MarkMclUclTinnTwoColoredBothSideOverlapType(test, dbLevel, frequency);
        }

        /// <summary>
        /// Marks the MCL_UCL_TINN Black Sym and Colored Sym Overlap Type.
        /// </summary>
        /// <param name="test"></param>
        /// <param name="dbLevel"></param>
        /// <param name="frequency"></param>
        public static IEnumerable<AudTonePointRecord> MarkMclUclTinnBlackSymColoredSymOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency)
        {
            var hasBoth = false;
            var samePoints = GetMclUclTinnBlackSymAndColoredSymInTheSameLocation(test, EarSide.Left, dbLevel, frequency, true, out hasBoth);
            if (samePoints == null) return null;

            // Colored points are those not drawn with the black symbol for their own test type.
            var overlapPoints = samePoints.Where(p => p != null && !p.UsingBlackSymbol(p.Wrapper.Condition.TestType));
            if (overlapPoints == null) return null;
            // Cleared before the hasBoth check so stale marks go when the black symbol is gone.
            ResetSameKindOverlapFlags(overlapPoints);
            if (overlapPoints.Any() && hasBoth)
            {
                MarkPointsSameKindOverlapType(samePoints, overlapPoints);
                return overlapPoints;
            }

            return null;
        }

        //overlapping of MCL, UCL, or TINN that have payout on white and masking on red from both side
        public static IEnumerable<AudTonePointRecord> MarkMclUclTinnTwoColoredBothSideOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency)
        {
            var hasBoth = false;
            var samePoints = GetMclUclTinnTwoSidePointsInTheSameLocation(test, EarSide.Left, dbLevel, frequency, true, out hasBoth);
            if (samePoints == null) return null;

            var coloredPoints = samePoints.Where(p => !p.UsingBlackSymbol(p.Wrapper.Condition.TestType));
            if (coloredPoints == null) return null;
            // Only the left test ear is marked, so each two-sided pair is flagged once.
            var overlapPoints = coloredPoints.Where(p => p != null && p.Wrapper.Condition.EarSide == EarSide.Left);//only get the left test ear ff
            if (overlapPoints == null) return null;
            if (overlapPoints.Any() && hasBoth)
            {
                MarkPointsSameKindOverlapType(coloredPoints, overlapPoints, false);
                return overlapPoints;
            }

            return null;
        }

        #region Query on point assembly
        /// <summary>
        /// this method is searching for black FF points and colored both
        /// side FF points if black FF points existing, then using black FF as
        /// base comparing with colored FF points
        /// </summary>
        /// <param name="test"></param>
        /// <param name="earSide"></param>
        /// <param name="intensityLevel"></param>
        /// <param name="frequency"></param>
        /// <param name="hasBoth"> if colored points exists</param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetMclUclTinnBlackSymAndColoredSymInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide, int intensityLevel, int frequency, bool bothSide, out bool hasBoth)
        {
            var samePoints = GetMclUclTinnIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, bothSide).FirstOrDefault(p => p.Key == intensityLevel).Value;

            // ToList makes the black set a fixed list, so the Contains check on the next line does
            // not rerun the query.
            var blackPoints = samePoints?.Where(p => p.UsingBlackSymbol(p.Wrapper.Condition.TestType))?.ToList();
            // With no black points every point counts as red, but hasBoth still stays false
            // because the black set is empty.
            var redPoints = (blackPoints is null || !blackPoints.Any()) ? samePoints : samePoints?.Where(p => !blackPoints.Contains(p));

            hasBoth = blackPoints != null && blackPoints.Any() && redPoints != null && redPoints.Any();
            return OrderPointsByImageIndex(earSide, samePoints);
        }

        /// <summary>
        /// search for two colored points that come from both side, get the ff points
        /// </summary>
        /// <param name="test"></param>
        /// <param name="earSide"></param>
        /// <param name="intensityLevel"></param>
        /// <param name="frequency"></param>
        /// <param name="hasBoth"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetMclUclTinnTwoSidePointsInTheSameLocation(PureToneDataPureToneTest test, EarSide earSide, int intensityLevel, int frequency, bool bothSide, out bool hasBoth)
        {
            var ffTwoSidePoints = GetMclUclTinnIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, bothSide).FirstOrDefault(p => p.Key == intensityLevel).Value;
            var thisEarPoints = ffTwoSidePoints?.Where(p => p.Wrapper.Condition.EarSide == earSide);
            var otherEarPoints = ffTwoSidePoints?.Where(p => p.Wrapper.Condition.EarSide == earSide.OppositeSideEar());
            hasBoth = (thisEarPoints != null && thisEarPoints.Any() && otherEarPoints != null && otherEarPoints.Any());
            return OrderPointsByImageIndex(earSide, ffTwoSidePoints);
        }
        #endregion

        //query for the AC and BC points in the same location
        //input points must be grouped data with the same Y-axes value and X-axes value
        public static IEnumerable<AudTonePointRecord> GetACBCPointsInTheSameLocation(IEnumerable<AudTonePointRecord> allPoints, out bool hasBoth)
        {
            // Only HL tests take part, and only air- or bone-conduction symbols. The input must
            // already be one frequency and level.
            var samePoints = allPoints?.Where(p => (p.ConductionType.IsBCConduction() || p.ConductionType.IsACConduction()) && p.Wrapper.Condition.TestType == AudTestType.HL);
            var bcPoints = samePoints?.Where(p => p.ConductionType.IsBCConduction());
            var acPoints = samePoints?.Where(p => p.ConductionType.IsACConduction());
            // True only when at least one AC and one BC point share the location.
            hasBoth = bcPoints != null && bcPoints.Any() && acPoints != null && acPoints.Any();
            // Highest CreationIndex comes first.
            return samePoints?.OrderByDescending(r => r.CreationIndex);
        }

        //Query and Mark the AC and BC Overlap Type
        //get ac and bc points has overlapping and mark them with overlapping type
        public static IEnumerable<AudTonePointRecord> MarkACBCOverlapType(PureToneDataPureToneTest test, int dbLevel, int frequency)
        {
            var hasBoth = false;
            var samePoints = GetACBCPointsInTheSameLocation(test, EarSide.Left, dbLevel, frequency, true, out hasBoth);
            if (samePoints == null) return null;

            ////only mark BC points
            var overlapPoints = samePoints.Where(p => p != null && p.ConductionType.IsBCConduction());
            if (overlapPoints == null) return null;
            // Only BC points are reset and marked; AC points keep whatever flags they had.
            ResetOverlapFlags(overlapPoints);
            if (overlapPoints.Any() && hasBoth)
            {
                MarkPointsOverlapType(samePoints, overlapPoints);
                return overlapPoints;
            }

            return null;
        }
    }
}
