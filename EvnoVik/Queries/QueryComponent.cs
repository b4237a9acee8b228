/*
 * Converts pure-tone audiogram points into chart positions and keeps the per-ear PTA and SII
 * summary entries of PureToneData up to date. The charting entry points collect tone points for
 * one test or for all tests and hand them to GetDataPositions. GetDataPositions maps each point
 * through GetDataPositionsFromAPoint and sorts the results by X. GetDataPositionsFromAPoint picks
 * a pixel offset and a symbol bitmap from the test type, the overlay mode, the ear, the conduction
 * type and the overlap flags. On the summary side, UpdatePtaSii recalculates the values from the
 * HL test and writes them through UpdatePtaInData and UpdateSiiInData, where double.MinValue means
 * "no value" and removes the entry.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using AVTools.Protocols.AVComponentEnum;

using EvnoVik.Helper;
using EvnoVik.ModelData.PureTone;

using SymbolImages;

using SymbolTypes;

#endregion

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        #region Public Methods and Operators

        /// <summary>
        /// The same overlaidGraph flag decides both which points are collected and how their
        /// offsets are chosen later.
        /// </summary>
        public static List<DataPosition> GetDataPositionsForCharting( PureToneDataPureToneTest test, EarSide earSide, bool overlaidGraph = false)
        {
            var relatedPoints = GetAudTonePointRdsOneTestForCharting( test, earSide, overlaidGraph);

            return GetDataPositions( relatedPoints, overlaidGraph);
        }

        public static List<DataPosition> GetDataPositionsForChartingInSpeechView( PureToneDataPureToneTest test, EarSide earSide, bool overlaidGraph = false)
        {
            // Keeps only points whose conduction type reports IsACConduction. A null point set
            // passes through the ?. and GetDataPositions turns it into an empty list.
            var relatedPoints = GetAudTonePointRdsOneTestForCharting( test, earSide, overlaidGraph)?.Where( p => p.ConductionType.IsACConduction());

            return GetDataPositions( relatedPoints, overlaidGraph);
        }

        public static List<DataPosition> GetDataPositionsAllTestForCharting( PureToneData data, EarSide earSide, bool overlaidGraph = false)
        {
            // Collects the ear's points across every test in data rather than a single test, then
            // maps them the same way.
            var relatedPoints = GetAudTonePointRdsAllTestForCharting( data, earSide, overlaidGraph);
            return GetDataPositions( relatedPoints, overlaidGraph);
        }

        /// <summary>
        /// Applies an add or remove of dataPoint at its frequency and appends displaced points to
        /// the caller-owned removed list. It then returns fresh positions for that frequency only,
        /// keyed by ear. An ear with no points at that frequency gets no key, so callers should
        /// look the key up rather than index it directly. dataPoint must be non-null with a Wrapper
        /// and a Condition.
        /// </summary>
        public static Dictionary<EarSide, List<DataPosition>> GetFrequencyDataPositionsByOperationPureTone(
            PureToneData data,
            PureToneDataPureToneTest test,
            AudTonePointRecord dataPoint,
            bool addPoint,
            bool overlaidGraph,
            bool allowMaskedUnmaskedCohabit,
            IList<AudTonePointRecord> removed)
        {
            // A null test has a null TestType, which is not Weber, so it takes this first branch.
            if (test?.TestType != AudTestType.Weber)
            {
                // ToList fixes the result once, so the Any check and the loop work on the same
                // items.
                var removedPoints = OperationOnFrequency( test, dataPoint, addPoint, allowMaskedUnmaskedCohabit)?.ToList();
                if (removedPoints != null && removedPoints.Any())
                {
                    // On this branch, removed must not be null whenever OperationOnFrequency
                    // returns points.
                    foreach (var p in removedPoints)
                    {
                        removed.Add( p);
                    }
                }

                // Receives the whole removed list, including any entries the caller put there
                // before this call.
                PrepareChartingOnOperation( test, dataPoint, removed, overlaidGraph);
            }
            else
            {
                var removedPoint = OperationOnFrequencyForWeber( test, dataPoint, addPoint);
                if (removedPoint != null && removed != null)
                {
                    removed.Add( removedPoint);
                }
            }

            var result = new Dictionary<EarSide, List<DataPosition>>();

            // Only points at dataPoint's frequency are re-positioned, because an add or remove
            // only changes overlaps at that one frequency.
            var oneSidePoints = GetOneSidePointsFromPureToneData( data, dataPoint.Wrapper.Condition.EarSide, true)?.Where( i => i.StimulusFrequency == dataPoint.StimulusFrequency);
            if (oneSidePoints != null && oneSidePoints.Any())
            {
                var dt1 = GetDataPositions( oneSidePoints, overlaidGraph);
                result[dataPoint.Wrapper.Condition.EarSide] = dt1;
            }

            // On an overlaid chart both ears share the plot, so symbols of the other ear at this
            // frequency may need new offsets after the change.
            if (overlaidGraph)
            {
                var otherSidePoints = GetOneSidePointsFromPureToneData( data, dataPoint.Wrapper.Condition.OtherSide, true)?.Where( i => i.StimulusFrequency == dataPoint.StimulusFrequency);
                if (otherSidePoints != null && otherSidePoints.Any())
                {
                    var dt2 = GetDataPositions( otherSidePoints, overlaidGraph);
                    result[dataPoint.Wrapper.Condition.OtherSide] = dt2;
                }
            }

            return result;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Null or empty input yields an empty list. Otherwise each point is mapped and the list is
        /// sorted by X. OrderBy is stable, so positions with equal X keep their input order.
        /// </summary>
        public static List<DataPosition> GetDataPositions( IEnumerable<AudTonePointRecord> relatedPoints, bool overlaidGraph)
        {
            var dtPostsions = new List<DataPosition>();
            if (relatedPoints != null && relatedPoints.Any())
            {
                foreach (var point in relatedPoints)
                {
                    var dtPostsion = GetDataPositionsFromAPoint( point, overlaidGraph);
                    dtPostsions.Add( dtPostsion);
                }

                return dtPostsions.OrderBy( j => j.X).ToList();
            }

            return dtPostsions;
        }

        /// <summary>
        /// Chooses the pixel offsets that stop overlapping symbols from hiding each other. Only HL,
        /// MCL, UCL and Tinn tests get offsets; every other test type keeps X and Y at 0. Within
        /// HL, the first two cases set only Y and the later cases set only X, so no point receives
        /// both.
        /// </summary>
        public static DataPosition GetDataPositionsFromAPoint( AudTonePointRecord dataPoint, bool overlaidGraph)
        {
            // Right-ear points are shifted by this negative value and left-ear points by the
            // positive bcAixsOffsetL, so bone symbols of the two ears move away from each other;
            // the Israel symbol set spreads them further (-14/13 instead of -8/8).
            var bcAixsOffsetR = SymbolSet.IsIsraelSet ? -14 : -8;
             var bcAixsOffsetL = SymbolSet.IsIsraelSet ? 13 : 8;

            // Plain sound-field (FF) symbols get a small 3-pixel nudge. The default pair is for
            // aided, CI and BA sound-field symbols that overlap a symbol of another kind.
            var acAixsOffsetR = -3;
            var acAixsOffsetL = 3;
            var defaultAixsOffsetR = -14;
            var defaultAixsOffsetL = 11;

            // The vertical shift applies only to unmasked forehead bone points and to unassigned
            // bone points. The no-response variant sits 3 pixels further up or down than the
            // normal one.
            var bcYAixsOffset = -8;
            var bcNoResponseYAixsOffset = -11;

            var xAixsOffsetFactor = 0;
            var yAixsOffset = 0;

            var visible = true;

            // Overlap flags come from one flag set on the wrapper: same ear or other ear, and
            // overlap with any symbol or only with one of the same kind.
            var hasSameSideOverlap = dataPoint.Wrapper.PointOverlapType.Has( OverlapType.SameSide);
            var hasOdOverlap = dataPoint.Wrapper.PointOverlapType.Has( OverlapType.OtherSide);

            var hasSameSideSameKindOverlap = dataPoint.Wrapper.PointOverlapType.Has( OverlapType.SameKindSameSide);
            var hasOdSameKindOverlap = dataPoint.Wrapper.PointOverlapType.Has( OverlapType.SameKindOtherSide);

            // Branch order matters here. Unmasked forehead bone and unassigned bone points are
            // tested first, so they only ever get a Y shift and never fall into the ear-side X
            // branches below.
            if (dataPoint.Wrapper.Condition.TestType == AudTestType.HL)
            {
                if (!overlaidGraph)
                {
                    // On a single-ear chart, only same-side overlaps count.
                    if (dataPoint.ConductionType == SymbolConductionTypes.BCForehead && !dataPoint.Wrapper.Condition.Masked && hasSameSideOverlap)
                    {
                        yAixsOffset = bcYAixsOffset;
                    }
                    else if (dataPoint.IsBCUnassigned && hasSameSideOverlap)
                    {
                        // For example, an unassigned no-response point with a same-side overlap
                        // gets Y = -11, and any other unassigned point gets -8.
                        yAixsOffset = dataPoint.TonePointStatus == PointStatus.UnassignedNoResponse ? bcNoResponseYAixsOffset : bcYAixsOffset;
                    }
                    else if ((hasSameSideOverlap || hasSameSideSameKindOverlap) && dataPoint.Wrapper.Condition.EarSide == EarSide.Right)
                    {
                        if (dataPoint.ConductionType == SymbolConductionTypes.FF)
                        {
                            xAixsOffsetFactor = acAixsOffsetR;
                        }
                        else if (dataPoint.ConductionType == SymbolConductionTypes.FFAided ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFAided2 ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFCI ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFCI2 ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFBA ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFBA2)
                    {
                            // The outer condition guarantees that at least one of the two flags is
                            // set, so one of these three cases always matches. Worked case: a
                            // right FFAided point with both flags set gets -14 + -3 = -17.
                            if (hasSameSideOverlap && !hasSameSideSameKindOverlap)
                            {
                                xAixsOffsetFactor = defaultAixsOffsetR;
                            }
                            else if (!hasSameSideOverlap && hasSameSideSameKindOverlap)
                            {
                                xAixsOffsetFactor = acAixsOffsetR;
                            }
                            else if (hasSameSideOverlap && hasSameSideSameKindOverlap)
                            {
                                xAixsOffsetFactor = defaultAixsOffsetR + acAixsOffsetR;
                            }
                        }
                        else
                        {
                            // Every conduction type not listed above (the phone and bone kinds)
                            // takes the bone offset here, whichever overlap flag triggered the
                            // branch.
                            xAixsOffsetFactor = bcAixsOffsetR;
                        }
                    }
                    else if ((hasSameSideOverlap || hasSameSideSameKindOverlap) && dataPoint.Wrapper.Condition.EarSide == EarSide.Left)
                    {
                        if (dataPoint.ConductionType == SymbolConductionTypes.FF)
                        {
                            xAixsOffsetFactor = acAixsOffsetL;
                        }
                        else if (dataPoint.ConductionType == SymbolConductionTypes.FFAided ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFAided2 ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFCI ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFCI2 ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFBA ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFBA2)
                    {
                            // Mirror of the right ear: 11 for a different-kind overlap, 3 for a
                            // same-kind overlap, and 11 + 3 = 14 when both apply.
                            if (hasSameSideOverlap && !hasSameSideSameKindOverlap)
                            {
                                xAixsOffsetFactor = defaultAixsOffsetL;
                            }
                            else if (!hasSameSideOverlap && hasSameSideSameKindOverlap)
                            {
                                xAixsOffsetFactor = acAixsOffsetL;
                            }
                            else if (hasSameSideOverlap && hasSameSideSameKindOverlap)
                            {
                                xAixsOffsetFactor = defaultAixsOffsetL + acAixsOffsetL;
                            }
                        }
                        else
                        {
                            xAixsOffsetFactor = bcAixsOffsetL;
                        }
                    }
                }
                else
                {
                    // On an overlaid chart, a bi-symbol is hidden when the other ear has the same
                    // bi-symbol at the same frequency, unless the wrapper reports
                    // HasHigherLevelBiSymbol. Visibility is decided separately from the offsets,
                    // so a hidden point still gets its offsets computed.
                    if (dataPoint.Wrapper.IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency && !dataPoint.Wrapper.HasHigherLevelBiSymbol)
                    {
                        visible = false;
                    }

                    // On the overlaid chart, overlaps with the other ear count as well as
                    // same-side ones.
                    if (dataPoint.ConductionType == SymbolConductionTypes.BCForehead && !dataPoint.Wrapper.Condition.Masked && (hasOdOverlap || hasSameSideOverlap))
                    {
                        yAixsOffset = bcYAixsOffset;
                    }
                    else if (dataPoint.IsBCUnassigned && (hasOdOverlap || hasSameSideOverlap))
                    {
                        yAixsOffset = dataPoint.TonePointStatus == PointStatus.UnassignedNoResponse ? bcNoResponseYAixsOffset : bcYAixsOffset;
                    }
                    else if ((hasOdOverlap || hasOdSameKindOverlap || hasSameSideOverlap || hasSameSideSameKindOverlap) && dataPoint.Wrapper.Condition.EarSide == EarSide.Right)
                    {
                        if (dataPoint.ConductionType == SymbolConductionTypes.FF)
                        {
                            xAixsOffsetFactor = acAixsOffsetR;
                        }
                        else if (dataPoint.ConductionType == SymbolConductionTypes.FFAided ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFAided2 ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFCI ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFCI2 ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFBA ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFBA2)
                    {
                            // Flags from both ears are pooled, and again one of the three cases
                            // always matches. For example, a right FFCI point with an other-side
                            // overlap and a same-side same-kind overlap gets -14 + -3 = -17.
                            if ((hasSameSideOverlap || hasOdOverlap) && !hasSameSideSameKindOverlap && !hasOdSameKindOverlap)
                            {
                                xAixsOffsetFactor = defaultAixsOffsetR;
                            }
                            else if (!hasSameSideOverlap && !hasOdOverlap && (hasSameSideSameKindOverlap || hasOdSameKindOverlap))
                            {
                                xAixsOffsetFactor = acAixsOffsetR;
                            }
                            else if ((hasSameSideOverlap || hasOdOverlap) && (hasSameSideSameKindOverlap || hasOdSameKindOverlap))
                            {
                                xAixsOffsetFactor = defaultAixsOffsetR + acAixsOffsetR;
                            }
                        }
                        else
                        {
                            // Phone and bone kinds take the bone offset, which is -8, or -14 with
                            // the Israel symbol set.
                            xAixsOffsetFactor = bcAixsOffsetR;
                        }
                    }
                    else if ((hasOdOverlap || hasOdSameKindOverlap || hasSameSideOverlap || hasSameSideSameKindOverlap) && dataPoint.Wrapper.Condition.EarSide == EarSide.Left)
                    {
                        if (dataPoint.ConductionType == SymbolConductionTypes.FF)
                        {
                            xAixsOffsetFactor = acAixsOffsetL;
                        }
                        else if (dataPoint.ConductionType == SymbolConductionTypes.FFAided ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFAided2 ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFCI ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFCI2 ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFBA ||
                            dataPoint.ConductionType == SymbolConductionTypes.FFBA2)
                    {
                            // Left-ear mirror of the pooled cases above: 11, 3 or 14.
                            if ((hasSameSideOverlap || hasOdOverlap) && !hasSameSideSameKindOverlap && !hasOdSameKindOverlap)
                            {
                                xAixsOffsetFactor = defaultAixsOffsetL;
                            }
                            else if (!hasSameSideOverlap && !hasOdOverlap && (hasSameSideSameKindOverlap || hasOdSameKindOverlap))
                            {
                                xAixsOffsetFactor = acAixsOffsetL;
                            }
                            else if ((hasSameSideOverlap || hasOdOverlap) && (hasSameSideSameKindOverlap || hasOdSameKindOverlap))
                            {
                                xAixsOffsetFactor = defaultAixsOffsetL + acAixsOffsetL;
                            }
                        }
                        else
                        {
                            xAixsOffsetFactor = bcAixsOffsetL;
                        }
                    }
                }
            }
            else if (dataPoint.Wrapper.Condition.TestType == AudTestType.MCL || dataPoint.Wrapper.Condition.TestType == AudTestType.UCL || dataPoint.Wrapper.Condition.TestType == AudTestType.Tinn)
            {
                // MCL, UCL and Tinn points move only for same-kind overlaps, only by the small ±3,
                // and never vertically.
                if (!overlaidGraph)
                {
                    if (hasSameSideSameKindOverlap && dataPoint.Wrapper.Condition.EarSide == EarSide.Right)
                    {
                        xAixsOffsetFactor = acAixsOffsetR;
                    }
                    else if (hasSameSideSameKindOverlap && dataPoint.Wrapper.Condition.EarSide == EarSide.Left)
                    {
                        xAixsOffsetFactor = acAixsOffsetL;
                    }
                }
                else
                {
                    // The overlaid chart also honours same-kind overlaps from the other ear.
                    if ((hasSameSideSameKindOverlap || hasOdSameKindOverlap) && dataPoint.Wrapper.Condition.EarSide == EarSide.Right)
                    {
                        xAixsOffsetFactor = acAixsOffsetR;
                    }
                    else if ((hasSameSideSameKindOverlap || hasOdSameKindOverlap) && dataPoint.Wrapper.Condition.EarSide == EarSide.Left)
                    {
                        xAixsOffsetFactor = acAixsOffsetL;
                    }
                }
            }

            // The offsets are handed to DataPosition separately from frequency and level. Tag is
            // passed to the constructor and also set again in the initializer.
            var bitmap = GetBitmapForPoint(dataPoint);
            return new DataPosition(
                dataPoint.StimulusFrequency,
                dataPoint.StimulusLevel,
                dataPoint.CreationIndex,
                dataPoint.Tag,
                xAixsOffsetFactor,
                yAixsOffset,
                bitmap
                ) { Visible = visible, Tag = dataPoint.Tag };
        }

        private static Bitmap GetBitmapForPoint( AudTonePointRecord dataPoint)
        {
            // For the left ear, LeftImageIndex is cast to TEST_SYMBOL_RightEar so both arms of the
            // conditional have one type before the int conversion. The index is then passed with
            // the ear side and the wrapper's UsingSecondSymbol flag.
            var index = (int)(dataPoint.Wrapper.Condition.EarSide == EarSide.Left ? (TEST_SYMBOL_RightEar)dataPoint.LeftImageIndex : dataPoint.RightImageIndex);
            return SymbolSet.GetBitmap( dataPoint.Wrapper.Condition.EarSide, index, dataPoint.Wrapper.UsingSecondSymbol);
        }

        /// <summary>
        /// Buckets positions that share the exact same X and Y into one list under a Point key. The
        /// pairs are sorted by X, then Y, before the dictionary is rebuilt. dtPositions must not be
        /// null.
        /// </summary>
        public static Dictionary<Point, List<DataPosition>> GetLocationDataPositionDictionary(IEnumerable<DataPosition> dtPositions)
        {
            var dict = new Dictionary<Point, List<DataPosition>>();
            foreach (var gpX in dtPositions.GroupBy(i => i.X))
            {
                foreach (var gpY in gpX.GroupBy(j => j.Y))
                {
                    var p = new Point(gpX.Key, gpY.Key);
                    dict[p] = gpY.ToList();
               }
            }

            return dict.OrderBy( i => i.Key.X).ThenBy( j => j.Key.Y).ToDictionary( p => p.Key, p => p.Value);
        }

        public static IEnumerable<PtaData> GetPtaDataCollection(PureToneData ptData)
        {
            // Returns null when ptData is null.
            return ptData?.PTAs;
        }

        public static PtaData GetACPta(IEnumerable<PtaData> ptaDataList, EarSide earSide)
        {
            if (ptaDataList == null)
            {
                return null;
            }

            // An entry counts as air conduction when its output is AirConductor or InsertPhone.
            // The first match wins, and null entries are skipped.
            return ptaDataList.FirstOrDefault(p => p != null && p.EarSide == earSide && (p.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor || p.StimulusSignalOutput== SignalOutputTypeDevice.InsertPhone));
        }

        public static PtaData GetBCPta(IEnumerable<PtaData> ptaDataList, EarSide earSide, bool isMastoidBC)
        {
            PtaData dt = null;
            if (isMastoidBC)
            {
                // isMastoidBC chooses between the mastoid (BoneConductor) entry and the forehead
                // entry. A null list gives null.
                dt = ptaDataList?.FirstOrDefault(p => p != null && p.EarSide == earSide && p.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor);
            }
            else
            {
                dt = ptaDataList?.FirstOrDefault(p => p != null && p.EarSide == earSide && p.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead);
            }

            return dt;
        }

        public static string GetACPtaValue(IEnumerable<PtaData> ptaDataList, EarSide earSide)
        {
            var dt = GetACPta(ptaDataList, earSide);
            if (dt == null)
            {
                return string.Empty;
            }

            // Math.Round with no mode rounds halves to even, so 32.5 shows as "32" and 33.5 as
            // "34". A missing entry shows as an empty string.
            return Math.Round( dt.PtaValue).ToString();
        }

        public static string GetBCPtaValue(IEnumerable<PtaData> ptaDataList, EarSide earSide, bool isBCMastoid)
        {
            var dt = GetBCPta(ptaDataList, earSide, isBCMastoid);
            if (dt == null)
            {
                return string.Empty;
            }

            // Uses the same half-to-even rounding as the air-conduction value.
            return Math.Round( dt.PtaValue).ToString();
        }

        public static string FormatPtaDisplayValue(int ptaValue)
        {
            // int.MinValue marks a missing PTA and displays as blank.
            if (ptaValue == int.MinValue)
            {
                return string.Empty;
            }

            return ptaValue.ToString();
        }

        public static double CalculateACPTA(PureToneDataPureToneTest htlTest, EarSide earSide, AudSessionAudSettings settings, bool isBcMastoid = false)
        {
            // The calculator is built with both the air and bone frequency/weight settings, even
            // though only the air result is read. settings must not be null.
            var ptaAcFrequencies = settings.PTAFrequenciesAC;
            var ptaAcWeights = settings.PtaAcFrequencyWeights;

            var ptaBcFrequencies = settings.PTAFrequenciesBC;
            var ptaBcWeights = settings.PtaBcFrequencyWeights;
            var ptaCalc = new PTACalculator( htlTest, ptaAcFrequencies, ptaAcWeights, ptaBcFrequencies, ptaBcWeights, isBcMastoid);
            // The result is a double. UpdatePtaSii treats double.MinValue as "no PTA".
            return ptaCalc.CalculateACPTA( earSide);
        }

        public static double CalculateBCPTA(PureToneDataPureToneTest htlTest, EarSide earSide, AudSessionAudSettings settings, bool isBcMastoid)
        {
            var ptaAcFrequencies = settings.PTAFrequenciesAC;
            var ptaAcWeights = settings.PtaAcFrequencyWeights;

            var ptaBcFrequencies = settings.PTAFrequenciesBC;
            var ptaBcWeights = settings.PtaBcFrequencyWeights;
            // Built exactly as in CalculateACPTA; only the requested result differs.
            var ptaCalc = new PTACalculator( htlTest, ptaAcFrequencies, ptaAcWeights, ptaBcFrequencies, ptaBcWeights, isBcMastoid);

            return ptaCalc.CalculateBCPTA( earSide);
        }

        /// <summary>
        /// Has three outcomes: add the entry when it is missing and addOrUpdate is set, overwrite
        /// its value when it is found, or remove it when addOrUpdate is clear. The removed entry is
        /// still returned. The bone lookup treats any outputType other than BoneConductor as
        /// forehead. The air lookup also matches InsertPhone, so an existing InsertPhone entry is
        /// updated in place rather than a new AirConductor entry being added.
        /// </summary>
        public static PtaData UpdatePtaInData(PureToneData ptData, EarSide earSide, SignalOutputTypeDevice outputType, double ptaNewVlue, bool isAC, bool addOrUpdate)
        {
            PtaData ptaEntry = null;
            if (ptData == null)
            {
                return ptaEntry;
            }

            if (ptData.PTAs != null)
            {
                if (isAC)
                {
                    ptaEntry = GetACPta(ptData.PTAs, earSide);
                }
                else
                {
                    ptaEntry = GetBCPta(ptData.PTAs, earSide, outputType == SignalOutputTypeDevice.BoneConductor);
                }
            }

            if (ptaEntry == null && addOrUpdate)
            {
                // A new entry takes outputType as its stimulus output, so the stored type follows
                // the caller's argument.
                ptaEntry = new PtaData { EarSide = earSide, PtaValue = ptaNewVlue, StimulusSignalOutput = outputType };
                if (ptData.PTAs == null)
                {
                    ptData.PTAs = new List<PtaData>();
                }

                ptData.PTAs.Add(ptaEntry);
            }
            else if (addOrUpdate)
            {
                ptaEntry.PtaValue = ptaNewVlue;
            }
            else if (!addOrUpdate && ptaEntry != null)
            {
                ptData.PTAs.Remove(ptaEntry);
                if (!ptData.PTAs.Any())
                {
                    // An emptied list is replaced with null rather than left empty.
                    ptData.PTAs = null;
                }
            }

            return ptaEntry;
        }

        /// <summary>
        /// The list is passed by ref so the method can create it, or set the caller's variable to
        /// null once its last item is removed. It follows the same add, update and remove rules as
        /// UpdatePtaInData.
        /// </summary>
        public static SiiData UpdateSiiInData(ref List<SiiData> siiList, EarSide earSide, double siiNewVlue, bool addOrUpdate)
        {
            SiiData siiData = null;
            if(siiList != null)
            {
                siiData = GetSiiData(siiList, earSide);
            }
            
            if (siiData == null && addOrUpdate)
            {
                siiData = new SiiData { EarSide = earSide, SiiValue = siiNewVlue };
                if (siiList == null)
                {
                    siiList = new List<SiiData>();
                }

                siiList.Add(siiData );
            }
            else if (addOrUpdate)
            {
                siiData.SiiValue = siiNewVlue;
            }
            else if (!addOrUpdate && siiData != null)
            {
                siiList.Remove(siiData);
                if (!siiList.Any())
                {
                    siiList = null;
                }
            }

            return siiData;
        }

        public static IEnumerable<SiiData> GetSiiDataCollection( PureToneData ptData)
        {
            return ptData?.SIIs;
        }

        public static SiiData GetSiiData(IEnumerable<SiiData> siiDataList, EarSide earSide)
        {
            if (siiDataList == null)
            {
                return null;
            }

            // Returns the first non-null entry for the ear; null entries are skipped.
            return siiDataList.FirstOrDefault( p => p != null && p.EarSide == earSide);
        }

        public static string GetSiiValue(IEnumerable<SiiData> siiDataList, EarSide earSide)
        {
            var dt = GetSiiData(siiDataList, earSide);
            if (dt == null)
            {
                return string.Empty;
            }

            return FormatSiiDisplayValue(dt.SiiValue);
        }

        public static string FormatSiiDisplayValue(double value)
        {
            // double.MinValue marks a missing SII and displays as blank.
            if (value == double.MinValue)
            {
                return string.Empty;
            }

            // Rounds to two decimals, then the P0 format multiplies by 100 with no decimals. For
            // example, 0.456 becomes 0.46 and is shown as 46 in the current culture's percent
            // style.
            return $"{Math.Round(value, 2):P0}";
        }

        /// <summary>
        /// Recalculates both ears' air PTA, bone PTA and SII from the first HL test and writes them
        /// into ptData. A result of double.MinValue removes the matching entry. ptData.PureToneTest
        /// and settings must not be null.
        /// </summary>
        public static void UpdatePtaSii(PureToneData ptData, AudSessionAudSettings settings, bool isMastoid)
        {
            if (ptData == null)
            {
                return;
            }

            var htlTest = ptData.PureToneTest.FirstOrDefault(t => t.TestType == AudTestType.HL);
            if (htlTest == null)
            {
                return;
            }

            var ptaLeftAc = QueryComponent.CalculateACPTA(htlTest, EarSide.Left, settings, isMastoid);
            // When no air PTA can be calculated, isAdd is false, so an existing left entry is
            // removed instead of being overwritten.
            var isAdd = ptaLeftAc != double.MinValue;
            QueryComponent.UpdatePtaInData(ptData, EarSide.Left, SignalOutputTypeDevice.AirConductor, ptaLeftAc, true, isAdd);
            var ptaRightAc = QueryComponent.CalculateACPTA(htlTest, EarSide.Right, settings, isMastoid);
            isAdd = ptaRightAc != double.MinValue;
            QueryComponent.UpdatePtaInData(ptData, EarSide.Right, SignalOutputTypeDevice.AirConductor, ptaRightAc, true, isAdd);

            // Bone entries are stored as mastoid only when the settings say BoneConductor, and as
            // forehead otherwise. The calculation itself uses the isMastoid argument.
            var bcOutputType = settings.BCSignalOutput == SignalOutputTypeDevice.BoneConductor ? SignalOutputTypeDevice.BoneConductor : SignalOutputTypeDevice.BoneConductorForehead;
             var ptaLeftBc = QueryComponent.CalculateBCPTA(htlTest, EarSide.Left, settings, isMastoid);
            isAdd = ptaLeftBc != double.MinValue;
            QueryComponent.UpdatePtaInData(ptData, EarSide.Left, bcOutputType, ptaLeftBc, false, isAdd);
            var ptaRightBc = QueryComponent.CalculateBCPTA(htlTest, EarSide.Right, settings, isMastoid);
            isAdd = ptaRightBc != double.MinValue;
            QueryComponent.UpdatePtaInData(ptData, EarSide.Right, bcOutputType, ptaRightBc, false, isAdd);

            // update sii
            var siiCalc = new SIICalculator( htlTest);
            // The per-ear lists below are new lists filtered from ptData.SIIs. Changes made by
            // UpdateSiiInData only reach ptData when SIIs is rebuilt at the end.
            var siiLeft = siiCalc.CalculateSII(EarSide.Left);
            isAdd = siiLeft != double.MinValue;
            var siiLeftList = ptData.SIIs?.Where( s => s.EarSide == EarSide.Left).ToList();
            QueryComponent.UpdateSiiInData(ref siiLeftList, EarSide.Left, siiLeft, isAdd);

            var siiRightList = ptData.SIIs?.Where(s => s.EarSide == EarSide.Right).ToList();
            var siiRight = siiCalc.CalculateSII(EarSide.Right);
            isAdd = siiRight != double.MinValue;
            QueryComponent.UpdateSiiInData(ref siiRightList, EarSide.Right, siiRight, isAdd);

            // The result is rebuilt with left entries first, then right. It stays null when both
            // ears have nothing.
            List<SiiData> siiResultList = null;
            if (siiLeftList != null || siiRightList != null)
            {
                siiResultList = new List<SiiData>();
                if (siiLeftList != null)
                {
                    siiResultList.AddRange(siiLeftList);
                }

                if (siiRightList != null)
                {
                    siiResultList.AddRange(siiRightList);
                }
            }

            ptData.SIIs = siiResultList;
        }

        /// <summary>
        /// Get all points with conduction type as key from a test
        /// </summary>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> GetConductionTypePointsDictionaryForTest(PureToneDataPureToneTest test, EarSide earSide)
        {
            // A null test gives null. Otherwise this delegates with no frequency range, so no
            // range filter is applied.
            if (test == null)
            {
                return null;
            }

            return GetConductionTypePointsDictionaryForTest( test, earSide, null,null);
        }

        /// <summary>
        /// Get all points with conduction type as key from a test
        /// </summary>
        public static Dictionary<SymbolConductionTypes, List<AudTonePointRecord>> GetConductionTypePointsDictionaryForTest(PureToneDataPureToneTest test, EarSide earSide, int? startFreq, int? endFreq)
        {
            if (test == null)
            {
                return null;
            }

            // Keys are the conduction types in ascending order, and each list is sorted by
            // stimulus frequency.
            var points = GetAllPointsByCategory(test, earSide);
            var dictCT = points?.GroupBy( i => i.ConductionType).OrderBy( j => j.Key).ToDictionary(
                g=> g.Key,
                g => g.OrderBy( p => p.StimulusFrequency).ToList());

            // The range filter runs only when both bounds are given. Its return value is not used;
            // dictCT is passed to it and then returned.
            if (startFreq.HasValue && endFreq.HasValue)
            {
                GetPointsBetweenTwoFrequencies(startFreq.Value, endFreq.Value, dictCT);
            }

            return dictCT;
        }

        #endregion
    }
}
