/*
 * Decides which tone points to hide when masked and unmasked results share a frequency, switches
 * their visibility, and prepares point collections for a converter.
 * GetPointsShouldBeInvisibleInMaskedUnmaskedCohabit picks the points to hide at each frequency.
 * ChangeToInvisibleWhenChangeCohabitRule hides them for one ear and then thins out paired BC
 * points, and ProcessChangeMaskedUnmaskedCohabitRule runs that for both ears or makes hidden
 * points visible again. The FilterPoints helpers edit conduction-type dictionaries in place,
 * GetNamedCurveDictionaryForTestForConverter sorts points into named curves, and ProcessSFPoint
 * removes SF-related points and resets occluded statuses across a session.
 */
using EvnoVik;
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoVik.Helper;

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        #region MaskedUnmaskedCohabitRule

        /// <summary>
        /// Returns, per frequency, the points to hide for one ear; nothing is hidden here. A
        /// frequency gets an entry whenever some eligible conduction type has exactly two points,
        /// even if the masked rule then picks none, so entries can hold empty lists.
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetPointsShouldBeInvisibleInMaskedUnmaskedCohabit(PureToneDataPureToneTest hlTest, EarSide earSide,
            bool useMaskedUnmaskedInSameFrequencyOnOffRule, bool isUKSet = false)
        {
            var frequencyPointsDictionary = GetFrequencyPointsDictionary(hlTest, earSide);

            var invisiblePointDict = new Dictionary<int, List<AudTonePointRecord>>();
            foreach (var frequency in frequencyPointsDictionary.Keys)
            {
                var conductionPointsDic = frequencyPointsDictionary[frequency]
                                            .GroupBy(p => p.ConductionType).ToDictionary(g => g.Key, g => g.ToList());
                var acConductionPoints = conductionPointsDic?.Where(p => p.Key.IsACConduction());

                // With more than one AC conduction type at this frequency, the AC points are
                // pooled so the pair check below treats them as one column.
                if (acConductionPoints != null && acConductionPoints.Count() > 1)
                {
                    // The newest AC point by CreationIndex decides which group keeps the points.
                    // Example: Phone points with indices 3 and 4 and an InsertPhone point with
                    // index 5 give InsertPhone, so the Phone group is removed and its points are
                    // appended to the InsertPhone list.
                    var lastACResult = acConductionPoints.SelectMany(p => p.Value).OrderBy(r => r.CreationIndex).LastOrDefault();

                    // Only the first AC group whose type differs from the newest point's type is
                    // merged; with three AC types one group stays separate.
                    var otherACGroup = acConductionPoints.FirstOrDefault(p => p.Key != lastACResult?.ConductionType);

                    conductionPointsDic.Remove(otherACGroup.Key);
                    conductionPointsDic[lastACResult.ConductionType] = conductionPointsDic[lastACResult.ConductionType].Concat(otherACGroup.Value).ToList();
                }
                // The FF family and BCForehead never take part, and AC types are skipped too when
                // the UK set applies (see IsACUKCase).
                foreach (var conductionType in conductionPointsDic.Keys.Where(tt => tt != SymbolConductionTypes.FFAided && tt != SymbolConductionTypes.FFAided2 &&
                    tt != SymbolConductionTypes.FFCI && tt != SymbolConductionTypes.FFCI2 && tt != SymbolConductionTypes.FFBA
                    && tt != SymbolConductionTypes.FFBA2
                    && tt != SymbolConductionTypes.FF && tt != SymbolConductionTypes.BCForehead
                    && !IsACUKCase(tt, isUKSet)))
                {
                    // Points under bilateral logic and unassigned BC points are left out, so they
                    // are never picked as the point to hide.
                    var point = conductionPointsDic[conductionType].Where(p => !p.Wrapper.Condition.ApplyBilateralLogic && !p.IsBCUnassigned).ToList();

                    // The rule acts only on an exact pair; a single point or three or more points
                    // at the frequency leave everything visible.
                    if (point.Count == 2)
                    {
                        AudTonePointRecord invisiblePoint = null;

                        if (useMaskedUnmaskedInSameFrequencyOnOffRule)
                        {
                            // With the on/off rule, a point counts as masked if either mask flag
                            // is set. If both points are masked the first in list order is hidden;
                            // if neither is, nothing is hidden.
                            invisiblePoint = point.FirstOrDefault(p => p.Wrapper.Condition.Masked || p.Wrapper.Condition.MclUclTinnTenMasked);
                        }
                        else
                        {
                            // Without the rule the earlier-created point is hidden, so the latest
                            // result stays visible whatever its masking.
                            point = point.OrderBy(p => p.CreationIndex).ToList();
                            invisiblePoint = point.ElementAt(0);
                        }

                        if (!invisiblePointDict.Keys.Contains(frequency))
                        {
                            invisiblePointDict.Add(frequency, new List<AudTonePointRecord>());
                        }

                        if (invisiblePoint != null)
                        {
                            invisiblePointDict[frequency].Add(invisiblePoint);
                        }
                    }
                }
            }

            return invisiblePointDict;
        }

        /// <summary>
        /// A loaded SymbolImages.SymbolSet overrides the flag passed in; the parameter is used only
        /// when no symbol set is loaded.
        /// </summary>
        private static bool IsACUKCase(SymbolConductionTypes conduction, bool isUKSymbol)
        {
            if (SymbolImages.SymbolSet == null)
            {
                return conduction.IsACConduction() && isUKSymbol;
            }
            return conduction.IsACConduction() && SymbolImages.SymbolSet.IsUKSet;
        }

        /// <summary>
        /// When cohabit is on, the hiding is applied to both ears. When it is off, every point that
        /// GetAllInvisiblePointsFromPureToneTest returns is made visible. A null test is ignored.
        /// </summary>
        public static void ProcessChangeMaskedUnmaskedCohabitRule(PureToneDataPureToneTest hlTest,
                                                                  bool maskedUnmaskedCohabit,
                                                                  bool useMaskedUnmaskedInSameFrequencyOnOffRule,
                                                                  bool isUKSymbol = false)
        {
            if (hlTest == null)
            {
                return;
            }

            if (maskedUnmaskedCohabit)
            {
                ChangeToInvisibleWhenChangeCohabitRule(hlTest, EarSide.Left, useMaskedUnmaskedInSameFrequencyOnOffRule, isUKSymbol);
                ChangeToInvisibleWhenChangeCohabitRule(hlTest, EarSide.Right, useMaskedUnmaskedInSameFrequencyOnOffRule, isUKSymbol);
            }
            else
            {
                var invisiblePoints = GetAllInvisiblePointsFromPureToneTest(hlTest);
                foreach (var point in invisiblePoints)
                {
                    point.Wrapper.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Runs in two ordered steps for one ear. First the points chosen by
        /// GetPointsShouldBeInvisibleInMaskedUnmaskedCohabit are hidden. Then, per frequency,
        /// assigned BC points that are still visible are checked again. Because the second step
        /// reads IsVisible, it must run after the first.
        /// </summary>
        private static void ChangeToInvisibleWhenChangeCohabitRule(PureToneDataPureToneTest hlTest,
                                                                   EarSide earSide,
                                                                   bool useMaskedUnmaskedInSameFrequencyOnOffRule,
                                                                   bool isUKSet = false)
        {

            var invisibilityDict = GetPointsShouldBeInvisibleInMaskedUnmaskedCohabit(hlTest, earSide, useMaskedUnmaskedInSameFrequencyOnOffRule, isUKSet);
            if (invisibilityDict.Any())
            {
                // Make points' visibility property to false
                foreach (var frequency in invisibilityDict.Keys)
                {
                    foreach (var point in invisibilityDict[frequency])
                    {
                        point.Wrapper.IsVisible = false;
                    }
                }
            }

            // Fetched again after the hiding above, so the BC step sees the visibility the first
            // step has just set.
            var frequencyPointsDictionary = GetFrequencyPointsDictionary(hlTest, earSide);

            // Second step, process cohabit in BC column
            foreach (var frequency in frequencyPointsDictionary.Keys)
            {
                var bilateralBCPoints = frequencyPointsDictionary[frequency]
                    .Where(p => p.ConductionType == SymbolConductionTypes.BC && !p.IsBCUnassigned && p.Wrapper.IsVisible)?.OrderBy(p => p.CreationIndex);

                // As in the first step, only an exact pair counts: with two visible assigned BC
                // points the one with the lower CreationIndex is hidden and the newer one stays.
                if (bilateralBCPoints.Count() == 2)
                {
                    var invisiblePoint = bilateralBCPoints.First();
                    invisiblePoint.Wrapper.IsVisible = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the test's points whose AudMeasConditionGUID matches the given condition's GUID.
        /// When the test has no points, the unfiltered result (null or empty) is returned as is.
        /// The filter is lazy, so measRd is read only when the result is enumerated.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetAudTonePointRdByMeasureCondRd(PureToneDataPureToneTest test, AudMeasConditionsRecord measRd)
        {
            IEnumerable<AudTonePointRecord> testPoints = GetAllPointsFromPureToneTest(test);
            if (testPoints != null && testPoints.Any())
            {
                testPoints = testPoints.Where(r => r != null && r.AudMeasConditionGUID == measRd.GUID);
            }

            return testPoints;
        }

        /// <summary>
        /// Applies MarkUsingSecondarySymbols to every frequency of one ear except the converted
        /// OctaveRange8KMainFrequency value. For tests that are not Pure the loop runs but does
        /// nothing.
        /// </summary>
        public static void ProcessSecondarySymbolLogicForConverter(PureToneDataPureToneTest test,
                                                                  EarSide earSide,
                                                                  bool isUKSymbolSet)
        {
            Dictionary<int, List<AudTonePointRecord>> frequencyPointsDictionary = null;
            frequencyPointsDictionary = GetFrequencyPointsDictionary(test, earSide);
            var helper = new EvnoVik.Helper.Frequencies();

            // The excluded frequency is compared after helper.ConvertFrequency, so the comparison
            // uses the same units as the dictionary keys.
            foreach (var frequency in frequencyPointsDictionary.Where(p => !p.Key.Equals(helper.ConvertFrequency(FrequencyStandards.OctaveRange8KMainFrequency))).ToDictionary(p => p.Key, p => p.Value).Keys)
            {
                if (test.TestType == AudTestType.Pure)
                {
                    MarkUsingSecondarySymbols(isUKSymbolSet, test, earSide, frequency);
                }
            }
        }
        /// <summary>
        /// First drops unassigned BC points, then vibrotactile points. Both steps change the passed
        /// dictionary itself, and they can remove conduction types whose lists end up empty.
        /// </summary>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> FilterOutHLTestSIIPoints(Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> orgDic)
        {
            return FilterOutVibrotactilePoints(FilterOutBCEarUnspecifiedMastoidPoints(orgDic));
        }

        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> FilterOutBCEarUnspecifiedMastoidPoints(Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> orgDic)
        {
            return FilterPoints(orgDic, SymbolConductionTypes.BC, r => !r.IsBCUnassigned);
        }

        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> FilterOutVibrotactilePoints(Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> orgDic)
        {
            // Each nested call filters one conduction type and hands the same dictionary to the
            // next call: Phone, InsertPhone, HFPhone, BC, then BCForehead. Other types are not
            // touched.
            return FilterPoints(
                     FilterPoints(
                       FilterPoints(
                         FilterPoints(
                           FilterPoints(orgDic, SymbolConductionTypes.Phone, r => !r.VibroTactile),
                         SymbolConductionTypes.InsertPhone, r => !r.VibroTactile),
                      SymbolConductionTypes.HFPhone, r => !r.VibroTactile),
                    SymbolConductionTypes.BC, r => !r.VibroTactile),
                SymbolConductionTypes.BCForehead, r => !r.VibroTactile);
        }

        /// <summary>
        /// Changes orgDic in place and returns that same instance. For the given type it keeps only
        /// non-null points that match pred, and it removes the key when none match. Example: BC
        /// holding [unassigned a, b] with the "assigned" predicate becomes [b]; BC holding only [a]
        /// loses its key. A missing key leaves the dictionary unchanged.
        /// </summary>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> FilterPoints(Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> orgDic, SymbolConductionTypes sbTypes, Func<AudTonePointRecord, bool> pred)
        {
            var returnDic = orgDic;
            if (orgDic.Keys.Contains(sbTypes))
            {
                var filtered = orgDic[sbTypes].Where(r => r != null && pred(r));

                if (filtered.Any())
                {
                    returnDic[sbTypes] = filtered.ToList();
                }
                else
                {
                    returnDic.Remove(sbTypes);
                }
            }
            return returnDic;
        }

        /// <summary>
        /// Builds named curves for one ear and frequency range, each list sorted by CreationIndex.
        /// Bilateral points go under "&lt;type&gt;Bilateral". Visible points go under "ACCoexist"
        /// or "&lt;type&gt;Coexist" when cohabit is on and UK symbols are not used; otherwise they
        /// go under "ACFMasked"/"ACUnmasked" or "&lt;type&gt;Masked"/"&lt;type&gt;Unmasked".
        /// </summary>
        public static Dictionary<string, List<AudTonePointRecord>> GetNamedCurveDictionaryForTestForConverter(PureToneDataPureToneTest test,
                                                                                                              EarSide earSide,
                                                                                                              int startFreq,
                                                                                                              int endFreq,
                                                                                                              bool isUKSymbols,
                                                                                                              bool maskUnmaskCohabit = true)
        {
            var curvePointsDictionary = new Dictionary<string, List<AudTonePointRecord>>();
            var visiblePointDic = GetConductionTypeVisiblePointsDictionaryForTest(test, earSide, startFreq, endFreq);
            var filteredVisiblePointDic = test.TestType == AudTestType.Pure ? FilterOutHLTestSIIPoints(visiblePointDic) : visiblePointDic;
            var ptCondPtDic = GetConductionTypePointsDictionaryForTestBilateral(test, earSide, startFreq, endFreq);

            var bilateralACPoints = new List<AudTonePointRecord>();
            foreach (var condType in ptCondPtDic.Keys)
            {
                var pts = ptCondPtDic[condType];
                var key = condType.ToString() + "Bilateral";
                // AC bilateral lists build on each other: each AC key gets a new list holding all
                // AC points seen so far. Example: with Phone handled before InsertPhone,
                // "PhoneBilateral" holds the Phone points and "InsertPhoneBilateral" holds Phone
                // plus InsertPhone.
                if (pts.Any() && condType.IsACConduction())
                {
                    bilateralACPoints = bilateralACPoints.Concat(pts).ToList();
                    curvePointsDictionary[key] = bilateralACPoints;
                }
                else if (pts.Any())
                {
                    curvePointsDictionary[key] = pts;
                }
            }

            // Setup for MaskedUnmaskedCohabitRule points
            // Combine the AC points into a separate key, all other points leave as-is
            var allACVisiblePoints = test.TestType == AudTestType.Pure ? bilateralACPoints : new List<AudTonePointRecord>();
            // The masked AC list starts empty, while for Pure tests the unmasked and coexist lists
            // start with the bilateral AC points. Those seed points appear in "ACUnmasked" or
            // "ACCoexist" only if at least one visible AC point of that kind also exists.
            var acVisMaskPts = new List<AudTonePointRecord>();
            var acVisUnMaskPts = test.TestType == AudTestType.Pure ? bilateralACPoints : new List<AudTonePointRecord>();

            // Add other visible points to the dictionary
            const string coexistAC = "ACCoexist";
            const string maskedAC = "ACFMasked";
            const string unmaskedAC = "ACUnmasked";
            foreach (var condType in filteredVisiblePointDic.Keys)
            {
                var coexistKey = condType.ToString() + "Coexist";
                var maskedKey = condType.ToString() + "Masked";
                var unmaskedKey = condType.ToString() + "Unmasked";

                var pts = filteredVisiblePointDic[condType];
                if (pts != null && pts.Any())
                {
                    if (maskUnmaskCohabit && !isUKSymbols)
                    {
                        if (condType.IsACConduction())
                        {
                            allACVisiblePoints = allACVisiblePoints.Concat(pts).ToList();
                            curvePointsDictionary[coexistAC] = allACVisiblePoints;
                        }
                        else
                        {
                            curvePointsDictionary[coexistKey] = pts;
                        }
                    }
                    else
                    {
                        // Either mask flag puts a point in the masked list; points with neither
                        // flag go to unmasked, and null points go to neither.
                        var maskPts = pts.Where(p => p != null && (p.Wrapper.Condition.Masked || p.Wrapper.Condition.MclUclTinnTenMasked)).ToList();
                        var unmaskPts = pts.Where(p => p != null && !p.Wrapper.Condition.Masked && !p.Wrapper.Condition.MclUclTinnTenMasked).ToList();

                        if (condType.IsACConduction())
                        {
                            if (maskPts.Any())
                            {
                                acVisMaskPts = acVisMaskPts.Concat(maskPts).ToList();
                                curvePointsDictionary[maskedAC] = acVisMaskPts.ToList();
                            }

                            if (unmaskPts.Any())
                            {
                                acVisUnMaskPts = acVisUnMaskPts.Concat(unmaskPts).ToList();
                                curvePointsDictionary[unmaskedAC] = acVisUnMaskPts.ToList();
                            }
                        }
                        else
                        {
                            if (maskPts.Any())
                            {
                                curvePointsDictionary[maskedKey] = maskPts.ToList();
                            }

                            if (unmaskPts.Any())
                            {
                                curvePointsDictionary[unmaskedKey] = unmaskPts.ToList();
                            }
                        }
                    }
                }
            }

            // The keys are copied first because the loop assigns back into the same dictionary.
            foreach (var key in curvePointsDictionary.Keys.ToList())
            {
                curvePointsDictionary[key] = curvePointsDictionary[key].OrderBy(i => i.CreationIndex).ToList();
            }
            return curvePointsDictionary;
        }

        /// <summary>
        /// Works on pure-tone tests except Ten and Weber, then on speech tests. In each, it removes
        /// the selected SF-related points and then resets NonTestEarOccluded to Normal and
        /// NonTestEarOccludedNoResponse to NoResponse, so no occluded status is left in those
        /// tests.
        /// </summary>
        public static void ProcessSFPoint(AudSession session)
        {
            if (session.AudData != null && session.AudData.HasPureToneData)
            {
                foreach (var test in session.AudData.PureToneData.PureToneTest.Where(t => t.TestType != AudTestType.Ten && t.TestType != AudTestType.Weber))
                {
                    var nonSFExceptPoints = GetPureToneBlackNonBilateralSfPoints(test);

                    // Removing a point can also remove its measurement condition; see
                    // RemovePointsFromPureToneTest.
                    RemovePointsFromPureToneTest(test, nonSFExceptPoints == null ? null : nonSFExceptPoints.ToList());

                    // Change EarOccluded to Normal
                    foreach (var hlpoint in test.AudTonePoint.Where(p => p.TonePointStatus == PointStatus.NonTestEarOccluded))
                    {
                        hlpoint.TonePointStatus = PointStatus.Normal;
                    }
                    foreach (var hlpoint in test.AudTonePoint.Where(p => p.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse))
                    {
                        hlpoint.TonePointStatus = PointStatus.NoResponse;
                    }
                }
            }


            if (session.AudData != null && session.AudData.HasSpeechData)
            {
                foreach (var test in session.AudData.SpeechData.SpeechTest)
                {
                    // Selects speech points that use the black SF symbol and have a definite ear
                    // side; points with EarSide.None are kept.
                    var nonSFExceptPoints = test.SpeechResultPoint.Where(p => p.UseBlackSFSymbol(test) && p.GetEarSide(test) != EarSide.None);

                    // ToList evaluates the selection before removal starts, so the query is not
                    // read while the collection it scans is changing.
                    RemovePointsFromSpeechTest(test, nonSFExceptPoints == null ? null : nonSFExceptPoints.ToList());

                    // Change EarOccluded to Normal
                    foreach (var speechPoint in test.SpeechResultPoint.Where(p => p.SpeechPointStatus == PointStatus.NonTestEarOccluded))
                    {
                        speechPoint.SpeechPointStatus = PointStatus.Normal;
                    }
                    foreach (var speechPoint in test.SpeechResultPoint.Where(p => p.SpeechPointStatus == PointStatus.NonTestEarOccludedNoResponse))
                    {
                        speechPoint.SpeechPointStatus = PointStatus.NoResponse;
                    }

                }
            }
        }
        /// <summary>
        /// Removes each given point and, once no other point in the test refers to the same
        /// AudMeasConditionGUID, removes that measurement condition as well. Null or empty input
        /// leaves the test unchanged.
        /// </summary>
        private static void RemovePointsFromPureToneTest(PureToneDataPureToneTest test, List<AudTonePointRecord> removedPoints)
        {
            if (test == null)
            {
                return;
            }

            if (removedPoints != null && removedPoints.Any())
            {
                foreach (var removedPoint in removedPoints)
                {
                    test.AudTonePoint.Remove(removedPoint);
                    // Checked after the removal, so any match is another point still using the
                    // condition, which keeps that condition in place.
                    var ptLeft = test.AudTonePoint.FirstOrDefault(p => p != null && p.AudMeasConditionGUID == removedPoint.AudMeasConditionGUID && !p.Equals(removedPoint));
                    if (ptLeft == null)
                    {
                        var measurementCondition = test.AudMeasurementConditions.FirstOrDefault(c => c != null && c.GUID == removedPoint.AudMeasConditionGUID);
                        test.AudMeasurementConditions.Remove(measurementCondition);
                    }
                }
            }
        }
    }
}
