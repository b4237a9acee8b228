/*
 * Builds records for free-field points with a cochlear implant, derived from FFRecordFactory. The
 * constructors only forward their arguments to the base. CreateAudLogicRecord returns a bare
 * FFCIRecord. CreateAudLogicRecordFromAudTonePointRecord also sets the tag and image indexes and
 * forces a dashed black line. The image lookup also depends on UseBlackSFWithLetter, which the
 * provider sets after construction.
 */
using System;

using Dorrivo;

namespace EvnoVik.TestData.PureTone
{
    /// <summary>
    /// Chosen by the provider for FreeField output with the CochlearImplant hearing condition.
    /// </summary>
    public class FFCIRecordFactory : FFRecordFactory
    {
        #region Constructor

        /// <summary>
        /// Index-based construction; the base class does all the work.
        /// </summary>
        public FFCIRecordFactory(int index,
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
        public FFCIRecordFactory(AudTonePointRecord rd,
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
            // AudPoint receives the new record, which is also returned. No tag, image or line
            // style is set on this path.
            AudPoint = new FFCIRecord(this);

            return AudPoint;
        }

        protected override void SetTag(AudTonePointRecord point)
        {
            // Every branch overwrites this initial value.
            String strTag = "";
            // The combined no-response-and-occluded status must be tested first to get
            // _NR_Colored. A NoResponse point becomes FFCI_NR, and any unlisted status gets plain
            // FFCI.
            if (point.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse)
            {
                // base.Tag is the format string; the suffixed symbol name fills it.
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFCI.ToString() + "_NR_Colored");
            }
            else if (point.TonePointStatus == PointStatus.NonTestEarOccluded)
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFCI.ToString() + "_Colored");
            }
            else if (point.TonePointStatus == PointStatus.NoResponse)
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFCI.ToString() + "_NR");
            }
            else
            {
                strTag = String.Format(base.Tag, SymbolConductionTypes.FFCI.ToString());
            }
            // Overwrites the point's tag.
            point.Tag = strTag;
        }

        protected override void SetHLImageIndex(AudTonePointRecord point)
        {
            // Only the condition's ear gets a new index; the other side keeps this factory's
            // current value.
            if (Condition.EarSide == EarSide.Left)
            {
                // Unlike the other free-field factories shown, this lookup also takes
                // UseBlackSFWithLetter. The provider sets that flag after construction, so it must
                // already be set when this runs.
                LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetFFCIImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic, point.TonePointStatus,UseBlackSFWithLetter);
            }
            else
            {
                RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetFFCIImageIndex(Condition.EarSide,
                                                                    Condition.ApplyBilateralLogic, point.TonePointStatus, UseBlackSFWithLetter);
            }
            // Both sides are copied to the point, including the one not recomputed.
            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }
        #endregion

        #region interface IAudLogicRecordFactory
        public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            // The record is created first so that its TonePoint and Condition are available below.
            AudPoint = new FFCIRecord(this);

            // The tag is applied before the image index.
            SetTag(AudPoint.TonePoint);

            // The base SetImageIndex uses the record's test type; this class's SetHLImageIndex,
            // with the letter flag, is its override.
            SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, true);

            // Every record-based point from this factory is drawn with a dashed black line.
            SetLineToDashedLine(AudPoint.TonePoint);
            SetLineToBlackColor(AudPoint.TonePoint);

            return AudPoint;
        }
        #endregion
    }
}
