/*
 * Picks one ear's air-conduction tone points from a pure tone test for use in calculations,
 * keeping only visible standard-frequency points with normal status and no vibrotactile flag.
 * Those points are then narrowed to the caller's frequency list. If the caller's predicate accepts
 * the number of distinct frequencies, each frequency tested more than once loses one unmasked
 * point. The boolean result tells whether the predicate passed.
 */
using System.Collections.Generic;
using System.Linq;
using EvnoVik.Queries;

namespace EvnoVik.ModelData.PureTone
{
    public class Calculator
    {
        public Calculator(PureToneDataPureToneTest hlTest)
        {
            HLTest = hlTest;
        }

        protected PureToneDataPureToneTest HLTest { get; set; }

        protected IEnumerable<AudTonePointRecord> GetPointsForCalculation(EarSide earSide)
        {
            var oneSidePoints = QueryComponent.GetOneSideStardardHzPointsFromPureToneTest(HLTest, earSide, visibleOnly: true)?.Where(
                p => p != null && p.IsACConduction).ToList();

            //Exclude vibroTactile
        
            IEnumerable<AudTonePointRecord> result = oneSidePoints;

            // A null or empty list is returned as it is, so callers may get null back.
            if (result != null && result.Any())
                result = result.Where(i => i.TonePointStatus == PointStatus.Normal && !i.VibroTactile);

            return result;
        }

        protected bool GetPointsForACCalculation(EarSide earSide, IEnumerable<int> freqList
            , System.Predicate<int> pred
            , out List<AudTonePointRecord> results)
        {
            var oneSidePoints = GetPointsForCalculation(earSide);
            
            return DoGetPointsForAcCalculation(oneSidePoints, freqList, pred, out results);
        }

        public bool DoGetPointsForAcCalculation(IEnumerable<AudTonePointRecord> oneSidePoints
            , IEnumerable<int> freqList
            , System.Predicate<int> pred, out List<AudTonePointRecord> results)
        {
            if (oneSidePoints == null || !oneSidePoints.Any())
            {
                results = null;
                return false;
            }
            // freqList is searched once for every point and is not checked for null.
            var needPoints = oneSidePoints.Where(p => freqList.Contains(p.StimulusFrequency));

            results = needPoints?.ToList();

            // The same list handed back through results is pruned in place by the call below.
            return FilterOutUnmaskedPointsInTheSameFreq(results, pred);
        }

        protected bool FilterOutUnmaskedPointsInTheSameFreq(List<AudTonePointRecord> points, System.Predicate<int> pred)
        {
            if (points == null || !points.Any())
                return false;
            var freqGp = points.GroupBy(p => p.StimulusFrequency).ToDictionary(g => g.Key, g => g.ToList());
            // pred receives the count of distinct frequencies; for example, points at 500, 1000
            // and 1000 Hz give 2.
            var result = pred.Invoke(freqGp.Keys.Count);

            if (result)
            {
                var removedPoints = new List<AudTonePointRecord>();
                foreach (var freq in freqGp.Keys)
                {
                    if (freqGp[freq].Count > 1)
                    {
                        // With a masked and an unmasked point at 1000 Hz, only the masked one
                        // stays; if every point there is masked, null is added instead.
                        var unmaskedPoint = freqGp[freq].FirstOrDefault(p => !p.Wrapper.Condition.Masked); //get unmasked point
                        removedPoints.Add(unmaskedPoint);
                    }
                }

                foreach (var p in removedPoints)
                    points.Remove(p);
            }
            return result;
        }
    }
}
