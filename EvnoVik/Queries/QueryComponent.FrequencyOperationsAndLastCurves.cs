using System;
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        /// <summary>
        /// Adds dataPoint to test, or removes it, and returns the points taken out of test because
        /// of the operation. On add, an empty result means no partner was found, and the caller
        /// removes the newly added point. On remove, the result holds dataPoint itself. Returns
        /// null when adding to a null test.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> OperationOnFrequency(PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint, bool allowMaskedUnmaskedCohabit)
        {
            var result = new List<AudTonePointRecord>();
            AudTonePointRecord otherPoint = null;

            // Read before any change to the point, so the 'S' symbol branch further down uses the
            // wrapper's setting at entry.
            bool isBlackSFWithLetterInUse = dataPoint.Wrapper.UseBlackSFWithLetter;

            // Algorithm
            if (addPoint)   // Add Point
            {
                // Only the add path needs a test; the remove path tolerates null through
                // RemovePointFromTest.
                if (test == null) return null;
                // Guards against a duplicate entry when the caller has already added the point.
                if (!test.AudTonePoint.Contains(dataPoint)) test.AudTonePoint.Add(dataPoint);

                var applyMaskedUnmaskedCoexist = allowMaskedUnmaskedCohabit;
                // Under the UK set, for an HL test and an AC point, masked and unmasked points
                // never coexist, whatever the caller asked.
                if (CanApplyUKACLogic(test, dataPoint)) applyMaskedUnmaskedCoexist = false;

                // Fetch all points at this Test Condition and Frequency, except the one just added.
                bool getBlackAircon = dataPoint.UsingBlackSymbol(test.TestType);
                var points = GetPointsByCategoryAndFrequency(test,
                                                             dataPoint.Wrapper.Condition,
                                                             dataPoint.StimulusFrequency,
                                                             applyMaskedUnmaskedCoexist,
                                                             getBlackAircon)?.Where(i => i != null && !object.ReferenceEquals(i, dataPoint));
                // Deferred query over points; null when points is null, which
                // GetPointsByCategoryAndFrequency's ?. allows, and then the null check below skips
                // every use of it.
                var unassignedBCs = points?.Where(i => i.IsBCUnassigned);
                // Deferred as well, so it is re-evaluated against the live test.AudTonePoint on
                // each enumeration; removals made further down change what this sequence yields
                // later.
                var preSavedAircons = points?.Where(i => !unassignedBCs.Contains(i));


                // Only when other points exist at this condition and frequency is a same-ear
                // partner sought.
                if (points != null && points.Count() > 0)
                {
                    if (dataPoint.IsBCUnassigned)
                    {
                        // For BC-Unassigned - Get UnassignedBC
                        otherPoint = unassignedBCs.FirstOrDefault(i => i.IsBCUnassigned);
                        if (otherPoint != null) test.AudTonePoint.Remove(otherPoint);
                    }
                    else if (!applyMaskedUnmaskedCoexist)
                    {
                        // For aircon - BC-Forhead (UnmaskedBC/MaskedBC) - Get 1 SimilarAircon
                        // For BC-Forhead (MaskedBC/UnmaskedBC) - Get 1 Similar BC-Forhead
                        otherPoint = preSavedAircons.FirstOrDefault();
                        if (otherPoint != null) test.AudTonePoint.Remove(otherPoint);
                    }
                    else if (applyMaskedUnmaskedCoexist && preSavedAircons.Count() >= 1)
                    {
                        if (dataPoint.ConductionType == SymbolConductionTypes.BCForehead)
                        {
                            // For BC-Forhead (UnmaskedBC) - Get 1 preSaved BC-Forhead (MaskedBC)
                            otherPoint = preSavedAircons.FirstOrDefault();
                            if (otherPoint != null) test.AudTonePoint.Remove(otherPoint);
                        }
                        else
                        {
                            // For aircon - BC-Forhead (MaskedBC) - Get 1 preSaved BC-Forhead
                            // For BC-Forhead (MaskedBC) - Get 1 preSaved BC-Forhead
                            // Among all preSaved aircons, find a preSaved BC-Forhead to accompany the new point
                            if (preSavedAircons != null && preSavedAircons.Any())
                                result = preSavedAircons != null ? preSavedAircons.ToList() : null;
                            // result is only replaced by the preSaved aircons when there are any;
                            // otherwise it stays the empty list from the start, so Any() is false
                            // and nothing is removed here.
                            if (result.Any())
                            {
                                // If a preSaved BC-Forhead exist, remove it, else return the localResult for caller to remove the returned dataPoint.
                                foreach (var p in result.ToList())
                                    test.AudTonePoint.Remove(p);
                            }
                        }
                    }
                }

                // Append otherPoint to localResult that now has either no points or some preSavedAircons
                if (otherPoint != null)
                    result.Add(otherPoint);

                // Returning here skips the opposite-ear search below: once a same-ear partner was
                // taken out, the new point is paired with it and no cross-ear pairing is tried.
                if (result.Any())
                    return result;

                // Now it means 1) the new point added was an unmakedAircon and no preSaved MaskedAircon was found.
                if (dataPoint.IsBCUnassigned)
                {
                    // If the new point added was a BCUnassigned point, then find a preSaved BCUnassigned added in the
                    // earside to get paired with it. If found remove to prevent pairing with both ears, else return nothing, so that
                    // the caller needs to remove the new point added.
                    AudMeasConditionsRecord justAddedTestCondition = dataPoint.Wrapper.Condition.Clone();
                    // Looks at the opposite ear: a BC-unassigned point is paired with one on the
                    // other side. Cloning keeps the new point's own condition unchanged.
                    justAddedTestCondition.EarSide = EarSideExtention.OppositeSideEar(justAddedTestCondition.EarSide);

                    points = GetPointsByCategoryAndFrequency(test,
                                                             justAddedTestCondition,
                                                             dataPoint.StimulusFrequency,
                                                             applyMaskedUnmaskedCoexist, false);
                    otherPoint = points?.FirstOrDefault(p => p.IsBCUnassigned);
                    // Removing the partner prevents a later BC-unassigned point from pairing with
                    // both ears.
                    if (otherPoint != null) test.AudTonePoint.Remove(otherPoint);
                }
                else if (dataPoint.IsBCUnmaskedForehead &&
                        test.TestType == AudTestType.HL)
                {
                    // If a BC-Unmasked-Forehead was added, try finding a preSaved BC-Unmasked-Forehead, which if found,
                    // needs to be removed, else return nothing, causing the caller to remove the newly added BC-Unmasked-Forehead.

                    AudMeasConditionsRecord justAddedTestCondition = dataPoint.Wrapper.Condition.Clone();
                    // Same cross-ear pairing as above, but only for an unmasked forehead BC point
                    // in an HL test.
                    justAddedTestCondition.EarSide = EarSideExtention.OppositeSideEar(justAddedTestCondition.EarSide);
                    points = GetPointsByCategoryAndFrequency(test,
                                                                            justAddedTestCondition,
                                                                            dataPoint.StimulusFrequency,
                                                                            applyMaskedUnmaskedCoexist, false);
                    otherPoint = points?.FirstOrDefault(p => p.IsBCUnmaskedForehead);
                    if (otherPoint != null) test.AudTonePoint.Remove(otherPoint);
                }
                // Change 'S' symbol, but not ')('...
                else if (!isBlackSFWithLetterInUse && dataPoint.UsingBlackSymbol(test.TestType))
                {
                    // If recently added point had a 'S' symbol (to balance white symbol), then try removing a preSaved
                    // 'S' symbol.
                    AudMeasConditionsRecord justAddedTestCondition = dataPoint.Wrapper.Condition.Clone();
                    // The last argument true restricts the search to black-symbol points on the
                    // opposite ear.
                    justAddedTestCondition.EarSide = EarSideExtention.OppositeSideEar(justAddedTestCondition.EarSide);
                    points = GetPointsByCategoryAndFrequency(test,
                                                                            justAddedTestCondition,
                                                                            dataPoint.StimulusFrequency,
                                                                            applyMaskedUnmaskedCoexist, true);
                    otherPoint = points?.FirstOrDefault(p => p.UsingBlackSymbol(test.TestType));
                    if (otherPoint != null) test.AudTonePoint.Remove(otherPoint);
                    // else Nothing, point was added with 'S', no need for any preSaved point to pair with it.
                }
            }
            else     // Remove Point
            {
                // simply remove
                otherPoint = dataPoint;
                // The returned list reports dataPoint even when it was not in test, since removal
                // happens only if it is contained.
                RemovePointFromTest(test, dataPoint);
            }
            // Append otherPoint to localResult that now has some preSavedAircons if any to pair with dataPoint
            if (otherPoint != null)
                result.Add(otherPoint);

            return result;
        }

        /// <summary>
        /// A no-op for a null test or a point that is not in it.
        /// </summary>
        private static void RemovePointFromTest(PureToneDataPureToneTest test, AudTonePointRecord dataPoint)
        {
            if (test != null)
            {
                if (test.AudTonePoint.Contains(dataPoint)) test.AudTonePoint.Remove(dataPoint);
            }
        }

        /// <summary>
        /// Weber keeps one point per frequency regardless of ear or condition. Adding replaces an
        /// existing point at that frequency and returns the replaced one, or null if there was
        /// none. Removing returns dataPoint.
        /// </summary>
        public static AudTonePointRecord OperationOnFrequencyForWeber(PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool addPoint)
        {
            AudTonePointRecord result = null;

            // Algorithm
            if (addPoint)   // Add Point
            {
                // Skip if Weber is not the Active test.
                if (test == null || test.TestType != AudTestType.Weber) return result;
                if (!test.AudTonePoint.Contains(dataPoint)) test.AudTonePoint.Add(dataPoint);


                // Attempt to find a dataPoint at the same Frequency (except the one just added).
                var dataPoints = test.AudTonePoint;
                // Only the first other point at the frequency is replaced; if duplicates already
                // exist, the rest stay.
                var point = dataPoints.FirstOrDefault(i => i.StimulusFrequency == dataPoint.StimulusFrequency && !object.ReferenceEquals(i, dataPoint));
                if (point != null)
                {
                    test.AudTonePoint.Remove(point);
                    result = point;
                }
            }
            else     // Remove Point
            {
                // simply remove
                result = dataPoint;
                RemovePointFromTest(test, dataPoint);

            }
            return result;
        }

        /// <summary>
        /// Checks if the second symbols set applies: UK symbol set, HL test and an AC point.
        /// </summary>
        private static bool CanApplyUKACLogic(PureToneDataPureToneTest test, AudTonePointRecord dataPoint)
        {
            // SymbolImages.SymbolSet is dereferenced without a null check here, unlike in
            // SetUseSecondarySymbolsFlag.
            if (SymbolImages.SymbolSet.IsUKSet && test.TestType == AudTestType.HL && dataPoint.ConductionType.IsACConduction())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the flags for using the second symbols set based on the UK symbols rule:
        /// when masked AC points exist at the same frequency, the point uses the second symbol and is hidden
        /// if a masked AC point lies within 2 dB of it, else it is shown.
        /// </summary>
        private static void SetUseSecondarySymbolsFlag(PureToneDataPureToneTest test, AudTonePointRecord dataPoint, bool IsUKForConverter = false)
        {
            //1. Display Unmasked AC Symbol using black font if the same Masked AC(one sitting) is within 2db. ACounmasked 50db(black) and ACmasked 51db. BC53
            if ((SymbolImages.SymbolSet != null && SymbolImages.SymbolSet.UsingSecondSymbol(dataPoint.ConductionType.IsACConduction(), dataPoint.Wrapper.Condition.Masked)
                && test.TestType == AudTestType.HL) || IsUKForConverter)
            {
                // Masked points from both supra-aural and insert phones count, so a masked
                // insert-phone point still switches an unmasked headphone point to the second
                // symbol.
                var maskedAirPoints = GetAllPointsByCategoryAndFrequency(test,
                                                                         dataPoint.Wrapper.Condition.EarSide,
                                                                         SignalOutputTypeDevice.AirConductor,
                                                                         true,
                                                                         dataPoint.StimulusFrequency);
                var maskedPhonePoints = GetAllPointsByCategoryAndFrequency(test,
                                                                          dataPoint.Wrapper.Condition.EarSide,
                                                                          SignalOutputTypeDevice.InsertPhone,
                                                                          true,
                                                                          dataPoint.StimulusFrequency);
                IEnumerable<AudTonePointRecord> maskedAudiometryPoints = null;
                // Either query may yield null; the concatenation is formed from whichever
                // sequences exist.
                if (maskedAirPoints != null && maskedPhonePoints != null)
                    maskedAudiometryPoints = maskedAirPoints.Concat(maskedPhonePoints);
                else if (maskedPhonePoints != null)
                    maskedAudiometryPoints = maskedPhonePoints;
                else
                    maskedAudiometryPoints = maskedAirPoints;

                if (maskedAudiometryPoints != null && maskedAudiometryPoints.Any())
                {
                    dataPoint.Wrapper.UsingSecondSymbol = true;
                    // The tolerance is inclusive: with unmasked at 50 dB, masked points at 48 to
                    // 52 dB hide it, and a masked point at 53 dB leaves it shown with the second
                    // symbol.
                    var withinNewPointDb = maskedAudiometryPoints.Where(p => p != null && Math.Abs(p.StimulusLevel - dataPoint.StimulusLevel) <= 2);
                    if (withinNewPointDb != null && withinNewPointDb.Any())
                    {
                        dataPoint.Wrapper.ShowSecondSymbol = false;
                        dataPoint.Wrapper.IsVisible = false;
                    }
                    else
                    {
                        dataPoint.Wrapper.ShowSecondSymbol = true;
                        dataPoint.Wrapper.IsVisible = true;
                    }
                }
                else
                    dataPoint.Wrapper.UsingSecondSymbol = false;
            }
        }

        private static void MarkUsingSecondarySymbols(PureToneDataPureToneTest test, EarSide earSide, int frequency)
        {
            // Only if UKSymbol is in use and for HL test
            if (SymbolImages.SymbolSet.IsUKSet && test.TestType == AudTestType.HL)
            {
                // Only unmasked AC points at this ear and frequency are re-evaluated, because
                // their display depends on the masked AC points near them.
                var unmaskedACs = GetAllPointsByCategory(test, earSide).Where(p => p != null && p.StimulusFrequency == frequency
                                                                                        && p.ConductionType.IsACConduction()
                                                                                        && !p.Wrapper.Condition.Masked);
                if (unmaskedACs.Any())
                {
                    foreach (var dataPoint in unmaskedACs)
                        SetUseSecondarySymbolsFlag(test, dataPoint, false);
                }
            }
        }

        private static void MarkUsingSecondarySymbolsBothSide(PureToneDataPureToneTest test, int frequency)
        {
            MarkUsingSecondarySymbols(test, EarSide.Left, frequency);
            MarkUsingSecondarySymbols(test, EarSide.Right, frequency);
        }
        /// <summary>
        /// Overload that takes the UK flag from the caller instead of SymbolImages. A true flag is
        /// also passed on as IsUKForConverter, which forces the evaluation in
        /// SetUseSecondarySymbolsFlag.
        /// </summary>
        private static void MarkUsingSecondarySymbols(bool isUKSymbolSet, PureToneDataPureToneTest test, EarSide earSide, int frequency)
        {
            // Only if UKSymbol is in use and for HL test
            if (isUKSymbolSet && test.TestType == AudTestType.HL)
            {
                var unmaskedACs = GetAllPointsByCategory(test, earSide).Where(p => p != null && p.StimulusFrequency == frequency
                                                                                        && p.ConductionType.IsACConduction()
                                                                                        && !p.Wrapper.Condition.Masked);
                if (unmaskedACs.Any())
                {
                    foreach (var dataPoint in unmaskedACs)
                        SetUseSecondarySymbolsFlag(test, dataPoint, isUKSymbolSet);
                }
            }
        }

        /// <summary>
        /// Gets the tone points of one test for the overlaid chart, ordered by image index.
        /// </summary>	
        public static IEnumerable<AudTonePointRecord> GetAudTonePointRdsOneTestForOverlaidChart(PureToneDataPureToneTest test, EarSide earSide, bool overlaidGraph = false)
        {
            // Both ears are always fetched; the earSide and overlaidGraph parameters are not used.
            var leftSideRds = GetAudTonePointRdsOneTestForCharting(test, EarSide.Left, true);
            var rightSideRds = GetAudTonePointRdsOneTestForCharting(test, EarSide.Right, true);

            return AudTonePointRdsOrderedByImagedIndexOverlaidChart(leftSideRds, rightSideRds);
        }


        /// <summary>
        /// Gets the tone points of all tests for the overlaid chart, ordered by image index.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetAudTonePointRdsAllTestForOverlaidChart(PureToneData data, EarSide earSide, bool overlaidGraph = false)
        {
            var leftSideRds = GetAudTonePointRdsAllTestForCharting(data, EarSide.Left, true);
            var rightSideRds = GetAudTonePointRdsAllTestForCharting(data, EarSide.Right, true);

            return AudTonePointRdsOrderedByImagedIndexOverlaidChart(leftSideRds, rightSideRds);
        }

        /// <summary>
        /// Gets the right side points followed by the left side points, each ordered by image index.
        /// </summary>
        private static IEnumerable<AudTonePointRecord> AudTonePointRdsOrderedByImagedIndexOverlaidChart(IEnumerable<AudTonePointRecord> leftSideRds, IEnumerable<AudTonePointRecord> rightSideRds)
        {
            var positions = new List<AudTonePointRecord>();

            // Empty or null on both sides yields an empty list, never null.
            if ((leftSideRds == null || !leftSideRds.Any()) && (rightSideRds == null || !rightSideRds.Any()))
            {
                return positions;
            }

            if (leftSideRds != null && leftSideRds.Any() && rightSideRds != null && rightSideRds.Any())
            {
                leftSideRds = OrderOneSidePointsByImageIndex(EarSide.Left, leftSideRds);
                rightSideRds = OrderOneSidePointsByImageIndex(EarSide.Right, rightSideRds);

                // Right-ear points come first, then left-ear points, each ordered by that ear's
                // own image index.
                positions = rightSideRds.Concat(leftSideRds).ToList();
            }
            // else one of them...
            else if (leftSideRds != null && leftSideRds.Any())
            {
                positions = OrderOneSidePointsByImageIndex(EarSide.Left, leftSideRds).ToList();
            }
            else
            {
                positions = OrderOneSidePointsByImageIndex(EarSide.Right, rightSideRds).ToList();
            }

            return positions;
        }

        private static IEnumerable<AudTonePointRecord> OrderOneSidePointsByImageIndex(EarSide earside, IEnumerable<AudTonePointRecord> oneSidePositions)
        {
            if (earside == EarSide.Left)
            {
                // Each ear is sorted by its own index property. OrderBy is stable, so points with
                // equal indices keep their input order.
                oneSidePositions = oneSidePositions.OrderBy(r => r.LeftImageIndex).ToList();
            }
            else
            {
                oneSidePositions = oneSidePositions.OrderBy(r => r.RightImageIndex).ToList();
            }

            return oneSidePositions;
        }

        public static IEnumerable<AudTonePointRecord> GetLastPureToneCurveInPureToneData(PureToneData toneData, bool maskUnmaskCoexist)
        {
            // last point
            var lastPoint = GetLastVisiblePureTonePointInPureToneData(toneData);
            // With no visible points, or no matching condition GUID, the curve is empty.
            if (lastPoint == null) return new List<AudTonePointRecord>();
            var audMeasCondition = GetAllMeasConditionFromPureToneData(toneData)
                                   .FirstOrDefault(c => c != null && c.GUID == lastPoint.AudMeasConditionGUID);
            if (audMeasCondition == null) return new List<AudTonePointRecord>();

            var test = GetPureToneTest(toneData, audMeasCondition.TestType);

            // HL, or MCL, UCL and Tinnitus
            IEnumerable<AudTonePointRecord> lastcurve = GetLastPureToneCurveByCondition(test, audMeasCondition, maskUnmaskCoexist)?.ToList();

            bool getBlackAircon = true;
            if (lastcurve != null && lastcurve.Any())
            {
                // The first point of the curve decides the flag for the whole curve. An empty or
                // null curve keeps the default of true.
                getBlackAircon = lastcurve.ElementAt(0).Wrapper.UseBlackSFWithLetter;
            }

            // for BCUnassigned test (e.g. HL) return typed points only, else return all points
            string msg = string.Empty;
            // MCL, UCL and Tinnitus are grouped with HL here; the message is not used.
            bool forHL = test.TestType == AudTestType.HL || IsMCLUCLTinn(test, out msg);

            // HL+FF+getBlackAircon - Return either ')(' OR 'S' symbols only
            if (getBlackAircon && forHL && lastPoint.IsFFConduction)
                lastcurve = lastcurve?.Where(i => i.UsingBlackSymbol(test.TestType) == lastPoint.UsingBlackSymbol(test.TestType));
            // HL+FF+!getBlackAircon - BCMasked Any point is included
            else if (!getBlackAircon && forHL && lastPoint.IsFFConduction)
            {
                // This branch re-queries the whole test instead of filtering lastcurve, matching
                // on free field, symbol colour, ear, hearing condition and masking of the last
                // point.
                lastcurve = test.AudTonePoint.Where(i => i.IsFFConduction &&
                                                    i.UsingBlackSymbol(test.TestType) == lastPoint.UsingBlackSymbol(test.TestType) &&
                                                    i.Wrapper.Condition.EarSide == lastPoint.Wrapper.Condition.EarSide &&
                                                    i.Wrapper.Condition.HearingCondition == lastPoint.Wrapper.Condition.HearingCondition &&
                                                    i.Wrapper.Condition.Masked == lastPoint.Wrapper.Condition.Masked);
            }
            // HL+BC+Unassigned(So, Not getBlackAircon)
            else if (lastPoint.IsBCConduction && lastPoint.IsBCUnassigned)
                lastcurve = lastcurve?.Where(p => p.IsBCUnassigned);
            // HL+BC+Masked(So, Not getBlackAircon)
            else if (lastPoint.IsBCConduction)
                lastcurve = lastcurve?.Where(p => !p.IsBCUnassigned);
            // All branches end ordered by frequency and then creation index.
            lastcurve = OrderByFrequencyThenByCreationIndex(lastcurve);
            return lastcurve;
        }

        public static IEnumerable<AudTonePointRecord> GetLastVisiblePureToneCurveInPureToneData(PureToneData toneData, bool maskUnmaskCoexist)
        {
            // Filters the ordered curve down to points whose wrapper is visible, which can exclude
            // points hidden by the UK 2 dB rule.
            return GetLastPureToneCurveInPureToneData(toneData, maskUnmaskCoexist).Where(p => p.Wrapper.IsVisible);
        }

        public static IEnumerable<AudTonePointRecord> GetLastPureToneCurveByCondition(PureToneDataPureToneTest test, AudMeasConditionsRecord testCondition, bool maskUnmaskCoexist)
        {
            IEnumerable<AudTonePointRecord> result = null;
            // TEN shares the HL curve rules; every other type goes to the single-type
            // MCL/UCL/Tinnitus path.
            if (test.TestType == AudTestType.HL || test.TestType == AudTestType.Ten)
            {
                result = GetHLLastPureToneCurveByCondition(test, testCondition, maskUnmaskCoexist);
            }
            else
            {
                result = GetMCLUCLTinnLastPureToneCurveByCondition(test, testCondition);
            }

            return result;
        }

        /// <summary>
        /// Unlike GetLastPureToneCurveInPureToneData, this uses the last point regardless of
        /// visibility and always applies the HL rules without filtering by symbol type.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetLastPureToneCurveInPureToneData2(PureToneData toneData, bool maskUnmaskCoexist)
        {
            // last point
            var lastPoint = GetLastPureTonePointInPureToneData(toneData);
            if (lastPoint == null) return new List<AudTonePointRecord>();

            var audMeasCondition = GetAllMeasConditionFromPureToneData(toneData)
                                   .Where(c => c != null && c.GUID == lastPoint.AudMeasConditionGUID).FirstOrDefault();
            if (audMeasCondition == null) return new List<AudTonePointRecord>();

            var test = GetPureToneTest(toneData, audMeasCondition.TestType);

            // HL, or MCL, UCL and Tinnitus
            var lastcurve = GetHLLastPureToneCurveByCondition(test, audMeasCondition, maskUnmaskCoexist);

            // return order by frequency and creationIndexOrder
            return OrderByFrequencyThenByCreationIndex(lastcurve);
        }

        /// <summary>
        /// These tests have one kind of point per ear, so ear and bilateral flag are enough to
        /// select the curve.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetMCLUCLTinnLastPureToneCurveByCondition(PureToneDataPureToneTest test, AudMeasConditionsRecord testCondition)
        {
            // only one type of points for MCL, UCL, or Tinnitus
            var lastcurve = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.ApplyBilateralLogic);
            return OrderByFrequencyThenByCreationIndex(lastcurve);
        }

        public static IEnumerable<AudTonePointRecord> GetHLLastPureToneCurveByCondition(PureToneDataPureToneTest test, AudMeasConditionsRecord testCondition, bool maskUnmaskCoexist)
        {
            IEnumerable<AudTonePointRecord> lastcurve = null;
            //follow the old logic of analytics
            //1. AC/SF condition
            if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                testCondition.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone)
            {
                if (!maskUnmaskCoexist)
                {
                    lastcurve = GetAllPointsByCategory(test, testCondition.EarSide, new List<SignalOutputTypeDevice>() { SignalOutputTypeDevice.AirConductor, SignalOutputTypeDevice.InsertPhone }, testCondition.Masked).ToList();
                }
                else
                {
                    lastcurve = GetAllPointsByCategory(test, testCondition.EarSide, new List<SignalOutputTypeDevice>() { SignalOutputTypeDevice.AirConductor, SignalOutputTypeDevice.InsertPhone }).ToList();
                }
            }
            //2. BC and Forhead condition
            else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor)
            {
                if (!maskUnmaskCoexist)
                {
                    lastcurve = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked).ToList();
                }
                else
                {
                    lastcurve = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput).ToList();
                }
            }
            else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
            {
                lastcurve = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked).ToList();
            }
            //3. HA and CI condition same as aircon
            else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && (testCondition.HearingCondition == HearingConditionDevice.Aided ||
                testCondition.HearingCondition == HearingConditionDevice.Aided2 ||
                testCondition.HearingCondition == HearingConditionDevice.CochlearImplant ||
                testCondition.HearingCondition == HearingConditionDevice.CochlearImplant2 ||
                testCondition.HearingCondition == HearingConditionDevice.BA ||
                testCondition.HearingCondition == HearingConditionDevice.BA2 ||
                testCondition.HearingCondition == HearingConditionDevice.Unaided) && (!testCondition.ApplyBilateralLogic))
            {
                if (!maskUnmaskCoexist)
                {
                    lastcurve = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, testCondition.HearingCondition).ToList();
                }
                else
                {
                    lastcurve = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.HearingCondition).ToList();
                }
            }
            //4. Bilateral Logic Test. with Symbol of AC which actually means both ears
            else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && (testCondition.HearingCondition == HearingConditionDevice.Aided ||
                testCondition.HearingCondition == HearingConditionDevice.Aided2 ||
                testCondition.HearingCondition == HearingConditionDevice.CochlearImplant ||
                testCondition.HearingCondition == HearingConditionDevice.CochlearImplant2 ||
                testCondition.HearingCondition == HearingConditionDevice.BA ||
                testCondition.HearingCondition == HearingConditionDevice.BA2 ||
                testCondition.HearingCondition == HearingConditionDevice.Unaided) && testCondition.Masked == false && testCondition.ApplyBilateralLogic)
            {
                lastcurve = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, testCondition.HearingCondition, testCondition.ApplyBilateralLogic).ToList();
            }

            // Any condition not matched above reaches this call with a null curve.
            return OrderByFrequencyThenByCreationIndex(lastcurve);
        }


        /// <summary>
        /// Returns true for MCL, UCL and Tinnitus, with a message saying the operation is for HL or
        /// TEN only; otherwise returns false with an empty message.
        /// </summary>
        public static bool IsMCLUCLTinn(PureToneDataPureToneTest test, out string msg)
        {
            if (test.TestType == AudTestType.MCL ||
                test.TestType == AudTestType.UCL ||
                test.TestType == AudTestType.Tinn)
            {
                msg = "The operation only applies to a HL or a TEN test.";
                return true;
            }
            else
            {
                msg = "";
                return false;
            }
        }

        public static IEnumerable<AudTonePointRecord> GetPointsByCategoryAndFrequency(PureToneData toneData, AudMeasConditionsRecord testCondition, int frequency, bool allowMaskUnmaskCoexist)
        {
            // Convenience overload: resolves the test from the condition's test type and never
            // restricts to black-symbol points.
            return GetPointsByCategoryAndFrequency(GetPureToneTest(toneData, testCondition.TestType), testCondition, frequency, allowMaskUnmaskCoexist, false);
        }
    }
}
