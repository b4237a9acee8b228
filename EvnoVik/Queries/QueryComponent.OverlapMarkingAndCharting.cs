/*
 * Sets the overlap and bilateral display flags on pure-tone audiogram points, then gathers the
 * points of one ear for one test or for every test. A full pass, PrepareChartingForATest, walks
 * each standard frequency of a test and runs the marking routines that fit the test type for each
 * intensity level found there. A narrower pass, PrepareChartingOnOperation through SetSymbolFlags,
 * re-marks only the level and frequency of the records it is given. The state these share is each
 * point's Wrapper: the PointOverlapType flag set, which the helpers here add to or remove from,
 * and the two bilateral booleans, which are cleared before bilateral pairs are marked again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoVik.Helper;
using System.Xml.Serialization;
using EvnoVik.Storage;
#region AUDData queries
namespace EvnoVik.Queries {
    public static partial class QueryComponent {

        #region Marking points One Kind Overlap Type and Two Kinds Overlap Type
        /// <summary>
        /// Marks each visible point in pointsWillMarked against the visible points of
        /// allOverlapedPoints that are not themselves being marked. Another point on the same ear
        /// adds SameSide and one on the opposite ear adds OtherSide. With removeFlag false, flags
        /// are only added, so earlier marks survive; with true, a missing match clears that flag.
        /// Example: marking a left point when the others hold only one right point adds OtherSide
        /// and, with removeFlag, drops SameSide.
        /// </summary>
        private static void MarkPointsOverlapType(IEnumerable<AudTonePointRecord> allOverlapedPoints, IEnumerable<AudTonePointRecord> pointsWillMarked, bool removeFlag = true) {
            // Elements of pointsWillMarked must not be null, since only allOverlapedPoints is
            // filtered for null.
            IEnumerable<AudTonePointRecord> visibleWillMarked = pointsWillMarked.Where(p => p.Wrapper.IsVisible);
            // Both side queries are lazy. Each Any() below re-runs the filter, including the
            // Contains test against visibleWillMarked, so every check reads the points' state at
            // that moment.
            var leftSidePoints = allOverlapedPoints.Where(p => p != null && p.Wrapper.IsVisible && !visibleWillMarked.Contains(p) && p.Wrapper.Condition.EarSide == EarSide.Left);
            var rightSidePoints = allOverlapedPoints.Where(p => p != null && p.Wrapper.IsVisible && !visibleWillMarked.Contains(p) && p.Wrapper.Condition.EarSide == EarSide.Right);
            foreach (AudTonePointRecord point in visibleWillMarked) {
                if (point.Wrapper.Condition.EarSide == EarSide.Left) {
                    if (leftSidePoints.Any()) {
                        point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Add(OverlapType.SameSide);
                    } else if (removeFlag) {
                        point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Remove(OverlapType.SameSide);
                    }
                    if (rightSidePoints.Any()) {
                        point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Add(OverlapType.OtherSide);
                    } else if (removeFlag) {
                        point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Remove(OverlapType.OtherSide);
                    }
                    continue;
                }
                // A point whose ear is neither Left nor Right falls through both branches and
                // keeps its flags.
                if (point.Wrapper.Condition.EarSide == EarSide.Right) {
                    if (leftSidePoints.Any()) {
                        point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Add(OverlapType.OtherSide);
                    } else if (removeFlag) {
                        point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Remove(OverlapType.OtherSide);
                    }
                    if (rightSidePoints.Any()) {
                        point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Add(OverlapType.SameSide);
                    } else if (removeFlag) {
                        point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Remove(OverlapType.SameSide);
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// Makes the same comparison as MarkPointsOverlapType but writes the SameKind flags, and
        /// only for some points. In an AC test only free-field conduction points are marked, while
        /// in MCL, UCL and Tinn tests every visible left or right point is; points of other test
        /// types are left alone. Which points count as the same kind is set only by what the caller
        /// passes in allOverlapedPoints.
        /// </summary>
        private static void MarkPointsSameKindOverlapType(IEnumerable<AudTonePointRecord> allOverlapedPoints, IEnumerable<AudTonePointRecord> pointsWillMarked, bool removeFlag = true) {

            IEnumerable<AudTonePointRecord> visibleWillMarked = pointsWillMarked.Where(p => p.Wrapper.IsVisible);
            var leftSidePoints = allOverlapedPoints.Where(p => p != null && p.Wrapper.IsVisible && !visibleWillMarked.Contains(p) && p.Wrapper.Condition.EarSide == EarSide.Left);
            var rightSidePoints = allOverlapedPoints.Where(p => p != null && p.Wrapper.IsVisible && !visibleWillMarked.Contains(p) && p.Wrapper.Condition.EarSide == EarSide.Right);


            foreach (AudTonePointRecord point in visibleWillMarked) {
                if (point.Wrapper.Condition.TestType == AudTestType.AC) {
                    if (point.Wrapper.Condition.EarSide == EarSide.Left) {
                        // Non-FF points of an AC test, such as phone or bone points, keep whatever
                        // SameKind flags they already had.
                        if (point.IsFFConduction) {
                            SetPointSameKindOverlap(point, leftSidePoints.Any(), rightSidePoints.Any(), removeFlag);
                        }
                    } else if (point.Wrapper.Condition.EarSide == EarSide.Right) {
                        if (point.IsFFConduction) {
                            SetPointSameKindOverlap(point, leftSidePoints.Any(), rightSidePoints.Any(), removeFlag);
                        }
                    }
                } else if (point.Wrapper.Condition.TestType == AudTestType.MCL || point.Wrapper.Condition.TestType == AudTestType.UCL || point.Wrapper.Condition.TestType == AudTestType.Tinn) {
                    if (point.Wrapper.Condition.EarSide == EarSide.Left) {
                        SetPointSameKindOverlap(point, leftSidePoints.Any(), rightSidePoints.Any(), removeFlag);
                    } else if (point.Wrapper.Condition.EarSide == EarSide.Right) {
                        SetPointSameKindOverlap(point, leftSidePoints.Any(), rightSidePoints.Any(), removeFlag);
                    }
                }

            }
        }

        /// <summary>
        /// Turns the two presence flags into flags relative to pt's own ear. For a right-ear point,
        /// hasLeftSidePoint means SameKindOtherSide and hasRightSidePoint means SameKindSameSide.
        /// removeFlag follows the same add-only or add-and-clear rule as the callers.
        /// </summary>
        private static void SetPointSameKindOverlap(AudTonePointRecord pt, bool hasLeftSidePoint, bool hasRightSidePoint, bool removeFlag) {
            if (pt.Wrapper.Condition.EarSide == EarSide.Left) {
                if (hasLeftSidePoint) {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.SameKindSameSide);
                } else if (removeFlag) {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameKindSameSide);
                }
                if (hasRightSidePoint) {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.SameKindOtherSide);
                } else if (removeFlag) {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameKindOtherSide);
                }
            } else if (pt.Wrapper.Condition.EarSide == EarSide.Right) {
                if (hasLeftSidePoint) {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.SameKindOtherSide);
                } else if (removeFlag) {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameKindOtherSide);
                }
                if (hasRightSidePoint) {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Add(OverlapType.SameKindSameSide);
                } else if (removeFlag) {
                    pt.Wrapper.PointOverlapType = pt.Wrapper.PointOverlapType.Remove(OverlapType.SameKindSameSide);
                }

            }
        }
        /// <summary>
        /// Clears only SameSide and OtherSide, leaving the SameKind flags and any others in place;
        /// ResetSameKindOverlapFlags is the counterpart for the SameKind pair.
        /// </summary>
        private static void ResetOverlapFlags(IEnumerable<AudTonePointRecord> results) {
            foreach (AudTonePointRecord point in results) {
                point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Remove(OverlapType.SameSide);
                point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Remove(OverlapType.OtherSide);
            }
        }

        private static void ResetSameKindOverlapFlags(IEnumerable<AudTonePointRecord> results) {
            foreach (AudTonePointRecord point in results) {
                point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Remove(OverlapType.SameKindSameSide);
                point.Wrapper.PointOverlapType = point.Wrapper.PointOverlapType.Remove(OverlapType.SameKindOtherSide);
            }
        }

        #endregion

        #region Marking Bilateral

        /// <summary>
        /// Null or empty input is a no-op. This matters because GetBilateralInFrequency returns
        /// null for a frequency where the ear has no points.
        /// </summary>
        public static void ResetBilateralsFlags(IEnumerable<AudTonePointRecord> bilaterals) {
            if (bilaterals != null && bilaterals.Any()) {
                foreach (AudTonePointRecord point in bilaterals) {
                    point.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency = false;
                    point.Wrapper.HasHigherLevelBiSymbol = false;
                }
            }
        }

        /// <summary>
        /// Clears and then re-marks bilateral pairs at one frequency of a test. It returns the
        /// pairs it marked, keyed by test type, or for AC by test type and conduction type; an
        /// empty dictionary means nothing was paired. Example: an AC test with one bilateral Phone
        /// point per ear at that frequency yields the key "AC_Phone", holding the left point and
        /// then the right one.
        /// </summary>
        public static Dictionary<string,List<AudTonePointRecord>> MarkBilateralInOverlaidChartByFrequency(PureToneDataPureToneTest test, int frequency) {
            Dictionary<string , List<AudTonePointRecord>> resultsGrouped = new Dictionary<string , List<AudTonePointRecord>>();
            List<AudTonePointRecord> pointsTwoSides = new List<AudTonePointRecord>();
            IEnumerable<AudTonePointRecord> allBilaterals;
            // Ten tests return here, before any flags are reset.
            if (test.TestType == AudTestType.Ten) {
                return resultsGrouped;
            }
            //MCL, UCL, Tinn only use One side value
            IEnumerable<AudTonePointRecord> bi_left = GetBilateralInFrequency(test, EarSide.Left, frequency);
            IEnumerable<AudTonePointRecord> bi_right = GetBilateralInFrequency(test, EarSide.Right, frequency);
            // Flags are reset before the empty check, so a point left without a partner on the
            // other ear loses a stale pairing.
            ResetBilateralsFlags(bi_left);
            ResetBilateralsFlags(bi_right);

            if (bi_left == null|| !bi_left.Any() || bi_right == null || !bi_right.Any()) {
                return resultsGrouped;
            }

            // For test types other than AC each ear contributes only its first bilateral point, so
            // at most one pair is marked.
            if (test.TestType != AudTestType.AC) {
                AudTonePointRecord left = bi_left?.First();
                AudTonePointRecord right = bi_right?.First();
                MarkTwoBilateralsInSameFrequency(left, right);
                pointsTwoSides.Add(left);
                pointsTwoSides.Add(right);
                resultsGrouped[test.TestType.ToString()] = pointsTwoSides;
            } else {
                allBilaterals = bi_left.Concat(bi_right);
                // Only conduction types with exactly two bilateral points, one on each ear, are
                // paired; a group of three, such as two left Phone points and one right, or of two
                // on one ear, is skipped and keeps the cleared flags.
                var groups = allBilaterals.GroupBy(i => i.ConductionType).Where(g => g.Count() == 2 && g.First().Wrapper.Condition.EarSide != g.Last().Wrapper.Condition.EarSide);
                if (groups.Any()) {
                    var groupedResults = groups.ToDictionary(g => g.Key, g => g.ToList());
                    foreach (SymbolConductionTypes key in groupedResults.Keys) {
                        // bi_left was concatenated before bi_right, and GroupBy keeps source order
                        // inside a group. So element 0 is the left point and element 1 the right
                        // one.
                        AudTonePointRecord left = groupedResults[key].ElementAt(0);
                        AudTonePointRecord right = groupedResults[key].ElementAt(1);
                        MarkTwoBilateralsInSameFrequency(left, right);
                        resultsGrouped[test.TestType.ToString()+"_"+key.ToString()] = groupedResults[key];
                    }
                }
            }
            return resultsGrouped;
        }

        /// <summary>
        /// Both points non-null marks them as a pair, and the one with the higher StimulusLevel
        /// gets HasHigherLevelBiSymbol. Equal levels favour first, so 40 against 40 flags the first
        /// point, while 30 against 45 flags the second. If only one point is given, its flags are
        /// cleared.
        /// </summary>
        private static void MarkTwoBilateralsInSameFrequency(AudTonePointRecord first, AudTonePointRecord second) {
            if (first == null && second == null) {
                return;
            } else if (first != null && second == null) {
                first.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency = false;
                first.Wrapper.HasHigherLevelBiSymbol = false;
            } else if (first == null && second != null) {
                second.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency = false;
                second.Wrapper.HasHigherLevelBiSymbol = false;
            } else {
                first.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency = true;
                second.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency = true;
                if (first.StimulusLevel >= second.StimulusLevel) {
                    first.Wrapper.HasHigherLevelBiSymbol = true;
                    second.Wrapper.HasHigherLevelBiSymbol = false;
                } else {
                    first.Wrapper.HasHigherLevelBiSymbol = false;
                    second.Wrapper.HasHigherLevelBiSymbol = true;
                }

            }
        }


        /// <summary>
        /// Returns null rather than an empty sequence when the ear has no points at this frequency.
        /// Otherwise it returns a lazy filter over that frequency's list, keeping points whose
        /// condition applies bilateral logic.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetBilateralInFrequency(PureToneDataPureToneTest test, EarSide earSide, int frequency) {
            var dics = GetFrequencyPointsDictionary(test, earSide);
            IEnumerable<AudTonePointRecord> results = null;
            if (dics.Keys.Contains(frequency)) {
                results = dics[frequency].Where(i => i.Wrapper.Condition.ApplyBilateralLogic);
            }
            return results;
        }
        #endregion

        #region Frequency related Utilities/Queries
        /// <summary>
        /// Returns an empty dictionary when the test has no points for this ear.
        /// </summary>
        private static Dictionary<int, List<AudTonePointRecord>> GetFrequencyPointsDictionary(PureToneDataPureToneTest test, EarSide earSide) {
            var points = GetOneSidePointsFromPureToneTest(test, earSide, false);
            // Each group holds every point at one stimulus frequency. The inner OrderBy sorts on
            // that same key and is stable, so a group's points stay in the order
            // GetOneSidePointsFromPureToneTest returned them.
            var groupByFrequency = points?.GroupBy(i => i.StimulusFrequency).OrderBy(j => j.Key);
            // The null-conditional chain lets a null points sequence reach the ?? fallback.
            return groupByFrequency?.ToDictionary(g => g.Key, g=>g.OrderBy(p => p.StimulusFrequency).ToList()) ?? new Dictionary<int, List<AudTonePointRecord>>();
        }
        #endregion
        #region Obtain AudPoint Viewmodels to chart
        /// <summary>
        /// Flags are prepared first, so the points gathered next already carry this pass's overlap
        /// and bilateral marks. Null from the gathering step is passed on as null; otherwise the
        /// result is materialized into a list.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetAudTonePointRdsOneTestForCharting(PureToneDataPureToneTest test, EarSide earSide, bool overlaidGraph = false) {
            PrepareChartingForATest(test, earSide, overlaidGraph);
            var results = GetOneSideStardardHzPointsFromPureToneTest(test, earSide, true);
            if (results == null)
                return null;
            return results.ToList();
        }

        private static void PrepareChartingForATest(PureToneDataPureToneTest test, EarSide earSide, bool overlaidGraph) {
            string newValue = string.Empty;
            var dics = GetFrequencyPointsDictionary(test, earSide);
            Frequencies helper = new Frequencies();
            // Only frequencies the Frequencies helper reports as standard are marked; points at
            // other frequencies keep their existing flags.
            var validFrequenciesInTest = dics.Where(i => helper.IsInStandardFrequenceis(i.Key)).ToDictionary(i => i.Key, i => i.Value).Keys;
            foreach (var key in validFrequenciesInTest) {
                var levels = GetTestIntensityLevelPointsDictionaryByFrequency(test, earSide, key, true);
                if (test.TestType == AudTestType.AC) {
                    // For each level, AC/BC overlap is marked first. Free-field overlap is then
                    // marked for the six aided, implant and BA conditions, then FF point overlap
                    // for those plus Unaided. The secondary-symbol pass runs once per frequency,
                    // after all levels.
                    foreach (var lv in levels.Keys) {
                        MarkACBCOverlapType(test, lv, key);
                        MarkFFHearConditionFFOverlapType(HearingConditionDevice.Aided, test, lv, key);
                        MarkFFHearConditionFFOverlapType(HearingConditionDevice.Aided2, test, lv, key);
                        MarkFFHearConditionFFOverlapType(HearingConditionDevice.CochlearImplant, test, lv, key);
                        MarkFFHearConditionFFOverlapType(HearingConditionDevice.CochlearImplant2, test, lv, key);
                        MarkFFHearConditionFFOverlapType(HearingConditionDevice.BA, test, lv, key);
                        MarkFFHearConditionFFOverlapType(HearingConditionDevice.BA2, test, lv, key);
                        MarkFFPointsOverlapType(test, lv, key, HearingConditionDevice.Unaided);
                        MarkFFPointsOverlapType(test, lv, key, HearingConditionDevice.Aided);
                        MarkFFPointsOverlapType(test, lv, key, HearingConditionDevice.Aided2);
                        MarkFFPointsOverlapType(test, lv, key, HearingConditionDevice.CochlearImplant);
                        MarkFFPointsOverlapType(test, lv, key, HearingConditionDevice.CochlearImplant2);
                        MarkFFPointsOverlapType(test, lv, key, HearingConditionDevice.BA);
                        MarkFFPointsOverlapType(test, lv, key, HearingConditionDevice.BA2);
                    }
                    MarkUsingSecondarySymbolsBothSide(test, key);
                } else if (IsMCLUCLTinn(test, out newValue)) {
                    foreach (var lv in levels.Keys) {
                        MarkMclUclTinnPointsOverlapType(test, lv, key);
                    }
                }
                // Mark bi symbol in overlaid chart
                if (GetUseBlackSfWithLetterFromTest(test) && overlaidGraph && test.TestType != AudTestType.Ten) {
                    MarkBilateralInOverlaidChartByFrequency(test, key);
                }
            }
        }

        /// <summary>
        /// Each test is prepared and read in turn, and its points for this ear are joined into one
        /// list before OrderPointsByImageIndex orders them. A test yielding null or no points adds
        /// nothing, so the list passed on may be empty.
        /// </summary>
        public static List<AudTonePointRecord> GetAudTonePointRdsAllTestForCharting(PureToneData data, EarSide earSide, bool overlaidGraph = false) {
            List<AudTonePointRecord> results = new List<AudTonePointRecord>();
            foreach (var t in data.PureToneTest) {
                PrepareChartingForATest(t, earSide, overlaidGraph);
                var points = GetOneSideStardardHzPointsFromPureToneTest(t, earSide, true)?.ToList();
                if (points != null && points.Any()) {
                    results = results.Concat(points).ToList();
                }
            } 
            var list = OrderPointsByImageIndex(earSide, results);
            return list?.ToList();
        }

        /// <summary>
        /// Re-marks flags around changed points instead of the whole test. The target and each
        /// related record go through SetSymbolFlags, then bilateral pairs at the target's frequency
        /// are redone. A null target or test does nothing, and a null or empty relatedRecord only
        /// skips the loop.
        /// </summary>
        private static void PrepareChartingOnOperation(PureToneDataPureToneTest test, AudTonePointRecord targetRecord, IList<AudTonePointRecord> relatedRecord, bool overlaidGraph) {
            if (targetRecord == null || test == null)
                return;
            SetSymbolFlags(test, targetRecord);
            if (relatedRecord != null && relatedRecord.Any()) {
                foreach (AudTonePointRecord record in relatedRecord) {
                    SetSymbolFlags(test, record);
                }
            }
            // Unlike the full pass, this gate uses the target point's own UseBlackSFWithLetter
            // flag rather than the test-level setting.
            if (targetRecord.Wrapper.UseBlackSFWithLetter && overlaidGraph && test.TestType != AudTestType.Ten) {
                MarkBilateralInOverlaidChartByFrequency(test, targetRecord.StimulusFrequency);
            }
        }

        /// <summary>
        /// Chooses which marking routines to rerun from the record's conduction type, all at the
        /// record's own level and frequency. Conduction types not listed in the switch, and tests
        /// that are neither AC nor accepted by IsMCLUCLTinn, change nothing.
        /// </summary>
        private static void SetSymbolFlags(PureToneDataPureToneTest test, AudTonePointRecord record) {
            string newValue = string.Empty;
            if (test == null) {
                return;
            }
            if (test.TestType == AudTestType.AC) {
                switch (record.ConductionType) {
                    // Earphone and bone conduction points share the AC/BC overlap pass and the
                    // secondary-symbol pass for their frequency.
                    case SymbolConductionTypes.Phone:
                    case SymbolConductionTypes.HFPhone:
                    case SymbolConductionTypes.InsertPhone:
                    case SymbolConductionTypes.BC:
                    case SymbolConductionTypes.BCForehead:
                    MarkACBCOverlapType(test, record.StimulusLevel, record.StimulusFrequency);
                    MarkUsingSecondarySymbolsBothSide(test, record.StimulusFrequency);
                    break;
                // An unaided FF point is checked against every aided, implant and BA condition.
                // Each device-specific FF type below reruns only its own condition's pair of
                // calls.
                case SymbolConductionTypes.FF:
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.Aided, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.Aided2, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.CochlearImplant, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.CochlearImplant2, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.BA, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.BA2, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency, HearingConditionDevice.Unaided);
                    break;
                case SymbolConductionTypes.FFAided:
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.Aided, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency, HearingConditionDevice.Aided);
                    break;
                case SymbolConductionTypes.FFAided2:
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.Aided2, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency, HearingConditionDevice.Aided2);
                    break;
                case SymbolConductionTypes.FFCI:
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.CochlearImplant, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency, HearingConditionDevice.CochlearImplant);
                    break;
                case SymbolConductionTypes.FFCI2:
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.CochlearImplant2, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency, HearingConditionDevice.CochlearImplant2);
                    break;
                case SymbolConductionTypes.FFBA:
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.BA, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency, HearingConditionDevice.BA);
                    break;
                case SymbolConductionTypes.FFBA2:
                    MarkFFHearConditionFFOverlapType(HearingConditionDevice.BA2, test, record.StimulusLevel, record.StimulusFrequency);
                    MarkFFPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency, HearingConditionDevice.BA2);
                    break;
            }
            } else if (IsMCLUCLTinn(test, out newValue)) {
                // MCL, UCL and Tinn records need one overlap pass at their level and frequency,
                // whatever their conduction type.
                MarkMclUclTinnPointsOverlapType(test, record.StimulusLevel, record.StimulusFrequency);
            }
        }
        #endregion
    }
}
#endregion
