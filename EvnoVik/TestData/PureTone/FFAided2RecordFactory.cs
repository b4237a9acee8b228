/*
 * Builds records for free-field points under the Aided2 hearing condition, on top of
 * FFRecordFactory. Both constructors forward every argument unchanged to the base.
 * CreateAudLogicRecord only wraps the factory in an FFAided2Record.
 * CreateAudLogicRecordFromAudTonePointRecord also sets the tone point's tag and image indexes and
 * forces a dashed black line. Each create call overwrites AudPoint, so the factory holds only its
 * latest record.
 */
using System;

using Dorrivo;


namespace EvnoVik.TestData.PureTone
{
    /// <summary>
    /// Returned by the provider for FreeField output with the Aided2 hearing condition.
    /// </summary>
    public class FFAided2RecordFactory : FFRecordFactory
    {
        #region Constructor

        /// <summary>
        /// Index-based construction; everything is handled by the base class.
        /// </summary>
        public FFAided2RecordFactory(int index,
                            AudMeasConditionsRecord cond,
                            AudTestType measurementType,
                            int stimFreq,
                            int stimLevel,
                            string stimTransducerGuid,
                            int maskingFreq,
                            int maskingLevel,
                            string maskingTransducerGuid,
                            EarSide maskingEarSide,
                            PointStatus ptStatus)
            : base(index, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid,
                    maskingFreq, maskingLevel, maskingTransducerGuid, maskingEarSide, ptStatus)
        {
        }

        /// <summary>
        /// Record-based construction from an existing AudTonePointRecord, forwarded to the base
        /// unchanged.
        /// </summary>
        public FFAided2RecordFactory(AudTonePointRecord rd,
                            AudMeasConditionsRecord cond,
                            AudTestType measurementType,
                            int stimFreq,
                            int stimLevel,
                            string stimTransducerGuid,
                            int maskingFreq,
                            int maskingLevel,
                            string maskingTransducerGuid,
                            EarSide maskingEarSide,
                            PointStatus ptStatus)
            : base(rd, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid,
                    maskingFreq, maskingLevel, maskingTransducerGuid, maskingEarSide, ptStatus)
        {
        }
        #endregion

        #region interface IAudLogicRecordFactory
        public override AudLogicRecord CreateAudLogicRecord()
        {
            // The record is stored in AudPoint as well as returned. On this path no tag, image
            // index or line style is applied.
            AudPoint = new FFAided2Record(this);

            return AudPoint;
        }

        protected override void SetTag(AudTonePointRecord point)
        {
            // Every branch below overwrites this, so the empty string is never written to the
            // point.
            String strTag = "";
            // NonTestEarOccludedNoResponse is tested first and gets the combined suffix. A
            // NoResponse point gets FFAided2_NR, and any status not listed gets the bare name.
            if (point.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse)
            {
                // base.Tag is used as the format string, with the suffixed symbol name as its
                // single argument.
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFAided2.ToString() + "_NR_Colored");
            }
            else if (point.TonePointStatus == PointStatus.NonTestEarOccluded)
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFAided2.ToString() + "_Colored");
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFAided2.ToString() + "_NR");
            }
            else
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFAided2.ToString());
            }
            // The point's existing tag is replaced.
            point.Tag = strTag;
        }

        protected override void SetHLImageIndex(AudTonePointRecord point)
        {
            // Only the index for the condition's ear is recalculated. The other side's field keeps
            // whatever value this factory already holds, and both are copied to the point.
            if (Condition.EarSide == EarSide.Left)
            {
                // The lookup result is cast to the left-ear symbol enum; the ear side, bilateral
                // setting and point status all feed the choice.
                LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetFFAided2ImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic, point.TonePointStatus);
            }
            else
            {
                RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetFFAided2ImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic, point.TonePointStatus);
            }
            // Both indexes are written, so the point also receives the untouched side's current
            // value.
            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }
        #endregion

        #region interface IAudLogicRecordFactory
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            // The record is built first so that the calls below can reach its TonePoint and
            // Condition.
            AudPoint = new FFAided2Record(this);

            // The tag is set on the new record's tone point, before the image index.
            SetTag(AudPoint.TonePoint);

            // Image selection goes through the base SetImageIndex using the record's own test
            // type. This class's SetHLImageIndex is its override for that logic.
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, true);

            // Every point built from a record by this factory gets a dashed black line, whatever
            // its status.
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }
        #endregion
    }
}
