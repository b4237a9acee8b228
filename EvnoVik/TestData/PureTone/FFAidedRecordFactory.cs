/*
 * Factory for aided sound-field points. It builds FFAidedRecord objects, tags them with FFAided
 * variants and picks symbols via GetFFAidedImageIndex, which receives no masking flag. The
 * black-line rule is inherited from FFRecordFactory and the dashed rule from the base class.
 */
namespace EvnoVik.TestData.PureTone
{
	public class FFAidedRecordFactory : FFRecordFactory
	{
		public FFAidedRecordFactory(int index, AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
			int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus)
			: base(index, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel,
				maskingTransducerGuid, maskingEarSide, ptStatus)
		{ }

		public FFAidedRecordFactory(AudTonePointRecord rd, AudMeasConditionsRecord cond, AudTestType measurementType,
			int stimFreq, int stimLevel, string stimTransducerGuid, int maskingFreq, int maskingLevel, string maskingTransducerGuid,
			EarSide maskingEarSide, PointStatus ptStatus)
			: base(rd, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel, maskingTransducerGuid,
			maskingEarSide, ptStatus)
		{ }

		public override AudLogicRecord CreateAudLogicRecord()
		{
			AudPoint = new FFAidedRecord(this);
			return AudPoint;
		}

		/// <summary>
		/// Checked from most specific first. NonTestEarOccludedNoResponse gives _NR_Colored,
		/// NonTestEarOccluded gives _Colored and NoResponse gives _NR. Any other status gets the
		/// bare FFAided text; VibroTactile is not consulted.
		/// </summary>
		protected override void SetTag(AudTonePointRecord point)
		{
			var tag = "";
			if (point.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse)
				tag = string.Format(Tag, SymbolConductionTypes.FFAided.ToString() + "_NR_Colored");
			else if (point.TonePointStatus == PointStatus.NonTestEarOccluded)
				tag = string.Format(Tag, SymbolConductionTypes.FFAided.ToString() + "_Colored");
			else if (point.TonePointStatus == PointStatus.NoResponse)
				tag = string.Format(Tag, SymbolConductionTypes.FFAided.ToString() + "_NR");
			else tag = string.Format(Tag, SymbolConductionTypes.FFAided.ToString());

			point.Tag = tag;
		}

		/// <summary>
		/// Only the Condition.EarSide side is recomputed, from bilateral logic, status and
		/// UseBlackSFWithLetter.
		/// </summary>
		protected override void SetHLImageIndex(AudTonePointRecord point)
		{
			if (Condition.EarSide == EarSide.Left)
				LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetFFAidedImageIndex(Condition.EarSide, Condition.ApplyBilateralLogic,
					point.TonePointStatus, UseBlackSFWithLetter);
			else
				RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetFFAidedImageIndex(Condition.EarSide, Condition.ApplyBilateralLogic,
					point.TonePointStatus, UseBlackSFWithLetter);
			point.LeftImageIndex = LeftImageIndex;
			point.RightImageIndex = RightImageIndex;
		}

		/// <summary>
		/// Rebuilds from an existing point with useSF true, so MCL, UCL and Tinn conditions pass
		/// true to their symbol lookup.
		/// </summary>
		public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
		{
			AudPoint = new FFAidedRecord(this);
			SetTag(AudPoint.TonePoint);
			SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, true);

			SetLineToDashedLine(AudPoint.TonePoint);
			SetLineToBlackColor(AudPoint.TonePoint);

			return AudPoint;
		}
	}
}
