using System;

using Dorrivo;

namespace EvnoVik.TestData.PureTone
{
    /// <summary>
    /// Class that contains all of the values needed to draw an AudLogicRecord point
    /// </summary>
    public class AudLogicRecordInfo
    {
        /// <summary>
        /// getter/setter for the tone frequency
        /// </summary>
        public int StimFreq { get; set; }

        /// <summary>
        /// getter/setter for the tone level
        /// </summary>
        public int StimLevel { get; set; }

        /// <summary>
        /// getter/setter for the transducer guid
        /// </summary>
        public string StimTranGuid { get; set; }

        /// <summary>
        /// getter/setter for the masking frequency
        /// </summary>
        public int MaskingFreq { get; set; }

        /// <summary>
        /// getter/setter for the masking level
        /// </summary>
        public int MaskingLevel { get; set; }

        /// <summary>
        /// getter/setter for the masking transducer guid
        /// </summary>
        public string MaskingTranGuid { get; set; }

        /// <summary>
        /// getter/setter for the masking ear side
        /// </summary>
        public EarSide MaskingEarSide { get; set; }

        /// <summary>
        /// getter/setter for the point status
        /// </summary>
        public PointStatus PtStatus { get; set; }

        /// <summary>
        /// getter/setter for the measurement conditions
        /// </summary>
        public AudMeasConditionsRecord MeasCondition { get; set; }

        /// <summary>
        /// Holds the condition values in detail form, beside the MeasCondition record.
        /// </summary>
        public AudMeasConditionsRecordInfo MeasCondInfo { get; set; }

        public String MeasConditionDisplayName { get; set; }

        /// <summary>
        /// Flags whether TEN masking is on for this point.
        /// </summary>
        public bool IsTENMaskingOn { get; set; }

        /// <summary>
        /// Flags the point as vibrotactile; the provider copies a flag of this name onto the
        /// factory it picks.
        /// </summary>
        public bool Vibrotactile { get; set; }
    }
}
