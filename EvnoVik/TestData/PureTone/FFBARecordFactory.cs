/*
 * Builds records for free-field points under the BA hearing condition, derived from
 * FFRecordFactory. The constructors only forward their arguments to the base. CreateAudLogicRecord
 * returns a bare FFBARecord. CreateAudLogicRecordFromAudTonePointRecord also tags it, sets its
 * image indexes through the base SetImageIndex, and gives it a dashed black line. Each create call
 * replaces AudPoint.
 */
using System;

using Dorrivo;

namespace EvnoVik.TestData.PureTone
{
    /// <summary>
    /// Picked by the provider for FreeField output with the BA hearing condition.
    /// </summary>
    public class FFBARecordFactory : FFRecordFactory
    {
        #region Constructor

        /// <summary>
        /// Index-based construction; nothing is added beyond the base.
        /// </summary>
        public FFBARecordFactory(int index,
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
        /// Record-based construction, forwarded unchanged to the base.
        /// </summary>
        public FFBARecordFactory(AudTonePointRecord rd,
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
            // AudPoint is set and returned. No tag, image or line style is applied on this path.
            AudPoint = new FFBARecord(this);

            return AudPoint;
        }

        protected override void SetTag(AudTonePointRecord point)
        {
            // Always overwritten by one of the branches below.
            String strTag = "";
            // Order matters: the combined status must be tested before NoResponse to get
            // _NR_Colored. A NoResponse point becomes FFBA_NR, and any unlisted status gets plain
            // FFBA.
            if (point.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse)
            {
                // base.Tag serves as the format string, with the suffixed symbol name as its
                // argument.
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFBA.ToString() + "_NR_Colored");
            }
            else if (point.TonePointStatus == PointStatus.NonTestEarOccluded)
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFBA.ToString() + "_Colored");
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFBA.ToString() + "_NR");
            }
            else
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFBA.ToString());
            }
            // The point's tag is overwritten.
            point.Tag = strTag;
        }

        protected override void SetHLImageIndex(AudTonePointRecord point)
        {
            // Only the condition's ear is recalculated; the other side keeps the value this
            // factory already holds.
            if (Condition.EarSide == EarSide.Left)
            {
                // Uses the BA lookup, cast to the left-ear symbol enum.
                LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetFFBAImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic, point.TonePointStatus);
            }
            else
            {
                RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetFFBAImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic, point.TonePointStatus);
            }
            // Both sides reach the point, including the one that was not recalculated.
            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }
        #endregion

        #region interface IAudLogicRecordFactory
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            // Creating the record first makes its TonePoint and Condition available to the calls
            // below.
            AudPoint = new FFBARecord(this);

            // The tag is set before the image index.
            SetTag(AudPoint.TonePoint);

            // The base SetImageIndex uses the record's own test type; this class's SetHLImageIndex
            // is its override.
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, true);

            // Every record-based point from this factory is drawn with a dashed black line.
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }
        #endregion
    }
}
