using System;
using System.Collections.Generic;
using System.Linq;
using SymbolImages;
using EvnoVik.Queries.Helper;
using EvnoVik.Helper;
using EvnoVik.Queries.Sound;
using EvnoVik.Queries.Audiogram;
using EvnoVik.Queries.InstrCalibr;
using EvnoVik.Queries.TympPressure;
using System.Drawing;

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        #region Charting In Speech View
        public static IEnumerable<LinePosition> GetLinePositionsForChartingInSpeechView(PureToneDataPureToneTest test, EarSide earSide, int startFreq, int endFreq,
            bool maskUnmaskCohabit, bool connectBC, out IEnumerable<LinePosition> duplicatedLines)
        {
            var dict = GetCurveLinePositionsDictionaryForCharting(test, earSide, startFreq, endFreq, maskUnmaskCohabit);
            // Only entries whose key starts with the AC item name become lines; a null dictionary
            // carries through as a null result.
            var lineDict = dict == null ? null : (from p in dict where p.Key.StartsWith(GraphItemName.AC.ToString()) select p).ToDictionary(v => v.Key, v => v.Value);
            var linePosList = lineDict == null ? null : (from i in lineDict from j in i.Value select j);
            if (!connectBC)
            {
                // With connectBC false, bone-conduction lines are filtered out of what is drawn.
                linePosList = linePosList == null ? null : from l in linePosList where !l.IsBCOrBCForheadLine select l;
            }

            // Lines that overlap are moved into duplicatedLines and removed from linePosList
            // through the ref argument.
            duplicatedLines = RemoveDupliatedLines(ref linePosList);

            return linePosList;
        }

        public static IEnumerable<LinePosition> GetLinePositionsForOverlaidCharting(PureToneDataPureToneTest test, int startFreq, int endFreq,
            bool maskUnmaskCohabit, bool connectBC, out IEnumerable<LinePosition> duplicatedLines)
        {
            if (test == null)
            {
                duplicatedLines = null;
                return null;
            }

            // If the dictionary method returns null, this query throws when enumerated; the null
            // check below does not catch that case.
            IEnumerable<LinePosition> linePosList = (from i in GetCurveLinePositionsDictionaryForOverlaidCharting(test, startFreq, endFreq, maskUnmaskCohabit)
                                    from j in i.Value
                                    select j);

            if (!connectBC)
            {
                linePosList = linePosList == null ? null : from l in linePosList where !l.IsBCOrBCForheadLine select l;
            }

            // Seperate duplicated lines (Overlap)
            IEnumerable<LinePosition> linePosListLeft = from l in linePosList where l.Side == EarSide.Left select l;
            IEnumerable<LinePosition> linePosListRight = from l in linePosList where l.Side == EarSide.Right select l;

            IEnumerable<LinePosition> duplicatedLinesLeft = RemoveDupliatedLines(ref linePosListLeft);
            IEnumerable<LinePosition> duplicatedLinesRight = RemoveDupliatedLines(ref linePosListRight);

            // Combine duplicated lines of both left and right
            duplicatedLines = Enumerable.Concat(duplicatedLinesLeft, duplicatedLinesRight);

            return from l in linePosList where !duplicatedLinesLeft.Contains(l) && !duplicatedLinesRight.Contains(l) select l;
        }
        #endregion

        #region ACT Charting
        /// <summary>
        /// Marks line indexes on the list in place first, because the line builder only connects
        /// points that already carry them.
        /// </summary>
        public static IEnumerable<LinePosition> GetLinesForACTAudiogram(List<DataPosition> audiogramDtList)
        {
            MarkLineIndexInPointsForACurveForACTAudiogram(audiogramDtList);
            return GetLinePositionForOneCurveForACTAudiogram(audiogramDtList);
        }

        /// <summary>
        /// Assumes points are ordered by frequency; each adjacent pair that qualifies gets a
        /// shared, increasing line index starting at 0.
        /// </summary>
        public static void MarkLineIndexInPointsForACurveForACTAudiogram(IEnumerable<DataPosition> points)
        {
            Frequencies frequencies = new Frequencies();
            var lineIndex = 0;
            // Count and ElementAt walk the sequence again on each pass, so a lazy query is
            // re-evaluated each time and loses the indexes written on earlier passes unless it is
            // a materialized list.
            for (var i = 0; i < points.Count() - 1; i++)
            {
                var point = points.ElementAt(i);
                var pointNext = points.ElementAt(i + 1);
                var x1 = point.X;
                var x2 = pointNext.X;
                var xNext = -1;

                // A point links to the next only if the next lies no further than the following
                // primary frequency; 20000 is excluded because the lookup one step past it would
                // fall outside the primary list.
                if (frequencies.IsPrimaryFrequency(x1) && x1 != 20000)
                {
                    // IndexOf plus one gives the next primary frequency, so the check above must
                    // hold or IndexOf returns -1 and this reads the first entry instead.
                    var index = frequencies.PrimaryFrequencies.ToList().IndexOf(x1) + 1;
                    xNext = frequencies.PrimaryFrequencies[index];
                    if (x2 <= xNext)
                    {
                        // The same lineIndex is written as the higher end of this point and the
                        // lower end of the next, so the pair forms one group later when lines are
                        // built.
                        point.LineIndexH = lineIndex;
                        pointNext.LineIndexL = lineIndex;
                        lineIndex++;
                    }
                }
                else if (!frequencies.IsPrimaryFrequency(x1))
                {
                    // If x1 is not in FullRange, IndexOf returns -1 and index becomes 0; if x1 is
                    // the last full-range value, index runs past the end and throws.
                    var index = frequencies.FullRange.ToList().IndexOf(x1) + 1;
                    xNext = frequencies.FullRange[index];
                    if (x2 == xNext)
                    {
                        point.LineIndexH = lineIndex;
                        pointNext.LineIndexL = lineIndex;
                        lineIndex++;
                    }
                }
            }
        }

        public static IEnumerable<LinePosition> GetLinePositionForOneCurveForACTAudiogram(IEnumerable<DataPosition> points)
        {
            List<LinePosition> linePosList = new List<LinePosition>();

            // Return if empty input or num of point less than 2
            if (points == null || points.Count() < 2)
                return linePosList;

            // Filter line points and grouped by line index
            List<DataPosition> lineDataPositionsAll = new List<DataPosition>();
            // Points with neither index set stay unconnected and are dropped here.
            var pointsList = points.Where(i => i.LineIndexL != -1 || i.LineIndexH != -1).ToList();
            foreach (var p in pointsList)
            {
                if (p.LineIndexH != -1 && p.LineIndexL == -1)
                {
                    var pNew = new DataPosition(p.X, p.Y, p.Tag);
                    pNew.LineIndexL = p.LineIndexL;
                    pNew.LineIndexH = p.LineIndexH;
                    pNew.LineGroupIndex = p.LineIndexH;
                    lineDataPositionsAll.Add(pNew);
                }
                else if (p.LineIndexH == -1 && p.LineIndexL != -1)
                {
                    var pNew = new DataPosition(p.X, p.Y, p.Tag);
                    pNew.LineIndexL = p.LineIndexL;
                    pNew.LineIndexH = p.LineIndexH;
                    pNew.LineGroupIndex = p.LineIndexL;
                    lineDataPositionsAll.Add(pNew);
                }
                else
                {
                    var pNewL = new DataPosition(p.X, p.Y, p.Tag);
                    pNewL.LineIndexL = p.LineIndexL;
                    pNewL.LineIndexH = p.LineIndexH;
                    pNewL.LineGroupIndex = p.LineIndexL;
                    lineDataPositionsAll.Add(pNewL);

                    var pNewH = new DataPosition(p.X, p.Y, p.Tag);
                    pNewH.LineIndexL = p.LineIndexL;
                    pNewH.LineIndexH = p.LineIndexH;
                    pNewH.LineGroupIndex = p.LineIndexH;
                    lineDataPositionsAll.Add(pNewH);
                }
            }

            // Only groups of exactly two copies become a line; a group with one endpoint or more
            // than two is skipped.
            var positionsGrouped = from p in lineDataPositionsAll
                                   group p by p.LineGroupIndex into g
                                   where g.Key != -1 &&
                                   (g.Count() == 2)
                                   select g;

            // Convert to line positions
            foreach (var curve in positionsGrouped)
            {
                // Ordering by X makes the lower frequency the start of the line regardless of
                // input order.
                var lineDataPositions = from p in curve orderby p.X select p;

                DataPosition lineStartPoint = lineDataPositions.ElementAt(0);
                DataPosition lineEndPoint = lineDataPositions.ElementAt(1);
                // The side comes from the first input point's tag, so all points are expected to
                // share one ear; any tag other than the Right name is treated as Left.
                EarSide curSide = (String.Compare(points.ElementAt(0).Tag, EarSide.Right.ToString()) == 0) ? EarSide.Right : EarSide.Left;

                var actGraphItemName = GraphItemName.AC.ToString();

                LinePosition linePos = new LinePosition(curSide, lineStartPoint, lineEndPoint, actGraphItemName, false, false, GetLineColor(curSide, false));

                linePosList.Add(linePos);
            }
            return linePosList;
        }
        #endregion

        /// <summary>
        /// points at the given freq, grouped by intensity level
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetDataIntensityLevelPointsDictionaryByFrequency(PureToneData data, EarSide earSide, int frequency, bool bothSide = false)
        {
            IEnumerable<AudTonePointRecord> originPointsList = null;

            // Get single side points list && symbol images color list
            if (!bothSide)
            {
                originPointsList = GetOneSidePointsFromPureToneData(data, earSide);
            }
            else // both ear points are included
            {
                originPointsList = GetAllPointsFromPureToneData(data);
            }
            // A null source list makes this query throw on enumeration; the null check below never
            // applies because a query expression is never null.
            var dict = from p in originPointsList
                       where p != null && p.StimulusFrequency == frequency
                       group p by p.StimulusLevel into g
                       select g;

            // Groups are ordered by level before building the dictionary, so keys enumerate from
            // lowest to highest intensity.
            return dict == null ? null : (from g in dict.OrderBy(g => g.Key) select g).ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// Return points that will be overlapped with the point in certain location if both ear are laied. 
        /// </summary>
        /// <param name="data">Audiogram data session, loaded from Audiogram view</param>
        /// <param name="earSide">Cliked on ear side</param>
        /// <param name="intensityLevel">Stimulus level of the clicked point (y-axis in the graph)</param>
        /// <param name="frequency">Stimulus frequency of the clicked point (x-axis in the graph)</param>
        /// <param name="bothSide">Whether both ear is included in charting or only one ear</param>
        /// <returns>Point list which will be overlapped with the point in certain location.</returns>
        public static IEnumerable<AudTonePointRecord> GetDataPointsInTheSameLocation(PureToneData data, EarSide earSide, int intensityLevel, int frequency, bool bothSide = false)
        {
            // When no group matches the level, FirstOrDefault gives a default pair whose Value is
            // null, and the null flows on to the ordering step.
            List<AudTonePointRecord> results = (from p in GetDataIntensityLevelPointsDictionaryByFrequency(data, earSide, frequency, bothSide)
                                                where p.Key == intensityLevel
                                                select p).FirstOrDefault().Value;
            return OrderPointsByImageIndex(earSide, results);
        }

        /// <summary>
        /// points ordered by the image index of the other ear first
        /// </summary>
        private static IEnumerable<AudTonePointRecord> OrderPointsByImageIndex(EarSide earSide, List<AudTonePointRecord> results)
        {
            // Left clicks sort by RightImageIndex first; right clicks sort by LeftImageIndex
            // first.
            return earSide == EarSide.Left
                       ? results == null ? null : from r in results orderby r.RightImageIndex ascending, r.LeftImageIndex ascending select r
                       : results == null ? null : from r in results orderby r.LeftImageIndex ascending, r.RightImageIndex ascending select r;
        }

        /// <summary>
        /// points at the given freq, grouped by intensity level
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetTestIntensityLevelPointsDictionaryByFrequency(
            PureToneDataPureToneTest test,
            EarSide earSide, int frequency, bool bothSide = false)
        {
            IEnumerable<AudTonePointRecord> originPointsList = null;

            // Get single side points list && symbol images color list
            if (!bothSide)
            {
                originPointsList = GetOneSidePointsFromPureToneTest(test, earSide);
            }
            else // both ear points are included
            {
                originPointsList = GetAllPointsFromPureToneTest(test);
            }
            var dict = from p in originPointsList
                       where p != null && p.StimulusFrequency == frequency
                       group p by p.StimulusLevel into g
                       select g;

            return dict == null ? null : (from g in dict.OrderBy(g => g.Key) select g).ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// Return points that will be overlapped with the point in certain location if both ear are laied. 
        /// </summary>
        /// <param name="test">Audiogram test session, loaded from Audiogram view</param>
        /// <param name="earSide">Cliked on ear side</param>
        /// <param name="intensityLevel">Stimulus level of the clicked point (y-axis in the graph)</param>
        /// <param name="frequency">Stimulus frequency of the clicked point (x-axis in the graph)</param>
        /// <param name="bothSide">Whether both ear is included in charting or only one ear</param>
        /// <returns>Point list which will be overlapped with the point in certain location.</returns>
        public static IEnumerable<AudTonePointRecord> GetTestPointsInTheSameLocation(
            PureToneDataPureToneTest test,
            EarSide earSide, int intensityLevel, int frequency, bool bothSide = false)
        {
            List<AudTonePointRecord> results = (from p in GetTestIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, bothSide)
                                                where p.Key == intensityLevel
                                                select p).FirstOrDefault().Value;
            return OrderPointsByImageIndex(earSide, results);
        }

        /// <summary>
        /// AC and BC points at the given freq, grouped by intensity level
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetACBCIntensityLevelPointsDictionaryByFrequency(
            PureToneDataPureToneTest test,
            EarSide earSide, int frequency, bool bothSide = false)
        {
            IEnumerable<AudTonePointRecord> originPointsList = GetAllPointsFromPureToneTest(test);
            IEnumerable<AudMeasConditionsRecord> audMeasConditionsList = GetAllMeasConditionFromPureToneTest(test);
            // Only air, insert phone, bone and forehead bone outputs count, so free-field points
            // never appear at this location.
            List<string> condGUIDs = null;

            // Get single side conditions
            if (!bothSide)
            {
                condGUIDs = (from c in audMeasConditionsList
                             where c.EarSide == earSide &&
                                   (c.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                                    c.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone ||
                                    c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor ||
                                    c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
                             select c.GUID).ToList();
            }
            else // both ear conditions are included
            {
                condGUIDs = (from c in audMeasConditionsList
                             where c.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                                   c.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone ||
                                   c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor ||
                                   c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead
                             select c.GUID).ToList();
            }
            var dict = from p in originPointsList
                       where p != null && condGUIDs.Contains(p.AudMeasConditionGUID) && p.StimulusFrequency == frequency
                       group p by p.StimulusLevel into g
                       select g;

            return dict == null ? null : (from g in dict.OrderBy(g => g.Key) select g).ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// Return points that will be overlapped with the point in certain location if both ear are laied. 
        /// </summary>
        /// <param name="test">Audiogram test session, loaded from Audiogram view</param>
        /// <param name="earSide">Cliked on ear side</param>
        /// <param name="intensityLevel">Stimulus level of the clicked point (y-axis in the graph)</param>
        /// <param name="frequency">Stimulus frequency of the clicked point (x-axis in the graph)</param>
        /// <param name="bothSide">Whether both ear is included in charting or only one ear</param>
        /// <returns>Point list which will be overlapped with the point in certain location.</returns>
        public static IEnumerable<AudTonePointRecord> GetACBCPointsInTheSameLocation(
            PureToneDataPureToneTest test,
            EarSide earSide, int intensityLevel, int frequency, bool bothSide, out bool hasBoth)
        {
            List<AudTonePointRecord> results = (from p in GetACBCIntensityLevelPointsDictionaryByFrequency(test, earSide, frequency, bothSide)
                                                where p.Key == intensityLevel
                                                select p).FirstOrDefault().Value;
            var bcResults = results == null ? null : from p in results where p.ConductionType.IsBCConduction() select p;
            var acResults = results == null ? null : from p in results where p.ConductionType.IsACConduction() select p;
            // True only when the spot holds at least one bone-conduction point and at least one
            // air-conduction point.
            hasBoth = (bcResults != null && bcResults.Any()) && (acResults != null && acResults.Any());
            return OrderPointsByImageIndex(earSide, results);
        }

        /// <summary>
        /// free field points of the hearing condition or unaided at the given freq, grouped by intensity level
        /// </summary>
        public static Dictionary<int, List<AudTonePointRecord>> GetFFHearConditionFFIntensityLevelPointsDictionaryByFrequency(
            HearingConditionDevice hc,
            PureToneDataPureToneTest test,
            EarSide earSide, int frequency, bool bothSide)
        {
            IEnumerable<AudTonePointRecord> originPointsList = GetAllPointsFromPureToneTest(test);
            IEnumerable<AudMeasConditionsRecord> audMeasConditionsList = GetAllMeasConditionFromPureToneTest(test);
            List<string> condGUIDs = null;

            // Get single side conditions
            if (!bothSide)
            {
                condGUIDs = (from c in audMeasConditionsList
                             where c.EarSide == earSide &&
                                   c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                                   (c.HearingCondition == hc || c.HearingCondition == HearingConditionDevice.Unaided)
                             select c.GUID).ToList();
            }
            else // both ear conditions are included
            {
                condGUIDs = (from c in audMeasConditionsList
                             where c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                                   (c.HearingCondition == hc || c.HearingCondition == HearingConditionDevice.Unaided)
                             select c.GUID).ToList();
            }
            var dict = from p in originPointsList
                       where p != null && condGUIDs.Contains(p.AudMeasConditionGUID) && p.StimulusFrequency == frequency
                       group p by p.StimulusLevel into g
                       select g;

            return dict == null ? null : (from g in dict.OrderBy(g => g.Key) select g).ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// Each hearing condition maps to one free-field symbol type; a value not in the table
        /// throws KeyNotFoundException.
        /// </summary>
        public static SymbolConductionTypes MapHearConditionToSymbolCunductionType(HearingConditionDevice hc)
        {
            // The table is built on every call.
            Dictionary<HearingConditionDevice, SymbolConductionTypes> hcToCTMap = new Dictionary<HearingConditionDevice, SymbolConductionTypes>
            {
                { HearingConditionDevice.Unaided, SymbolConductionTypes.FF },
                { HearingConditionDevice.Aided, SymbolConductionTypes.FFAided },
                { HearingConditionDevice.Aided2, SymbolConductionTypes.FFAided2 },
                { HearingConditionDevice.CochlearImplant, SymbolConductionTypes.FFCI },
                { HearingConditionDevice.CochlearImplant2, SymbolConductionTypes.FFCI2 },
                { HearingConditionDevice.BA, SymbolConductionTypes.FFBA },
                { HearingConditionDevice.BA2, SymbolConductionTypes.FFBA2 }
            };

            return hcToCTMap[hc];
        }
    }
}
