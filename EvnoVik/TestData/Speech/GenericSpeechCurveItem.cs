/*
 * Represents one curve: the data items that share a measurement-condition GUID, plus PB and
 * rollover values copied from a curve record. The constructor fixes the curve's GUID from its
 * first item. AddDataItem accepts only items with that same GUID and resorts the list after each
 * add. Load fills the record values and sets HasRollover.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.TestData.Speech
{
    public class GenericSpeechCurveItem<TDataItem> where TDataItem : SpeechAudiogramDataItem
    {
        protected readonly List<TDataItem> DataItemsList;

        public string WordlistName { get; protected set; } = string.Empty;

        public GenericSpeechCurveItem(TDataItem item)
        {
            SpeechMeasurementGuid = item.SpeechPointsRecord.SpeechMeasConditionGUID;
            DataItemsList = new List<TDataItem> { item };
        }

        public IEnumerable<TDataItem> DataItems => DataItemsList;
        public string SpeechMeasurementGuid { get; }

        public int PbMax { get; protected set; }
        public int PbMin { get; protected set; }
        public int RiIndex { get; protected set; }
        public bool HasRollover { get; protected set; }
        /// <summary>
        /// Taken from whichever item is first in the list. After any AddDataItem sort, that is the
        /// item with the highest stimulus level.
        /// </summary>
        public EarSide EarSide => DataItemsList.Any() ? DataItemsList[0].SpeechMeasConditionsRecord.EarSide : EarSide.Both;

        public void AddDataItem(TDataItem dataItem)
        {
            if (!SpeechMeasurementGuid.Equals(dataItem.SpeechPointsRecord.SpeechMeasConditionGUID))
            {
                // An item whose GUID differs from the curve's throws, so a curve never mixes
                // measurement conditions.
                throw new Exception("error adding data point to wrong curve");
            }
            DataItemsList.Add(dataItem);
            // Resorting on every add keeps the list in decreasing stimulus level, with the higher
            // score first at equal levels. List.Sort is not stable, so items equal in both may
            // change order.
            DataItemsList.Sort(SpeechAudiogramDataItem.CompareStimulusLevelDecreasing);
        }

        public void Load(SpeechCurveRecord curveData)
        {
            PbMin = curveData.PbMin;
            PbMax = curveData.PbMax;
            RiIndex = curveData.RollOverIndex;
            WordlistName = curveData.WordlistName;
            HasRollover = true;
        }
    }

    public class BasicSpeechAudiogramCurveItem : GenericSpeechCurveItem<SpeechAudiogramDataItem>
    {
        public BasicSpeechAudiogramCurveItem(SpeechAudiogramDataItem item) : base(item) { }
    }
}
