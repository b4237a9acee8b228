/*
 * Groups a pure-tone test's audiogram points into named curve dictionaries for one ear, and marks
 * which neighbouring points of a curve get joined by line segments. The two grouping methods group
 * points by conduction type, sort each group by frequency and can trim it to a frequency window.
 * GetNameCurveDictionaryForTest merges both groupings into curves whose keys depend on conduction
 * type, masking, the cohabit flag and the test's black-symbol setting, and
 * GetStdHzNameCurveDictionaryForTest narrows those curves to standard frequencies.
 * MarkLineIndexInPointsForACurve writes line indices into each point's Wrapper, so it changes the
 * shared point objects and overwrites indices set by earlier calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Xml.Linq;
using EvnoVik;
using EvnoVik.Helper;
using EvnoVik.Cache;
using System.Collections;

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        /// <summary>
        /// Returns null for a null test; otherwise keeps only points whose Wrapper.IsVisible is
        /// set, groups them by ConductionType added in ascending key order, and sorts each group by
        /// StimulusFrequency.
        /// </summary>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> GetConductionTypeVisiblePointsDictionaryForTest(PureToneDataPureToneTest test
                                                                                     , EarSide earSide, int? startFreq, int? endFreq)
        {
            if (test == null)
            {
                return null;
            }

            var visiblePoints = QueryComponent.GetAllPointsByCategory(test, earSide)
                                              .Where(p => p.Wrapper.IsVisible);

            var dic = visiblePoints?.GroupBy(i => i.ConductionType)
                                   .OrderBy(j => j.Key)
                                   .ToDictionary(g => g.Key, g => g.OrderBy(p => p.StimulusFrequency).ToList());

            // Trimming needs both bounds; with startFreq 500 and endFreq null the lists are
            // returned untrimmed.
            if (startFreq.HasValue && endFreq.HasValue)
            {
                GetPointsBetweenTwoFrequencies(startFreq.Value, endFreq.Value, dic);
            }

            return dic;
        }

        /// <summary>
        /// Replaces each list with the points whose frequency lies within startFreq..endFreq
        /// inclusive, dropping null points; a window of 250..2000 keeps 250, 1000 and 2000 and
        /// drops 4000. The keys are copied first because assigning to the dictionary while
        /// enumerating its live Keys throws. A key whose list ends up empty stays in the dictionary
        /// with an empty list.
        /// </summary>
        private static void GetPointsBetweenTwoFrequencies(int startFreq, int endFreq, Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> dics)
        {
            foreach (var key in dics.Keys.ToList())
            {
                var points = dics[key].Where(p => p != null && p.StimulusFrequency >= startFreq && p.StimulusFrequency <= endFreq);
                dics[key] = points.ToList();
            }
        }

        /// <summary>
        /// Same grouping with no frequency window.
        /// </summary>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> GetConductionTypePointsDictionaryForTestBilateral(PureToneDataPureToneTest test, EarSide earSide)
        {
            return GetConductionTypePointsDictionaryForTestBilateral(test, earSide, null, null);
        }
        /// <summary>
        /// Groups the points returned by GetAllPointsByCategory called with true, without the
        /// IsVisible filter used by the visible-points variant; it returns null for a null test and
        /// trims the same way.
        /// </summary>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> GetConductionTypePointsDictionaryForTestBilateral(PureToneDataPureToneTest test
                                                                                     , EarSide earSide, int? startFreq, int? endFreq)
        {
            if (test == null)
            {
                return null;
            }

            var points = QueryComponent.GetAllPointsByCategory(test, earSide, true);

            var dic = points?.GroupBy(i => i.ConductionType)
                                   .OrderBy(j => j.Key)
                                   .ToDictionary(g => g.Key, g => g.OrderBy(p => p.StimulusFrequency).ToList());

            if (startFreq.HasValue && endFreq.HasValue)
            {
                GetPointsBetweenTwoFrequencies(startFreq.Value, endFreq.Value, dic);
            }

            return dic;
        }
        /// <summary>
        /// Builds the curves in two passes and then re-sorts every curve by frequency. The first
        /// pass covers the bilateral points. Every AC conduction type goes into one shared list,
        /// and every other type goes under its own name plus "Bilateral". The second pass covers
        /// every conduction type that has points in either dictionary and splits its visible points
        /// by masking and symbol colour, following the rules below.
        /// </summary>
        public static Dictionary<string, List<AudTonePointRecord>> GetNameCurveDictionaryForTest(PureToneDataPureToneTest test
                                                                                     , EarSide earSide, int? startFreq, int? endFreq
                                                                                   , bool maskUnmaskCohabit = true)
        {
            var visibleDic = GetConductionTypeVisiblePointsDictionaryForTest(test, earSide, startFreq, endFreq);
            var bilateralDic = GetConductionTypePointsDictionaryForTestBilateral(test, earSide, startFreq, endFreq);

            var nameCurveDic = new Dictionary<string, List<AudTonePointRecord>>();
            // Every AC conduction type writes into this single key in both passes, so all AC
            // points end up in one curve.
            var acCoexistKey = maskUnmaskCohabit ? "ACCoexist" : "ACFavor_Masked";
            string colorBinauralPostfix = "Bilateral"; // bilateral color points postfix
            // A test-wide setting, taken from the test's first point.
            bool blackBiSymbol = GetUseBlackSfWithLetterFromTest(test);
            List<AudTonePointRecord> innerACPoints = new List<AudTonePointRecord>();
            foreach (var type in bilateralDic.Keys)
            {
                var points = bilateralDic[type];
                string colorPostfix = type.ToString() + colorBinauralPostfix; // bilateral color points postfix
                // Each AC type extends innerACPoints and the key is pointed at the new list, so
                // Phone with 3 points and InsertPhone with 2 give one AC curve of 5.
                if (points.Any() && type.IsACConduction())
                {
                    innerACPoints = innerACPoints.Concat(points).ToList();
                    nameCurveDic[acCoexistKey] = innerACPoints;
                }
                else if (points.Any())
                {
                    nameCurveDic[colorPostfix] = points;
                }
            }

            // handle null ac binaural or monaural
            var masked = new List<AudTonePointRecord>();
            // unmasked starts as the bilateral AC points, so in the favor-masked branch those
            // points count as unmasked.
            var unmasked = innerACPoints;
            foreach (var type in SymbolConductionTypesExtension.AllValues)
            {
                // A type is handled if either dictionary has points for it, so visiblePoints can
                // still be null when only bilateral points exist.
                if ((visibleDic.ContainsKey(type) && visibleDic[type].Any())
                    || (bilateralDic.ContainsKey(type) && bilateralDic[type].Any()))
                {
                    var visiblePoints = visibleDic.ContainsKey(type) ? visibleDic[type] : null;
                    // Forehead bone conduction keeps only masked visible points under the type's
                    // name; its unmasked visible points get no curve here.
                    if (type == SymbolConductionTypes.BCForehead)
                    {
                        var forheadBC = visiblePoints != null ? visiblePoints.Where(p => p != null && p.Wrapper.Condition.Masked)?.ToList() : null;
                        if (forheadBC != null && forheadBC.Any())
                        {
                            nameCurveDic[type.ToString()] = forheadBC;
                        }
                    }
                    else if (type.IsFFConduction())
                    {
                        // Free-field types are split into masked points, unmasked points drawn
                        // with a black symbol for the test type, and every remaining visible point
                        // as the colored group.
                        var colorPostfix = type.ToString() + colorBinauralPostfix; // bilateral color points postfix
                        var blackPostfix = type.ToString() + "UnmaskedBlack";
                        var coloredPostfix = type.ToString() + "UnmaskedColored";
                        var maskedPostfix = type.ToString() + "Masked";
                        var colorPoints = nameCurveDic.ContainsKey(colorPostfix) ? nameCurveDic[colorPostfix] : null;

                        var maskedPoints = visiblePoints != null ? visiblePoints.Where(p => p != null && p.Wrapper.Condition.Masked)?.ToList() : null;
                        var unmaskedBLackPoints = visiblePoints != null ? visiblePoints.Where(p => p != null && !p.Wrapper.Condition.Masked && p.UsingBlackSymbol(test.TestType))?.ToList() : null;
                        // The colored group is what is left after removing the masked and black
                        // points; both lists are non-null whenever visiblePoints is.
                        var unmaskedColoredPoints = visiblePoints != null ? visiblePoints.Where(p => !maskedPoints.Contains(p) && !unmaskedBLackPoints.Contains(p))?.ToList() : null;
                        if (maskedPoints != null && maskedPoints.Any())
                        {
                            nameCurveDic[maskedPostfix] = maskedPoints;
                        }
                        // With the black setting on, the bilateral free-field curve keeps its own
                        // "Bilateral" key. Otherwise the bilateral points are folded into the
                        // black key and that key is removed.
                        if (blackBiSymbol)
                        {
                            if (unmaskedBLackPoints != null && unmaskedBLackPoints.Any())
                            {
                                nameCurveDic[blackPostfix] = unmaskedBLackPoints;
                            }
                        }
                        else
                        {
                            // When both black and bilateral points exist, they are merged in
                            // frequency and then creation-index order. Bilateral points alone are
                            // used as they are. Otherwise the possibly empty black list is stored.
                            if (unmaskedBLackPoints != null && unmaskedBLackPoints.Any() && colorPoints != null && colorPoints.Any())
                            {
                                List<AudTonePointRecord> blackAndColorPoints = unmaskedBLackPoints.Concat(colorPoints).ToList();
                                nameCurveDic[blackPostfix] = OrderByFrequencyThenByCreationIndex(blackAndColorPoints).ToList();
                            }
                            else if(colorPoints != null && colorPoints.Any())
                                nameCurveDic[blackPostfix] = colorPoints;
                            else
                                nameCurveDic[blackPostfix] = unmaskedBLackPoints;
                            // Removing the bilateral key stops those points from being drawn a
                            // second time as a separate curve.
                            nameCurveDic.Remove(colorPostfix);
                        }

                        if (unmaskedColoredPoints != null && unmaskedColoredPoints.Any())
                        {
                            nameCurveDic[coloredPostfix] = unmaskedColoredPoints;
                        }
                    }
                    else if (maskUnmaskCohabit)
                    {
                        // In cohabit mode masked and unmasked points share one curve per type: AC
                        // types add to the shared AC list, and other types are stored under the
                        // type name plus "Coexist".
                        var coExistPostfix = type.ToString() + "Coexist";
                        if (type.IsACConduction())
                        {
                            // A missing visible list is treated as empty so the bilateral AC
                            // points already gathered are kept.
                            innerACPoints = innerACPoints.Concat(visiblePoints ?? new List<AudTonePointRecord>())?.ToList();
                            nameCurveDic[acCoexistKey] = innerACPoints;
                        }
                        else if (visiblePoints != null)
                        {
                            nameCurveDic[coExistPostfix] = visiblePoints;
                        }
                    }
                    else
                    {
                        // In favor-masked mode each non-AC type gets one curve under its name plus
                        // "Favor_Masked". The AC types pool their masked and unmasked points
                        // across all AC types, and each pass rebuilds the shared AC curve,
                        // overwriting the value from the first pass.
                        var favorMaskedKey = type.ToString() + "Favor_Masked";
                        var maskedPoints = visiblePoints != null ? visiblePoints.Where(p => p != null && p.Wrapper.Condition.Masked)?.ToList() : null;
                        var unmaskedPoints = visiblePoints != null ? visiblePoints.Where(p => p != null && !p.Wrapper.Condition.Masked)?.ToList() : null;
                        IEnumerable<AudTonePointRecord> curve = null;
                        if (type.IsACConduction())
                        {
                            if (maskedPoints != null && maskedPoints.Any())
                            {
                                masked = masked.Concat(maskedPoints)?.ToList();
                            }
                            if (unmaskedPoints != null && unmaskedPoints.Any())
                            {
                                unmasked = unmasked.Concat(unmaskedPoints)?.ToList();
                            }
                            // With masked 1000 and unmasked 500 and 1000 gathered so far, the
                            // shared AC curve becomes masked 1000 plus unmasked 500.
                            curve = GetFavorMaskedCurve(masked, unmasked);
                            nameCurveDic[acCoexistKey] = curve.ToList(); //draw only one curve.
                        }
                        else if (visiblePoints != null)
                        {
                            // Both lists are non-null here because visiblePoints is.
                            curve = GetFavorMaskedCurve(maskedPoints, unmaskedPoints);
                            nameCurveDic[favorMaskedKey] = curve.ToList();
                        }
                    }
                }
            }

            // Keys are copied so values can be reassigned during the loop; OrderBy is stable, so
            // points at equal frequencies keep their earlier order, such as the creation-index
            // order set for merged free-field points.
            foreach (var key in nameCurveDic.Keys.ToList())
            {
                nameCurveDic[key] = nameCurveDic[key].OrderBy(i => i.StimulusFrequency).ToList();
            }
            return nameCurveDic;
        }

        /// <summary>
        /// Returns the first point's UseBlackSFWithLetter, or true when the test has no points.
        /// </summary>
        private static bool GetUseBlackSfWithLetterFromTest(PureToneDataPureToneTest test)
        {
            bool blackbiSymbol = true;

            if (test.AudTonePoint != null && test.AudTonePoint.Any())
            {
                blackbiSymbol = test.AudTonePoint.ElementAt(0).Wrapper.UseBlackSFWithLetter;
            }
            return blackbiSymbol;
        }

        /// <summary>
        /// Builds the full curve dictionary, then keeps only points at frequencies that
        /// Frequencies.IsStandardHzFrequency accepts; a curve with none stays as an empty list.
        /// </summary>
        public static Dictionary<string, List<AudTonePointRecord>> GetStdHzNameCurveDictionaryForTest(PureToneDataPureToneTest test
                                                                                     , EarSide earSide, int? startFreq, int? endFreq
                                                                                     , bool maskUnmaskCohabit = true)
        {
            var nameCurveDic = GetNameCurveDictionaryForTest(test, earSide, startFreq, endFreq, maskUnmaskCohabit);
            var helper = new EvnoVik.Helper.Frequencies();
            // Enumerating a snapshot copy lets the loop assign back into nameCurveDic without the
            // enumeration-changed exception.
            foreach (var pair in nameCurveDic.ToDictionary(p => p.Key, p => p.Value))// avoid enumerate changed.
            {
                var stdHzCurvePoints = pair.Value.Where(i => helper.IsStandardHzFrequency(i.StimulusFrequency))?.ToList();
                nameCurveDic[pair.Key] = stdHzCurvePoints;
            }

            return nameCurveDic;
        }

        /// <summary>
        /// Merges two point lists and prefers masked points: an unmasked point is dropped when a
        /// masked point shares its frequency, and the other unmasked points are appended after all
        /// the masked ones, unsorted. When either list is empty the other list is returned as it
        /// is. Both arguments must be non-null, since Any is called on each.
        /// </summary>
        private static IEnumerable<AudTonePointRecord> GetFavorMaskedCurve(List<AudTonePointRecord> acMaskedPoints, List<AudTonePointRecord> acUnmaskedPoints)
        {
            IEnumerable<AudTonePointRecord> curve = null;
            if (acMaskedPoints.Any() && acUnmaskedPoints.Any())
            {
                var maskedFreq = acMaskedPoints.Select(p => p.StimulusFrequency)?.ToList();
                var unmaskedPoints = acUnmaskedPoints.Where(p => !maskedFreq.Contains(p.StimulusFrequency));
                var allSortedPoints = acMaskedPoints.Concat(unmaskedPoints);
                curve = allSortedPoints;
            }
            else if (acMaskedPoints.Any())
            {
                curve = acMaskedPoints;
            }
            else
            {
                curve = acUnmaskedPoints;
            }
            return curve;
        }

        /// <summary>
        /// Returns one entry per conduction type in the grouping from
        /// GetConductionTypePointsDictionaryForTest, except Phone, HFPhone and InsertPhone. Points
        /// of those three types are concatenated into one entry added last, and only when there is
        /// at least one such point. curveId is never changed, so every entry's key is 0.
        /// </summary>
        public static List<KeyValuePair<int, List<AudTonePointRecord>>> GetAllPointsForTestWIthMergedACs(PureToneDataPureToneTest test, EarSide earSide)
        {
            var conductionTypePointsDic = QueryComponent.GetConductionTypePointsDictionaryForTest(test, earSide);
            var nameCurveList = new List<KeyValuePair<int, List<AudTonePointRecord>>>();
            int curveId = 0;
            KeyValuePair<int, List<AudTonePointRecord>> nameCurvePair;
            var innerACPoints = new List<AudTonePointRecord>();
            foreach (var curveType in conductionTypePointsDic.Keys)
            {
                if (curveType != SymbolConductionTypes.Phone
                    && curveType != SymbolConductionTypes.HFPhone
                    && curveType != SymbolConductionTypes.InsertPhone)
                {
                    var points = conductionTypePointsDic[curveType].ToList();
                    nameCurvePair = new KeyValuePair<int, List<AudTonePointRecord>>(curveId, points);
                    nameCurveList.Add(nameCurvePair);
                }
                else
                {
                    var points = conductionTypePointsDic[curveType].ToList();
                    innerACPoints = innerACPoints.Concat(points).ToList();
                }
            }
            if (innerACPoints.Any())
            {
                nameCurvePair = new KeyValuePair<int, List<AudTonePointRecord>>(curveId, innerACPoints);
                nameCurveList.Add(nameCurvePair);
            }
            return nameCurveList;
        }

        /// <summary>
        /// Resets LineGroupIndex, LineIndexH and LineIndexL to -1 on every point, then walks the
        /// frequency-sorted visible points in consecutive pairs. A joined pair gets the same
        /// running index on the lower point's LineIndexH and the higher point's LineIndexL, so
        /// matching H and L values mark one segment. With fewer than two points it returns before
        /// the reset and leaves the old indices in place.
        /// </summary>
        public static void MarkLineIndexInPointsForACurve(IEnumerable<AudTonePointRecord> allPontsForACurve
                                                        , bool fullyConnected
                                                        , bool overlaidGraph = false)
        {
            if (allPontsForACurve == null || allPontsForACurve.Count() < 2)
            {
                return;
            }
            foreach (var p in allPontsForACurve)
            {
                p.Wrapper.LineGroupIndex = -1;
                p.Wrapper.LineIndexH = -1;
                p.Wrapper.LineIndexL = -1;
            }
            var helper = new EvnoVik.Helper.Frequencies();
            int lineIndex = 0;
            var sortedpoints = allPontsForACurve.OrderBy(i => i.StimulusFrequency);
                                                                                    //disgard this logic if can not show black AC points on white graph canvas.
            IEnumerable<AudTonePointRecord> visiblePoints = null;
            var first = sortedpoints?.ElementAt(0);
            // The filter is chosen from the lowest-frequency point alone. If that point uses the
            // black letter symbol on an overlaid graph with bilateral logic, bi-symbol points
            // duplicated on the other side at the same frequency are skipped, unless they have the
            // higher-level bi-symbol.
            if (first.Wrapper.UseBlackSFWithLetter && overlaidGraph && first.Wrapper.Condition.ApplyBilateralLogic && first.UsingBlackSymbol(first.Wrapper.Condition.TestType))
            {
                visiblePoints = sortedpoints.Where(p => p.Wrapper.HasHigherLevelBiSymbol || !p.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency);
            }
            else
            {
                visiblePoints = sortedpoints;
            }

            if (visiblePoints == null || !visiblePoints.Any())
            {
                return;
            }

            for (int i = 0; i < visiblePoints.Count() - 1; i++)
            {
                AudTonePointRecord rowPre = visiblePoints.ElementAt(i);
                AudTonePointRecord rowNext = visiblePoints.ElementAt(i + 1);

                // A no-response or vibrotactile point is never joined to either neighbour, which
                // breaks the line on both sides of it.
                bool canJoin = rowPre.TonePointStatus != PointStatus.NoResponse
                    && rowPre.TonePointStatus != PointStatus.NonTestEarOccludedNoResponse
                    && rowNext.TonePointStatus != PointStatus.NoResponse
                    && rowNext.TonePointStatus != PointStatus.NonTestEarOccludedNoResponse
                    && !rowPre.VibroTactile && !rowNext.VibroTactile;

                if (canJoin)
                {
                    int sfPrevious = rowPre.StimulusFrequency;
                    int sfNext = rowNext.StimulusFrequency;
                    // Fully connected mode joins any joinable pair, except that a pair starting at
                    // 20000 falls through to the stepwise rules below.
                    if (fullyConnected && sfPrevious != 20000)
                    {
                        rowPre.Wrapper.LineIndexH = lineIndex;
                        rowNext.Wrapper.LineIndexL = lineIndex;
                        lineIndex++;
                    }
                    else
                    {
                        int nextPrimaryFreq = -1;
                        // Starting from a primary frequency, the pair is joined only if the next
                        // point is at or below the next primary frequency in PrimaryFrequencies,
                        // so non-primary points in between still connect.
                        if (helper.IsPrimaryFrequency(sfPrevious) && sfPrevious != 20000)
                        {
                            int nextIndex = helper.PrimaryFrequencies.ToList().IndexOf(sfPrevious) + 1;
                            nextPrimaryFreq = helper.PrimaryFrequencies[nextIndex];
                            if (sfNext <= nextPrimaryFreq)
                            {
                                rowPre.Wrapper.LineIndexH = lineIndex;
                                rowNext.Wrapper.LineIndexL = lineIndex;
                                lineIndex++;
                            }
                        }
                        else if (!helper.IsPrimaryFrequency(sfPrevious))
                        {
                            // Starting from a non-primary frequency, the pair is joined only if
                            // the next point is exactly the next entry of FullRange. If the
                            // previous frequency is not in FullRange, IndexOf gives -1 and the
                            // comparison is made against the first entry.
                            int nextIndex = helper.FullRange.ToList().IndexOf(sfPrevious) + 1;
                            nextPrimaryFreq = helper.FullRange[nextIndex];
                            if (sfNext == nextPrimaryFreq)
                            {
                                rowPre.Wrapper.LineIndexH = lineIndex;
                                rowNext.Wrapper.LineIndexL = lineIndex;
                                lineIndex++;
                            }
                        }
                    }
                }
            }
        }
    }
}
