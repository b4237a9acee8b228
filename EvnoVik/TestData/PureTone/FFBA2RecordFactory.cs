/*
 * Builds records for free-field points under the BA2 hearing condition, derived from
 * FFRecordFactory. Both constructors forward all arguments unchanged to the base. Both create
 * methods wrap the factory in an FFBARecord. The record-based one then applies a BA2-specific tag
 * and image index and a dashed black line. AudPoint is overwritten on each call.
 */
using System;

using Dorrivo;

namespace EvnoVik.TestData.PureTone
{
    /// <summary>
    /// Chosen by the provider for FreeField output with the BA2 hearing condition.
    /// </summary>
    public class FFBA2RecordFactory : FFRecordFactory
    {
        #region Constructor

        /// <summary>
        /// Index-based construction; all the work is done in the base class.
        /// </summary>
        public FFBA2RecordFactory(int index,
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
        /// Record-based construction, forwarded to the base unchanged.
        /// </summary>
        public FFBA2RecordFactory(AudTonePointRecord rd,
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
            // The new record is kept in AudPoint and returned. Tag, image and line settings are
            // left untouched on this path.
            AudPoint = new FFBARecord(this);

            return AudPoint;
        }

        protected override void SetTag(AudTonePointRecord point)
        {
            // Every branch overwrites this initial empty value.
            String strTag = "";
            // The combined no-response-and-occluded status is tested before the single statuses. A
            // NonTestEarOccluded point becomes FFBA2_Colored, and any unlisted status gets the
            // bare FFBA2 name.
            if (point.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse)
            {
                // base.Tag is the format string; the suffixed name is its only argument.
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFBA2.ToString() + "_NR_Colored");
            }
            else if (point.TonePointStatus == PointStatus.NonTestEarOccluded)
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFBA2.ToString() + "_Colored");
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFBA2.ToString() + "_NR");
            }
            else
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFBA2.ToString());
            }
            // Replaces the point's current tag.
            point.Tag = strTag;
        }

        protected override void SetHLImageIndex(AudTonePointRecord point)
        {
            // Only the condition's ear gets a freshly computed index; the opposite side keeps this
            // factory's current value.
            if (Condition.EarSide == EarSide.Left)
            {
                // Uses the BA2 lookup, cast to the left-ear symbol enum.
                LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetFFBA2ImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic, point.TonePointStatus);
            }
            else
            {
                RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetFFBA2ImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic, point.TonePointStatus);
            }
            // Both sides are copied to the point, including the side not recalculated.
            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }
        #endregion

        #region interface IAudLogicRecordFactory
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            // The record is created first so that its TonePoint and Condition are available to the
            // steps below.
            AudPoint = new FFBARecord(this);

            // The tag is applied to the record's tone point before the images.
            SetTag(AudPoint.TonePoint);

            // The base SetImageIndex handles the image, using the record's test type;
            // SetHLImageIndex above is this class's override for that logic.
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, true);

            // The dashed black line style applies to every record-based point from this factory.
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }
        #endregion
    }
}
