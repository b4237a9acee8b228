#region

using System.Collections.Generic;
using System.Linq;
using EvnoVik.Helper;

#endregion

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        /// <summary>
        /// Returns the last point in PureToneData with Visible. 
        /// </summary>
        public static AudTonePointRecord GetLastVisiblePureTonePointInPureToneData(PureToneData toneData)
        {
            AudTonePointRecord output = null;
            IEnumerable<AudTonePointRecord> allVisiblePoints = GetAllVisiblePointsFromPureToneData(toneData);

            if (allVisiblePoints != null && allVisiblePoints.Any())
            {
                // The sequence is in descending CreationIndex, so the first element is the newest
                // visible point.
                output = allVisiblePoints.FirstOrDefault();//already sorted by CreationIndex  
            }

            return output;
        }

        /// <summary>
        /// Returns all visible points in PureToneData ordered by CreativeIndex.
        /// </summary>  
        public static IEnumerable<AudTonePointRecord> GetAllVisiblePointsFromPureToneData(PureToneData toneData)
        {
            return GetAllPointsFromPureToneData(toneData, true);
        }

        /// <summary>  
        /// Returns all points in PureToneData ordered by CreativeIndex.
        /// </summary>
        /// <param name="visibleOnly">if true, will return visible points, if false, returns visible and invisible points</param>
        public static IEnumerable<AudTonePointRecord> GetAllPointsFromPureToneData(PureToneData toneData, bool visibleOnly = false)
        {
            IEnumerable<AudTonePointRecord> allPoints = toneData?.PureToneTest?.Where(t => t != null && t.AudTonePoint != null).SelectMany(t => t.AudTonePoint).Where(p => p != null);
            // Highest CreationIndex comes first. The result is null when toneData or its
            // PureToneTest is null, so callers must check for null.
            if (visibleOnly) return allPoints?.Where(p => p.Wrapper.IsVisible).OrderByDescending(f => f.CreationIndex);

            return allPoints?.OrderByDescending(f => f.CreationIndex);
        }

        /// <summary>  
        /// Returns all invisible points from a toneTest,including the placement ones, ordered by CreativeIndex. 
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetAllInvisiblePointsFromPureToneTest(PureToneDataPureToneTest toneTest)
        {
            // Null entries are removed before Wrapper is read; a null test or null point list
            // gives null.
            IEnumerable<AudTonePointRecord> allPoints = toneTest?.AudTonePoint?.Where(t => t != null && !t.Wrapper.IsVisible);

            return allPoints?.OrderByDescending(f => f.CreationIndex);
        }

        /// <summary>  
        /// Returns all invisible points with specific conductionType from a toneTest,including the placement ones, ordered by CreativeIndex. 
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetAllInvisiblePointsFromPureToneTest(PureToneDataPureToneTest toneTest, SymbolConductionTypes conductionTypes)
        {
            IEnumerable<AudTonePointRecord> allPoints = GetAllInvisiblePointsFromPureToneTest(toneTest);
            IEnumerable<AudTonePointRecord> output = allPoints?.Where(p => p.ConductionType == conductionTypes);

            return output?.OrderByDescending(f => f.CreationIndex);
        }

        /// <summary>  
        /// Returns all points from a toneTest,including the invisible and placement ones, ordered by CreativeIndex. 
        /// </summary>  
        public static IEnumerable<AudTonePointRecord> GetAllPointsFromPureToneTest(PureToneDataPureToneTest toneTest)
        {
            IEnumerable<AudTonePointRecord> allPoints = toneTest?.AudTonePoint?.Where(t => t != null);

            return allPoints?.OrderByDescending(f => f.CreationIndex);
        }

        /// <summary>
        /// Returns all points from a toneTest ordered by StimulusFrequency. 
        /// if visibleOnly, returns visible points, else returns visible and invisibel points.
        /// </summary> 
        public static IEnumerable<AudTonePointRecord> GetAllVisiblePointsFromPureToneTest(PureToneDataPureToneTest toneTest, bool visibleOnly = false)
        {
            // Ascending by StimulusFrequency; the visibleOnly branch returns a materialized list,
            // the other a deferred query.
            IEnumerable<AudTonePointRecord> allPoints = toneTest?.AudTonePoint?.Where(t => t != null)?.OrderBy(p => p.StimulusFrequency);
            if (visibleOnly)
            {
                return allPoints?.Where(p => p.Wrapper.IsVisible)?.ToList();
            }

            return allPoints;
        }

        /// <summary>
        /// Returns the last point in PureToneData with AC conductionType. 
        /// </summary>
        public static AudTonePointRecord GetLastACPoint(PureToneData toneData)
        {
            AudTonePointRecord output = null;
            if (toneData == null) return output;

            PureToneDataPureToneTest toneTest = GetPureToneTest(toneData, AudTestType.HL);
            if (toneTest == null) return output;

            IEnumerable<AudTonePointRecord> allPoints = GetAllVisiblePointsFromPureToneTest(toneTest, true);

            output = allPoints?.Where(p => p.IsACConduction)?.OrderByDescending(r => r.CreationIndex)?.FirstOrDefault();

            return output;
        }

        /// <summary>
        /// Returns all points from a specific ear  in puretonedata, and order by imageindex.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetOneSidePointsFromPureToneData(PureToneData toneData, EarSide earSide, bool visibleOnly = false)
        {
            // Points come from every test in toneData; their final order is set by
            // OrderPointsByImageIndex.
            List<AudTonePointRecord> oneSidePoints = GetAllPointsFromPureToneData(toneData)?.Where(t => t != null && t.Wrapper.Condition.EarSide == earSide)?.ToList();
            if (visibleOnly)
            {
                return earSide.OrderPointsByImageIndex(oneSidePoints?.Where(p => p.Wrapper.IsVisible)?.ToList());
            }

            return earSide.OrderPointsByImageIndex(oneSidePoints);
        }

        /// <summary>
        /// Returns all points for a side in pureTone test and order by ImageIndex, start from Top.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetOneSidePointsFromPureToneTest(PureToneDataPureToneTest toneTest, EarSide earSide, bool visibleOnly = false)
        {
            // Same as the data-level query, but limited to this one test.
            List<AudTonePointRecord> oneSidePoints = toneTest?.AudTonePoint?.Where(t => t != null && t.Wrapper.Condition.EarSide == earSide)?.ToList();
            if (visibleOnly)
            {
                return earSide.OrderPointsByImageIndex(oneSidePoints?.Where(p => p.Wrapper.IsVisible)?.ToList());
            }

            return earSide.OrderPointsByImageIndex(oneSidePoints);
        }

        /// <summary>
        /// Get the point at the ones with standard Hz values.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetOneSideStardardHzPointsFromPureToneTest(PureToneDataPureToneTest toneTest, EarSide earSide, bool visibleOnly = false)
        {
            Frequencies freqHelper = new Frequencies();

            IEnumerable<AudTonePointRecord> oneSidePoints = GetOneSidePointsFromPureToneTest(toneTest, earSide, visibleOnly);
            // Filters after the per-side ordering, so that order is kept.
            return oneSidePoints?.Where(p => freqHelper.IsStandardHzFrequency(p.StimulusFrequency))?.ToList();
        }

        /// <summary>
        /// Get points from a specific side, order by frequency.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetOneSidePointsFromPureToneTestOrderedByFrequency(PureToneDataPureToneTest toneTest, EarSide earSide, bool visibleOnly = false)
        {
            List<AudTonePointRecord> oneSidePoints = toneTest?.AudTonePoint?.Where(t => t != null && t.Wrapper.Condition.EarSide == earSide)?.OrderBy(p => p.StimulusFrequency)?.ToList();
            if (visibleOnly)
            {
                // Frequency order is kept; the visible filter is deferred over the list.
                return oneSidePoints?.Where(p => p.Wrapper.IsVisible);
            }

            return oneSidePoints;
        }

        //*** AudMeasConditions ***//
        /// <summary>
        /// Returns all AudMeasConditionsRecord from PureToneData. 
        /// </summary>
        public static IEnumerable<AudMeasConditionsRecord> GetAllMeasConditionFromPureToneData(PureToneData toneData)
        {
            // Unlike the other queries, toneData is dereferenced directly, so it must not be null.
            return toneData.PureToneTest?.Where(t => t != null)?.SelectMany(i => i.AudMeasurementConditions);
        }

        /// <summary>
        /// Returns all AudMeasConditionsRecord from PureToneTest. 
        /// </summary>
        public static IEnumerable<AudMeasConditionsRecord> GetAllMeasConditionFromPureToneTest(PureToneDataPureToneTest toneTest)
        {
            return toneTest?.AudMeasurementConditions?.Where(c => c != null);
        }

        /// <summary>
        /// Returns all visible masked AudTonePointRecords in a toneTest.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetAllVisibleMaskedPointsFromPureToneTest(PureToneDataPureToneTest toneTest)
        {
            IEnumerable<AudTonePointRecord> allPoints = GetAllVisiblePointsFromPureToneTest(toneTest, true);

            // Keeps the frequency order from GetAllVisiblePointsFromPureToneTest.
            return allPoints?.Where(p => p.Wrapper.Condition.Masked);
        }

        /// <summary>
        /// Returns all masked AudTonePointRecords in a toneTest.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetAllMaskedPointsFromPureToneTest(PureToneDataPureToneTest toneTest)
        {
            IEnumerable<AudTonePointRecord> allPoints = GetAllPointsFromPureToneTest(toneTest);

            // Keeps the newest-first order from GetAllPointsFromPureToneTest.
            return allPoints?.Where(p => p.Wrapper.Condition.Masked);
        }

        /// <summary>
        /// For AC Masking table: per frequency, if there is only one AC or FF point, use it; if there are more, only use AC.
        /// </summary>
        /// <param name="oneSideMasked">masked points list from one side</param>
        public static List<AudTonePointRecord> GetOneSideMaskedPointsForACMaskingTable(IEnumerable<AudTonePointRecord> oneSideMasked)
        {
            Frequencies freqHelper = new Frequencies();
            List<AudTonePointRecord> results = new List<AudTonePointRecord>();

            //only use AC or FF, not BC
            IEnumerable<AudTonePointRecord> acAndFF = oneSideMasked.Where(r =>
            {
                if (r != null)
                {
                    if (r.IsACConduction || r.IsFFConduction)
                    {
                        // Points outside FullRange never reach the AC table.
                        return freqHelper.FullRange.Contains(r.StimulusFrequency);
                    }
                }
                return false;
            });

            // oneSideMasked must not be null, since Where throws on null; with no usable points
            // the result is an empty list, never null.
            if (!acAndFF.Any()) return results;

            // One entry per frequency, in the order each frequency first appears in the input.
            IEnumerable<IGrouping<int, AudTonePointRecord>> acAndFFGroups = acAndFF.GroupBy(r => r.StimulusFrequency);
            foreach (IGrouping<int, AudTonePointRecord> group in acAndFFGroups)
            {
                if (group.Count() == 1)
                {
                    results.Add(group.ElementAt(0));
                }
                else if (group.Count() > 1)
                {
                    // With several points at one frequency, only the first AC point in input order
                    // is taken, and the other AC and FF points there are dropped; with no AC point
                    // there, the frequency gets no entry.
                    AudTonePointRecord pointForACMasking = group.FirstOrDefault(i => i.IsACConduction);//only AC
                    if (pointForACMasking != null) results.Add(pointForACMasking);
                }
            }

            return results;
        }

        /// <summary>
        /// For BC Masking table: only use BC within the normal range, and if several BC points have the same frequency, only use the last created one.
        /// </summary>
        /// <param name="oneSideMasked">masked points list from one side</param>
        public static List<AudTonePointRecord> GetOneSideMaskedPointsForBCMaskingTable(IEnumerable<AudTonePointRecord> oneSideMasked)
        {
            Frequencies freqHelper = new Frequencies();
            List<AudTonePointRecord> results = new List<AudTonePointRecord>();

            //only use BC within normal range
            IEnumerable<AudTonePointRecord> bc = oneSideMasked.Where(r => r != null && r.IsBCConduction && freqHelper.NormalRange.Contains(r.StimulusFrequency));

            if (!bc.Any()) return results;//if doesn't have any BC point

            IEnumerable<IGrouping<int, AudTonePointRecord>> bcGroups = bc.GroupBy(r => r.StimulusFrequency);
            results = new List<AudTonePointRecord>();

            foreach (IGrouping<int, AudTonePointRecord> group in bcGroups)
            {
                if (group.Count() == 1)
                {
                    results.Add(group.ElementAt(0));
                }
                else if (group.Count() > 1)
                {
                    // The highest CreationIndex wins: BC points at 1000 Hz with indices 3 and 7
                    // yield the one with 7.
                    results.Add(group.OrderBy(i => i.CreationIndex).Last());
                }
            }

            return results;
        }
        /// <summary>
        /// When Add Point, check if need update masking info and  
        /// In which info should be updated when add one AudPoint:
        ///  0， if add AC, then need to update AC_fu and AC_con.
        ///   If add FF, then check if any visible masked AC existed in target frequency, if so, no update needed, if no AC masking is there, then FF need update.
        ///   If add Cond/BC, only update masked points in BC_con.
        /// </summary>
        /// <param name="point">the point to be added</param>
        /// <param name="htlTest">hearing level pure tone test</param>
        public static bool ShouldUpdateMaskInfoOnAddPoint(AudTonePointRecord point, PureToneDataPureToneTest htlTest)
        {
            //when adding a AC point, need to consider updating the whole AC masking frequencies.
            bool updated = false;

            // Adding any AC point always reports an update, masked or not.
            if (point.ConductionType.IsACConduction())
            {
                updated = true;
            }
            else if (point.ConductionType == SymbolConductionTypes.FF)
            {
                // FF only needs an update when the same ear has no visible masked AC point at the
                // same MaskingFrequency, not StimulusFrequency. htlTest must not be null, since
                // Where is called on the result.
                AudTonePointRecord result = GetAllVisibleMaskedPointsFromPureToneTest(htlTest).Where(p => p != null && p.Wrapper.Condition.EarSide == point.Wrapper.Condition.EarSide && p.ConductionType.IsACConduction() && p.MaskingFrequency == point.MaskingFrequency)?.FirstOrDefault();

                if (result == null)
                {
                    updated = true;
                }
            }
            else if (point.Wrapper.Condition.Masked)
            {
                //cond_fu & cond_con
                updated = true;
            }

            return updated;
        }
        /// <summary>
        /// Check if need update Masking Info when remove an Visible point from htlTest:
        ///  In which info should be updated when remove one AudPoint:
        /// 0. if remove AC, then need update AC_fu, and AC_Con. 
        ///  if there's FF masking exsits in AC masking, then  AC_con = FF; else, leave empty
        ///  if remove FF, only check the existance of AC masking, if there's one left, FF is not needed to update; if not, FF should update to Null.
        ///  if remove Cond/BC, only check the existance of BC for the target frequency, if not, should leave empty; else, then need update the one left as max as BC_con.
        /// </summary>
        /// <param name="point">the point to be removed</param>
        /// <param name="htlTest">hearing level pure tone test</param>
        /// <param name="updatedInfo">return null is no update, empty if need update to null, else return right updated info.</param>
        public static bool ShouldUpdateMaskInfoOnRemovePoint(AudTonePointRecord point, PureToneDataPureToneTest htlTest, out string updatedInfo)
        {
            bool shouldUpdated = false;
            // Empty is the default result, so every branch that reports an update without setting
            // a level means clear the info.
            updatedInfo = string.Empty;

            if (SymbolConductionTypesExtension.IsACConduction(point.ConductionType))
            {
                // Removing AC hands the masking level of a visible masked FF point on the same ear
                // and masking frequency to AC; without one, updatedInfo stays empty, which means
                // clear.
                AudTonePointRecord ffPoint = GetAllVisibleMaskedPointsFromPureToneTest(htlTest).Where(p => p != null && p.Wrapper.Condition.EarSide == point.Wrapper.Condition.EarSide && p.ConductionType == SymbolConductionTypes.FF && p.MaskingFrequency == point.MaskingFrequency)?.FirstOrDefault();
                if (ffPoint != null)
                {
                    updatedInfo = ffPoint.MaskingLevel.ToString();
                    shouldUpdated = true;
                }
                else
                {
                    shouldUpdated = true; //the only one AC in the selected frequency, rolling back mask Info to empty.
                }
            }
            else if (point.ConductionType == SymbolConductionTypes.FF)
            {
                // Removing FF needs an update only when no visible masked AC point is left at that
                // masking frequency; updatedInfo then stays empty.
                AudTonePointRecord acPoint = GetAllVisibleMaskedPointsFromPureToneTest(htlTest).Where(p => p != null && p.Wrapper.Condition.EarSide == point.Wrapper.Condition.EarSide && p.ConductionType.IsACConduction() && p.MaskingFrequency == point.MaskingFrequency)?.FirstOrDefault();
                if (acPoint == null)
                {
                    shouldUpdated = true;
                }
            }
            else
            {
                // The point being removed is still in the test at this stage, so it is excluded by
                // reference; otherwise it would be found as its own remaining BC and its masking
                // level kept.
                AudTonePointRecord bcPoint = GetAllVisibleMaskedPointsFromPureToneTest(htlTest).Where(p => p != null && p.Wrapper.Condition.EarSide == point.Wrapper.Condition.EarSide && p.ConductionType.IsBCConduction() && p.MaskingFrequency == point.MaskingFrequency && p != point)?.FirstOrDefault();

                if (bcPoint != null)
                {
                    updatedInfo = bcPoint.MaskingLevel.ToString();
                }

                // A BC or other removal always reports an update: updatedInfo stays empty when no
                // other visible masked BC shares the ear and masking frequency, else it takes that
                // point's level.
                shouldUpdated = true;
            }
            return shouldUpdated;
        }

        /// <summary>
        /// Get Remove Candidates on one side for hearing level test.
        ///  1. same frequency and the level is [target_level - 4, target_level + 4].
        ///  2. the weber point at the target frequency.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetRemovePointsCandidates(PureToneData toneData, EarSide earSide, int targetFreq, int targetLevel)
        {
            // Inclusive window: a target level of 40 accepts levels 36 to 44.
            int levelRange = 4; //allow the level different within 4
            List<AudTonePointRecord> points = GetOneSidePointsFromPureToneData(toneData, earSide)?.Where(p => p != null && p.StimulusFrequency == targetFreq && p.StimulusLevel >= targetLevel - levelRange && p.StimulusLevel <= targetLevel + levelRange)?.ToList();

            // The Weber point is matched by frequency alone, not ear or level, and only the first
            // Weber test and its first point at that frequency are used.
            AudTonePointRecord weberPoint = toneData?.PureToneTest?.FirstOrDefault(t => t.TestType == AudTestType.Weber)?.AudTonePoint?.FirstOrDefault(p => p.StimulusFrequency == targetFreq);
            if (weberPoint != null)
            {
                // The list is null when toneData is null; it is created here so a Weber point can
                // still be returned.
                if (points == null)
                    points = new List<AudTonePointRecord>();

                // Candidates are collected from every test, the Weber test included, so the Weber
                // point can already be in the list when its ear matches; Contains keeps it from
                // being added twice.
                if (!points.Contains(weberPoint))
                {
                    points.Add(weberPoint);
                }
            }

            // Visibility is filtered last, so a hidden Weber point is dropped too.
            return points?.Where(p => p.Wrapper.IsVisible);
        }
        /// <summary>
        /// Get Remove Candidates for AC Overlaid Data.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetRemovePointsCandidatesOverlaid(PureToneData toneData, int targetFreq, int targetLevel)
        {
            IEnumerable<AudTonePointRecord> removeCandidates = null;
            //different earside with the same target freq and the same level could be changed
            IEnumerable<AudTonePointRecord> removeCandidatesRight = QueryComponent.GetRemovePointsCandidates(toneData, EarSide.Right, targetFreq, targetLevel);
            IEnumerable<AudTonePointRecord> removeCandidatesLeft = QueryComponent.GetRemovePointsCandidates(toneData, EarSide.Left, targetFreq, targetLevel);

            //union the right and left
            if ((removeCandidatesRight != null) && removeCandidatesRight.Any() && (removeCandidatesLeft != null) &&
                removeCandidatesLeft.Any())
            {
                // The right list is materialized, and Concat then appends the left candidates.
                removeCandidates = removeCandidatesRight.ToList().Concat(removeCandidatesLeft);
            }
            else if ((removeCandidatesRight == null) || (removeCandidatesRight.Any() == false))
            {
                removeCandidates = removeCandidatesLeft;
            }
            else if ((removeCandidatesLeft == null) || (removeCandidatesLeft.Any() == false))
            {
                removeCandidates = removeCandidatesRight;
            }
            return removeCandidates?.Where(p => p.Wrapper.IsVisible);
        }
    }
}
