/*
 * Turns tone points, grouped into named curves, into line segments for charting. Within a curve,
 * points carrying line indexes are paired by those indexes into LinePosition segments, and each
 * segment's side, conduction label, symbol flags and color come from the curve's first point. The
 * dictionary builders fetch curves either for one ear or, for the overlaid chart, for both ears
 * under ear-prefixed keys plus merged free-field curves. They then mark line indexes and build the
 * lines for each curve. Repeated lines are then dropped in one of two ways: BC lines are compared
 * with AC lines and aided or CI lines with FF lines, or only one line is kept per set of identical
 * endpoints, preferring a black one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Drawing;

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        /// <summary>
        /// Builds the segments of one curve. Each point's Wrapper.LineIndexL and LineIndexH name up
        /// to two lines it belongs to, and every index shared by exactly two entries becomes one
        /// segment. Every segment's style is read from the first point, so the caller should pass
        /// points of one curve whose indexes MarkLineIndexInPointsForACurve has already set.
        /// </summary>
        public static IEnumerable<LinePosition> GetLinePositionsFromOneCurve(IEnumerable<AudTonePointRecord> allPontsForACurve, bool overlaid = false)
        {
            List<LinePosition> positionsList = new List<LinePosition>();
            List<DataPosition> allLinePositions = new List<DataPosition>();
            // A null curve or one with fewer than two points cannot form a segment and yields an
            // empty list.
            if (allPontsForACurve == null || allPontsForACurve.Count() < 2)
            {
                return positionsList;
            }
            
            // Points with both indexes at -1 belong to no line and are skipped.
            foreach(AudTonePointRecord apt in allPontsForACurve.Where(i => i.Wrapper.LineIndexL != -1 || i.Wrapper.LineIndexH != -1).ToList())
            {
                // Only the H index is set, so the point belongs to exactly one line and is grouped
                // under H.
                if (apt.Wrapper.LineIndexH != -1 && apt.Wrapper.LineIndexL == -1)
                {
                    DataPosition dp = new DataPosition(apt.StimulusFrequency, apt.StimulusLevel, apt.Tag);
                    dp.LineIndexL = apt.Wrapper.LineIndexL;
                    dp.LineIndexH = apt.Wrapper.LineIndexH;
                    dp.LineGroupIndex = apt.Wrapper.LineIndexH;
                    allLinePositions.Add(dp);
                }
                else if (apt.Wrapper.LineIndexH == -1 && apt.Wrapper.LineIndexL != -1)
                {
                    DataPosition dp = new DataPosition(apt.StimulusFrequency, apt.StimulusLevel, apt.Tag);
                    dp.LineIndexL = apt.Wrapper.LineIndexL;
                    dp.LineIndexH = apt.Wrapper.LineIndexH;
                    dp.LineGroupIndex = apt.Wrapper.LineIndexL;
                    allLinePositions.Add(dp);
                }
                else
                {
                    // Both indexes are set, so the point joins two lines and is added twice, once
                    // under each index. Example: A (L -1, H 0), B (L 0, H 1) and C (L 1, H -1)
                    // give group 0 = {A, B} and group 1 = {B, C}, which become segments A–B and
                    // B–C sharing B.
                    DataPosition dpL = new DataPosition(apt.StimulusFrequency, apt.StimulusLevel, apt.Tag);
                    dpL.LineIndexL = apt.Wrapper.LineIndexL;
                    dpL.LineIndexH = apt.Wrapper.LineIndexH;
                    dpL.LineGroupIndex = apt.Wrapper.LineIndexL;
                    allLinePositions.Add(dpL);

                    DataPosition dpH = new DataPosition(apt.StimulusFrequency, apt.StimulusLevel, apt.Tag);
                    dpH.LineIndexL = apt.Wrapper.LineIndexL;
                    dpH.LineIndexH = apt.Wrapper.LineIndexH;
                    dpH.LineGroupIndex = apt.Wrapper.LineIndexH;
                    allLinePositions.Add(dpH);
                }
            }

            var lineGroups = allLinePositions.GroupBy(i => i.LineGroupIndex).Where(p => p.Key != -1);
            bool useBlackSfWithLetter = allPontsForACurve.ElementAt(0).Wrapper.UseBlackSFWithLetter;
            // Only groups of exactly two entries form a segment; a group of one or three positions
            // produces no line.
            foreach (var lineGroup in lineGroups.Where(i => i.Count() == 2))
            {
                // Ordering by X makes the start the entry with the smaller X; with equal X the
                // stable OrderBy keeps insertion order.
                var sorted = lineGroup.OrderBy(p => p.X);
                DataPosition startPos = sorted.ElementAt(0);
                DataPosition endPos = sorted.ElementAt(1);
                string conductType = "";
                bool isDashed = allPontsForACurve.ElementAt(0).IsDashedLine;
                bool black = allPontsForACurve.ElementAt(0).IsBlackLine;
                // Every AC variant is labelled AC, while any other conduction type uses its own
                // name.
                if (allPontsForACurve.ElementAt(0).ConductionType.IsACConduction())
                {
                    conductType = "AC";
                }
                else
                {
                    conductType = allPontsForACurve.ElementAt(0).ConductionType.ToString();
                }
                // Bilateral logic counts only when the test uses black symbols with letters;
                // otherwise it is false.
                bool applyBilaturalLogic = useBlackSfWithLetter ? allPontsForACurve.ElementAt(0).Wrapper.Condition.ApplyBilateralLogic : false;
                // The black-symbol flag is asked of the first point unless letter mode and
                // bilateral logic are both on, in which case it is false.
                bool usingBlackSF = (!useBlackSfWithLetter || (useBlackSfWithLetter && !applyBilaturalLogic)) ? allPontsForACurve.ElementAt(0).UsingBlackSymbol(allPontsForACurve.ElementAt(0).Wrapper.Condition.TestType) : false;
                LinePosition lp = null;
                EarSide side = allPontsForACurve.ElementAt(0).Wrapper.Condition.EarSide;
                // On the overlaid chart, a curve drawn with a black symbol outside letter mode, or
                // with bilateral logic in letter mode, is marked as belonging to both ears.
                if (((!useBlackSfWithLetter && usingBlackSF) || (useBlackSfWithLetter && applyBilaturalLogic)) && overlaid)
                {
                    side = EarSide.Both;
                }
                // The color is chosen from the condition's own ear side, not from the side
                // possibly widened to Both above.
                lp = new LinePosition(side, startPos, endPos, conductType, usingBlackSF, applyBilaturalLogic, GetLineColor(allPontsForACurve.ElementAt(0).Wrapper.Condition.EarSide, black), isDashed);
                positionsList.Add(lp);

            }
            return positionsList;
        }

        /// <summary>
        /// Black overrides the ear color; Left gives blue, and any other side, Both included, gives
        /// red.
        /// </summary>
        private static Color GetLineColor(EarSide earSide, bool black)
        {
            if (black)
            {
                return Color.Black;
            }
            if (earSide == EarSide.Left)
            {
                return Color.Blue;
            }
            else
            {
                return Color.Red;
            }
        }
        /// <summary>
        /// Returns the BC lines that sit where some AC line already sits; the caller removes them.
        /// </summary>
        public static IEnumerable<LinePosition> GetDuplicatedLinesFromBCLines(IEnumerable<LinePosition> acLines, IEnumerable<LinePosition> bcLines)
        {
            return GetDuplicatedLines(acLines, bcLines);
        }
        /// <summary>
        /// Compares every keep line with every filter line through IsSamePosition and returns the
        /// matching filter lines; keep lines are never returned. A filter line matching several
        /// keep lines appears once per match.
        /// </summary>
        private static IEnumerable<LinePosition> GetDuplicatedLines(IEnumerable<LinePosition> linesToKeep, IEnumerable<LinePosition> linesToFilter)
        {
            List<LinePosition> results = new List<LinePosition>();
            foreach (LinePosition keepLine in linesToKeep)
            {
                foreach (LinePosition filterLine in linesToFilter)
                {
                    bool ifSame = keepLine.IsSamePosition(filterLine);
                    if ( ifSame)
                    {
                        results.Add(filterLine);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Finds lines with identical start and end points and keeps one per set: the first black
        /// line if there is one, otherwise the first of the set. The others are returned, and lines
        /// is replaced by a new list without them. Null or empty input returns an empty list and
        /// leaves lines untouched.
        /// </summary>
        private static IEnumerable<LinePosition> RemoveDupliatedLines(ref IEnumerable<LinePosition> lines)
        {
            List<LinePosition> dupliatedLines = new List<LinePosition>();
            if (lines == null || !lines.Any())
            {
                return dupliatedLines;
            }
            // Nested grouping by start X, end X, start Y and then end Y collects lines whose four
            // coordinates are all equal.
            IEnumerable<IGrouping<int, LinePosition>> sameStartXGroup = lines.GroupBy(i => i.StartingPoint.X);
            foreach (IGrouping<int, LinePosition> oneSameStartXGroup in sameStartXGroup)
            {
                // A start X shared by fewer than two lines cannot hold a duplicate.
                if (oneSameStartXGroup.Count() < 2)
                {
                    continue;
                }
                IEnumerable<IGrouping<int, LinePosition>> sameEndXGroup = oneSameStartXGroup.GroupBy(i => i.EndingPoint.X);
                foreach (IGrouping<int, LinePosition> oneSameEndXGroup in sameEndXGroup)
                {
                    var stratYDic = oneSameEndXGroup.GroupBy(i => i.StartingPoint.Y)
                    .ToDictionary(k => k.Key, k => k.ToList());
                    foreach (var startySlevel in stratYDic.Keys)
                    {
                        var endYDic = oneSameEndXGroup.Where(i => i.StartingPoint.Y == startySlevel).GroupBy(k => k.EndingPoint.Y)
                        .ToDictionary(z => z.Key, z => z.ToList());
                        foreach (var endySlevel in endYDic.Keys)
                        {
                            List<LinePosition> sameLines = endYDic[endySlevel];
                            if (sameLines.Count >= 2)
                            {
                                // Example: three equal lines colored red, black and blue keep the
                                // black one and return red and blue.
                                LinePosition oneBlack = sameLines.Where(i => i.LineColor == Color.Black).FirstOrDefault();
                                if (oneBlack != null)
                                {
                                    foreach (LinePosition l in sameLines.Where(i => i != oneBlack))
                                    {
                                        dupliatedLines.Add(l);
                                    }
                                    continue;
                                }
                                LinePosition one = sameLines.FirstOrDefault();
                                foreach (LinePosition l in sameLines.Where(i => i != one))
                                {
                                    dupliatedLines.Add(l);
                                }
                            }
                        }
                    }
                }
            }
            // Removal works on a copy; List.Remove drops the first equal element for each
            // duplicate, so each returned line removes exactly one entry.
            List<LinePosition> newLines = lines.ToList();
            foreach (LinePosition dl in dupliatedLines)
            {
                newLines.Remove(dl);
            }
            // Through ref, the caller's variable now holds the reduced list.
            lines = newLines;
            return dupliatedLines;
        }

        /// <summary>
        /// Returns the FF aided lines that coincide with FF lines, for removal by the caller.
        /// </summary>
        public static IEnumerable<LinePosition> GetDuplicatedLinesFromFFAidedLines(IEnumerable<LinePosition> ffLines, IEnumerable<LinePosition> ffAidedLines)
        {
            return GetDuplicatedLines(ffLines, ffAidedLines);
        }
        /// <summary>
        /// Returns the FF CI lines that coincide with FF lines, for removal by the caller.
        /// </summary>
        public static IEnumerable<LinePosition> GetDuplicatedLinesFromFFCILines(IEnumerable<LinePosition> ffLines, IEnumerable<LinePosition> ffCILines)
        {
            return GetDuplicatedLines(ffLines, ffCILines);
        }

        /// <summary>
        /// Builds the lines of every curve of one ear, keyed by curve name. It then removes from BC
        /// curves the lines any AC curve already draws, and from FFAided and FFCI curves the lines
        /// any FF curve draws. Other curves keep all their lines.
        /// </summary>
        public static Dictionary<string, List<LinePosition>> GetLinePositionsForCharting(EvnoVik.Queries.PureToneDataPureToneTest test, EarSide earSide, int startFreq, int endFreq, bool maskUnmaskCohabit = true)
        {
            Dictionary<string, List<LinePosition>> positionstDic = new Dictionary<string, List<LinePosition>>();
            Dictionary<string, List<AudTonePointRecord>> nameCurveDictionary = GetStdHzNameCurveDictionaryForTest(test, earSide, startFreq, endFreq, maskUnmaskCohabit);
            foreach (string strKey in nameCurveDictionary.Keys)
            {
                List<AudTonePointRecord> onePointsForACurve = nameCurveDictionary[strKey];
                // Indexes must be marked before building, since GetLinePositionsFromOneCurve reads
                // them from each point's Wrapper.
                MarkLineIndexInPointsForACurve(onePointsForACurve, test.IsLineFullyConnected);
                List<LinePosition> curveLinePositions = QueryComponent.GetLinePositionsFromOneCurve(onePointsForACurve).ToList();
                positionstDic[strKey] = curveLinePositions;

            }
            // These queries are lazy and are re-read for each BC, FFAided or FFCI key. AC and FF
            // entries are written back with unchanged content, so the comparison bases stay the
            // same throughout the loop.
            var acCurves = positionstDic.Where(c => c.Key.StartsWith(SymbolConductionTypes.AC.ToString()));
            // FF curves here are keys starting with the FF text but not with the FFAided or FFCI
            // text.
            var ffCurves = positionstDic.Where(c => c.Key.StartsWith(SymbolConductionTypes.FF.ToString()) && !c.Key.StartsWith(SymbolConductionTypes.FFAided.ToString())
                && !c.Key.StartsWith(SymbolConductionTypes.FFCI.ToString()));
            // The keys are copied first because the loop writes back to positionstDic while
            // walking them.
            foreach(string eachCurve in positionstDic.Keys.ToList())
            {
                List<LinePosition> lines = positionstDic[eachCurve];
                List<LinePosition> filteredLines = new List<LinePosition>();
                if (eachCurve.StartsWith(SymbolConductionTypes.BC.ToString()))
                {
                    foreach (var ac in acCurves)
                    {
                        IEnumerable<LinePosition> duplicated = GetDuplicatedLinesFromBCLines(ac.Value, lines);
                        filteredLines = filteredLines.Concat(duplicated).ToList();
                    }
                }
                else if (eachCurve.StartsWith(SymbolConductionTypes.FFAided.ToString()))
                {
                    foreach (var ff in ffCurves)
                    {
                        IEnumerable<LinePosition> duplicated = GetDuplicatedLinesFromFFAidedLines(ff.Value, lines);
                        filteredLines = filteredLines.Concat(duplicated).ToList();
                    }
                }
                else if (eachCurve.StartsWith(SymbolConductionTypes.FFCI.ToString()))
                {
                    foreach (var ff in ffCurves)
                    {
                        IEnumerable<LinePosition> duplicated = GetDuplicatedLinesFromFFCILines(ff.Value, lines);
                        filteredLines = filteredLines.Concat(duplicated).ToList();
                    }
                }
                // Matches from every comparison curve are removed together; Contains relies on
                // LinePosition equality.
                positionstDic[eachCurve] = lines.Where(l => !filteredLines.Contains(l)).ToList();
            }
            return positionstDic;
        }

        /// <summary>
        /// Single-ear entry point; lines are built without overlaid handling.
        /// </summary>
        public static Dictionary<string, List<LinePosition>> GetCurveLinePositionsDictionaryForCharting(EvnoVik.Queries.PureToneDataPureToneTest test, EarSide earSide, int startFreq, int endFreq, bool maskUnmaskCohabit)
        {
            Dictionary<string, List<AudTonePointRecord>> nameCurveDictionary = GetStdHzNameCurveDictionaryForTest(test, earSide, startFreq, endFreq, maskUnmaskCohabit);

            return DoCurveLinePositionsDictionaryForCharting(test, maskUnmaskCohabit, nameCurveDictionary);
        }
        /// <summary>
        /// Shared builder for single-ear and overlaid dictionaries. Each curve drops unassigned BC
        /// points and, where UK AC logic applies with masked and unmasked points cohabiting, also
        /// drops points drawn with the second symbol, all before indexes are marked. Curves with no
        /// remaining points get no key in the result.
        /// </summary>
        private static Dictionary<string, List<LinePosition>> DoCurveLinePositionsDictionaryForCharting(EvnoVik.Queries.PureToneDataPureToneTest test
            , bool maskUnmaskCohabit, Dictionary<string, List<AudTonePointRecord>> nameCurveDictionary, bool overlaid = false)
        {
            Dictionary<string, List<LinePosition>> positionstDic = new Dictionary<string, List<LinePosition>>();
            if (!nameCurveDictionary.Any())
            {
                return positionstDic;
            }
            
            IEnumerable<string> eachKey;
            // With the Australia symbol set, BC curves get no lines at all, with or without the ear
            // prefix of the overlaid chart. Null or empty keys are skipped as well.
            if (SymbolImages.SymbolSet.IsAustraliaSet)
            {
                eachKey = nameCurveDictionary.Keys.Where(k => !string.IsNullOrEmpty(k) && !k.StartsWith(SymbolConductionTypes.BC.ToString())
                    && !k.StartsWith(EarSide.Left.ToString() + SymbolConductionTypes.BC.ToString()) && !k.StartsWith(EarSide.Right.ToString() + SymbolConductionTypes.BC.ToString()));
            }
            else
            {
                eachKey = nameCurveDictionary.Keys;
            }
            foreach (string strKey in eachKey)
            {
                // Filtering happens before marking, so removed points take no part in the line
                // indexes.
                List<AudTonePointRecord> onePointsForACurve = nameCurveDictionary[strKey].Where(p => !p.IsBCUnassigned).ToList();
                if (onePointsForACurve != null && onePointsForACurve.Any())
                {
                    // CanApplyUKACLogic is asked only with the curve's first point.
                    if (CanApplyUKACLogic(test, onePointsForACurve.ElementAt(0)) && maskUnmaskCohabit)
                    {
                        onePointsForACurve = onePointsForACurve.Where(p => p != null && !p.Wrapper.UsingSecondSymbol).ToList();
                    }
                    MarkLineIndexInPointsForACurve(onePointsForACurve, test.IsLineFullyConnected, overlaid);
                    IEnumerable<LinePosition> curveLinePositions = QueryComponent.GetLinePositionsFromOneCurve(onePointsForACurve, overlaid);
                    positionstDic[strKey] = curveLinePositions.ToList();
                }
            }

            return positionstDic;
        }
        /// <summary>
        /// Builds the chart where both ears share one grid. Each ear's curves are fetched
        /// separately, and selected free-field curves are pulled out of both, merged, and stored
        /// under their unprefixed key. The remaining curves are stored under the ear name followed
        /// by their key. Everything is then built with overlaid set, so merged curves can be marked
        /// as Both.
        /// </summary>
        public static Dictionary<string, List<LinePosition>> GetCurveLinePositionsDictionaryForOverlaidCharting(EvnoVik.Queries.PureToneDataPureToneTest test, int startFreq, int endFreq, bool maskUnmaskCohabit)
        {
            Dictionary<string, List<AudTonePointRecord>> nameCurveDictionary = new Dictionary<string, List<AudTonePointRecord>>();
            Dictionary<string, List<AudTonePointRecord>> leftNameCurveDictionary = GetStdHzNameCurveDictionaryForTest(test, EarSide.Left, startFreq, endFreq, maskUnmaskCohabit);
            Dictionary<string, List<AudTonePointRecord>> rightNameCurveDictionary = GetStdHzNameCurveDictionaryForTest(test, EarSide.Right, startFreq, endFreq, maskUnmaskCohabit);

            bool useBlackSFWithLetter = GetUseBlackSfWithLetterFromTest(test);
            List<AudTonePointRecord> ffUnmasked = null;
            List<AudTonePointRecord> ffCI2Bilateral = null;
            List<AudTonePointRecord> ffCIBilateral = null;
            List<AudTonePointRecord> ffAidedBilateral = null;
            List<AudTonePointRecord> ffAided2Bilateral = null;
            List<AudTonePointRecord> ffBABilateral = null;
            List<AudTonePointRecord> ffBA2Bilateral = null;
            string strUnmasked = "UnmaskedBlack";
            string ffUnmaskedKey = SymbolConductionTypes.FF.ToString() + strUnmasked;
            string ffAidedUnmaskedKey = SymbolConductionTypes.FFAided.ToString() + strUnmasked;
            string ffCIUnmaskedKey = SymbolConductionTypes.FFCI.ToString() + strUnmasked;


            string strBilateral = "Bilateral";
            string ffBilateralKey = SymbolConductionTypes.FF.ToString() + strBilateral;
            string ffAidedBilateralKey = SymbolConductionTypes.FFAided.ToString() + strBilateral;
            string ffAided2BilateralKey = SymbolConductionTypes.FFAided2.ToString() + strBilateral;
            string ffCIBilateralKey = SymbolConductionTypes.FFCI.ToString() + strBilateral;
            string ffCI2BilateralKey = SymbolConductionTypes.FFCI2.ToString() + strBilateral;
            string ffBABilateralKey = SymbolConductionTypes.FFBA.ToString() + strBilateral;
            string ffBA2BilateralKey = SymbolConductionTypes.FFBA2.ToString() + strBilateral;

            // Letter mode picks the Bilateral keys for FF, FFAided and FFCI; otherwise their
            // UnmaskedBlack keys are used. The second aided, second CI and both BA keys are always
            // the Bilateral ones.
            string ffKey = useBlackSFWithLetter ? ffBilateralKey : ffUnmaskedKey;
            string ffAidedKey = useBlackSFWithLetter ? ffAidedBilateralKey : ffAidedUnmaskedKey;
            string ffCIKey = useBlackSFWithLetter ? ffCIBilateralKey : ffCIUnmaskedKey;
            string ffAidedKey2 = ffAided2BilateralKey;
            string ffCIKey2 = ffCI2BilateralKey;
            string ffBAKey = ffBABilateralKey;
            string ffBAKey2 = ffBA2BilateralKey;

            // These calls remove their keys from both ear dictionaries, so they must run before
            // the ear curves are copied below; otherwise the same points would also be charted
            // under each ear.
            ffUnmasked = GetAllBlackSFPointFromDictionary(ffKey, leftNameCurveDictionary, rightNameCurveDictionary);
            ffAidedBilateral = GetAllBlackSFPointFromDictionary(ffAidedKey, leftNameCurveDictionary, rightNameCurveDictionary);
            ffAided2Bilateral = GetAllBlackSFPointFromDictionary(ffAidedKey2, leftNameCurveDictionary, rightNameCurveDictionary);
            ffCIBilateral = GetAllBlackSFPointFromDictionary(ffCIKey, leftNameCurveDictionary, rightNameCurveDictionary);
            ffCI2Bilateral = GetAllBlackSFPointFromDictionary(ffCIKey2, leftNameCurveDictionary, rightNameCurveDictionary);
            ffBABilateral = GetAllBlackSFPointFromDictionary(ffBAKey, leftNameCurveDictionary, rightNameCurveDictionary);
            ffBA2Bilateral = GetAllBlackSFPointFromDictionary(ffBAKey2, leftNameCurveDictionary, rightNameCurveDictionary);
            
            // A left key K is stored as Left followed by K, which keeps left and right curves of
            // the same name apart.
            if (leftNameCurveDictionary != null && leftNameCurveDictionary.Any())
            {
                foreach (string eachkey in leftNameCurveDictionary.Keys)
                {
                    nameCurveDictionary[EarSide.Left.ToString() + eachkey] = leftNameCurveDictionary[eachkey];
                }
            }
            if (rightNameCurveDictionary != null && rightNameCurveDictionary.Any())
            {
                foreach (string eachkey in rightNameCurveDictionary.Keys)
                {
                    nameCurveDictionary[EarSide.Right.ToString() + eachkey] = rightNameCurveDictionary[eachkey];
                }
            }

            // A merged curve is added only when it holds points, so a key empty in both ears adds
            // nothing.
            if (ffUnmasked != null && ffUnmasked.Any())
            {
                nameCurveDictionary[ffKey] = ffUnmasked;
            }
            if (ffAidedBilateral != null && ffAidedBilateral.Any())
            {
                nameCurveDictionary[ffAidedKey] = ffAidedBilateral;
            }
            if (ffAided2Bilateral != null && ffAided2Bilateral.Any())
            {
                nameCurveDictionary[ffAidedKey2] = ffAided2Bilateral;
            }
            
            if (ffCIBilateral != null && ffCIBilateral.Any())
            {
                nameCurveDictionary[ffCIKey] = ffCIBilateral;
            }
            if (ffCI2Bilateral != null && ffCI2Bilateral.Any())
            {
                nameCurveDictionary[ffCIKey2] = ffCI2Bilateral;
            }
            if (ffBABilateral != null && ffBABilateral.Any())
            {
                nameCurveDictionary[ffBAKey] = ffBABilateral;
            }
            if (ffBA2Bilateral != null && ffBA2Bilateral.Any())
            {
                nameCurveDictionary[ffBAKey2] = ffBA2Bilateral;
            }

            return DoCurveLinePositionsDictionaryForCharting(test, maskUnmaskCohabit, nameCurveDictionary, true);
        }

        /// <summary>
        /// Takes the curve stored under strKey from each ear dictionary, removing the key wherever
        /// a non-null list was found, and returns both ears' points in one new list with the left
        /// points first. A missing key yields a default pair whose Value is null. If the left list
        /// is missing or empty, the right list is copied instead, and null comes back when that one
        /// is missing too, so callers must check for null.
        /// </summary>
        private static List<AudTonePointRecord> GetAllBlackSFPointFromDictionary(string strKey, Dictionary<string, List<AudTonePointRecord>> leftNameCurveDictionary, Dictionary<string, List<AudTonePointRecord>> rightNameCurveDictionary)
        {
            List<AudTonePointRecord> leftPoints = leftNameCurveDictionary != null ? leftNameCurveDictionary.FirstOrDefault(p => p.Key == strKey).Value : null;
            if (leftPoints != null)
            {
                leftNameCurveDictionary.Remove(strKey);
            }
            List<AudTonePointRecord> rightPoints = rightNameCurveDictionary != null ? rightNameCurveDictionary.FirstOrDefault(p => p.Key == strKey).Value : null;
            if (rightPoints != null)
            {
                rightNameCurveDictionary.Remove(strKey);
            }
            if (leftPoints != null && leftPoints.Any() && rightPoints != null && rightPoints.Any())
            {
                return leftPoints.Concat(rightPoints).ToList();
            }
            else if (leftPoints != null && leftPoints.Any())
            {
                return leftPoints.ToList();
            }
            return rightPoints != null ? rightPoints.ToList() : null;
        }

        /// <summary>
        /// Flattens the single-ear curve dictionary into one line sequence, optionally drops BC and
        /// BC forehead lines, then strips lines with identical endpoints. A null test gives null
        /// for both the result and duplicatedLines.
        /// </summary>
        public static IEnumerable<LinePosition> GetLinePositionsForCharting2(EvnoVik.Queries.PureToneDataPureToneTest test, EarSide earSide, int startFreq, int endFreq
            , bool maskUnmaskCohabit, bool connectBC, out IEnumerable<LinePosition> duplicatedLines)
        {
            if (test == null)
            {
                duplicatedLines = null;
                return null;
            }
            Dictionary<string, List<LinePosition>> linesDic = GetCurveLinePositionsDictionaryForCharting(test, earSide, startFreq, endFreq, maskUnmaskCohabit);

            IEnumerable<LinePosition> lines = linesDic.SelectMany(i => i.Value);
            if (!connectBC)
            {
                lines = lines != null ? lines.Where(l => !l.IsBCOrBCForheadLine) : null;
            }
            // After this call, lines is a concrete list free of duplicates, and duplicatedLines
            // holds the lines taken out.
            duplicatedLines = RemoveDupliatedLines(ref lines);
            return lines;
        }
    }
}
