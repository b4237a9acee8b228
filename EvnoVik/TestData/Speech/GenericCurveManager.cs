/*
 * Groups speech data items into curves keyed by measurement-condition GUID, then attaches stored
 * curve records to those curves. Initialize must run first. It passes each item whose test type
 * defines a curve to the protected Load, which either adds the item to the existing curve for its
 * GUID or asks the subclass's CreateCurveItem for a new one. The public Load then looks up the
 * curve for a record's GUID, copies the record into it and appends the curve to the rollover list.
 * A record whose GUID has no curve goes to LogError and is dropped.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.TestData.Speech
{
	public abstract class GenericCurveManager<TCurveItem, TDataItem> 
        where TCurveItem : GenericSpeechCurveItem<TDataItem> 
        where TDataItem : SpeechAudiogramDataItem
    {
        /// <summary>
        /// Holds only curves that received a curve record, in the order the records were loaded.
        /// Loading two records with one GUID adds that curve twice.
        /// </summary>
        protected readonly List<TCurveItem> rolloverTableItems = new List<TCurveItem>(); //includes rollover data

        protected Dictionary<string, TCurveItem> CurveItems { get; } = new Dictionary<string, TCurveItem>();

        public IEnumerable<TCurveItem> RolloverTableData => rolloverTableItems;

        public bool ContainsKey(string key)
        {
            return CurveItems.ContainsKey(key);
        }

        public IEnumerable<TDataItem> DataItems(string key)
        {
            if (ContainsKey(key))
            {
                return CurveItems[key].DataItems;
            }
            // An unknown key gives an empty sequence instead of throwing.
            return Enumerable.Empty<TDataItem>();
        }

        //load these data into curveItems
        public void Initialize(List<TDataItem> dataItems)
        {
            foreach(var dataItem in dataItems.Where(x => x.SpeechTestType.DefinesCurve()))
            {
                Load(dataItem);
            }
        }
        
        public void Load(SpeechCurveRecord curveData)
        {
            if (!ContainsKey(curveData.SpeechMeasConditionGUID))
            {
                LogError("Error loading curveData for (" + curveData.SpeechMeasConditionGUID + "). Curve not found.");
                return;
            }

            var curveItem = CurveItems[curveData.SpeechMeasConditionGUID];
            curveItem.Load(curveData);
            rolloverTableItems.Add(curveItem);
        }

        protected void Load(TDataItem speechItem)
        {
            string guid = speechItem.SpeechPointsRecord.SpeechMeasConditionGUID;
            if (CurveItems.ContainsKey(guid))
            {
                CurveItems[guid].AddDataItem(speechItem);
            }
            else
            {
                var newItem = CreateCurveItem(speechItem);
                CurveItems.Add(guid, newItem);
            }
        }

        protected abstract TCurveItem CreateCurveItem(TDataItem speechItem);

        /// <summary>
        /// Does nothing unless a subclass overrides it, so by default a missing curve is dropped
        /// silently.
        /// </summary>
        protected virtual void LogError(string message) { }
    }
}
