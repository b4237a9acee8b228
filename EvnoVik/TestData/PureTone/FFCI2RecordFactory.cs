/*
 * Builds records for free-field points under the CochlearImplant2 hearing condition, extending
 * FFRecordFactory. The constructors only forward their arguments to the base. Both create methods
 * wrap the factory in an FFCIRecord. The record-based one then sets the CI2-specific tag and image
 * indexes and a dashed black line on the tone point. Each create call overwrites AudPoint.
 */
using System;

using Dorrivo;

namespace EvnoVik.TestData.PureTone
{
    /// <summary>
    /// Returned by the provider for FreeField output with the CochlearImplant2 hearing condition.
    /// </summary>
    public class FFCI2RecordFactory : FFRecordFactory
    {
        #region Constructor

        /// <summary>
        /// Index-based construction, handled entirely by the base.
        /// </summary>
        public FFCI2RecordFactory(int index,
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
        public FFCI2RecordFactory(AudTonePointRecord rd,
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
            // Stores the new record in AudPoint and returns it. The tone point's tag, image and
            // line are not changed here.
            AudPoint = new FFCIRecord(this);

            return AudPoint;
        }

        protected override void SetTag(AudTonePointRecord point)
        {
            // Replaced by every branch, so the empty value never reaches the point.
            String strTag = "";
            // The combined status is checked first so that it gets _NR_Colored rather than _NR.
            // Any unlisted status gets the bare FFCI2 name.
            if (point.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse)
            {
                // base.Tag acts as the format string, and the suffixed name is its single
                // argument.
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFCI2.ToString() + "_NR_Colored");
            }
            else if (point.TonePointStatus == PointStatus.NonTestEarOccluded)
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFCI2.ToString() + "_Colored");
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFCI2.ToString() + "_NR");
            }
            else
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFCI2.ToString());
            }
            // The point's existing tag is replaced.
            point.Tag = strTag;
        }

        protected override void SetHLImageIndex(AudTonePointRecord point)
        {
            // Only the condition's ear is recomputed; the other side retains this factory's
            // current index.
            if (Condition.EarSide == EarSide.Left)
            {
                // Uses the CI2 lookup. Unlike the FFCI factory, it is not given
                // UseBlackSFWithLetter.
                LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetFFCI2ImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic, point.TonePointStatus);
            }
            else
            {
                RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetFFCI2ImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic, point.TonePointStatus);
            }
            // Both indexes are copied to the point.
            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }
        #endregion

        #region interface IAudLogicRecordFactory
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            // The record is built first so that its TonePoint and Condition can be used below.
            AudPoint = new FFCIRecord(this);

            // The tag is set before the image index.
            SetTag(AudPoint.TonePoint);

            // The base SetImageIndex receives the record's test type; SetHLImageIndex above is
            // this class's override.
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, true);

            // A dashed black line is applied to every record-based point from this factory.
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }
        #endregion
    }
}
