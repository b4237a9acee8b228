/*
 * Factory for unaided sound-field points. It builds FFRecord objects, tags them with FF variants
 * and picks symbols from GetFFImageIndex. Its black-line rule depends on bilateral logic, masking,
 * status and the loaded symbol set. FFAidedRecordFactory inherits that black-line rule.
 */
namespace EvnoVik.TestData.PureTone
{
	public class FFRecordFactory : AudLogicRecordFactory
	{
		public FFRecordFactory(int index, AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
			int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus)
			: base(index, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel,
				maskingTransducerGuid, maskingEarSide, ptStatus)
		{ }

		public FFRecordFactory(AudTonePointRecord rd, AudMeasConditionsRecord cond, AudTestType measurementType,
			int stimFreq, int stimLevel, string stimTransducerGuid, int maskingFreq, int maskingLevel, string maskingTransducerGuid,
			EarSide maskingEarSide, PointStatus ptStatus)
			: base(rd, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel, maskingTransducerGuid,
			maskingEarSide, ptStatus)
		{ }

		public override AudLogicRecord CreateAudLogicRecord()
		{
			AudPoint = new FFRecord(this);
			return AudPoint;
		}

		/// <summary>
		/// Same status order as the aided factory: the two NonTestEarOccluded statuses get
		/// _NR_Colored or _Colored, NoResponse gets _NR, and anything else gets the bare FF text.
		/// </summary>
		protected override void SetTag(AudTonePointRecord point)
		{
			var tag = "";
			if (point.TonePointStatus == PointStatus.NonTestEarOccludedNoResponse)
				tag = string.Format(Tag, SymbolConductionTypes.FF.ToString() + "_NR_Colored");
			else if (point.TonePointStatus == PointStatus.NonTestEarOccluded)
				tag = string.Format(Tag, SymbolConductionTypes.FF.ToString() + "_Colored");
			else if (point.TonePointStatus == PointStatus.NoResponse)
				tag = string.Format(Tag, SymbolConductionTypes.FF.ToString() + "_NR");
			else tag = string.Format(Tag, SymbolConductionTypes.FF.ToString());

			point.Tag = tag;
		}

		/// <summary>
		/// Passes masking, bilateral logic, status and UseBlackSFWithLetter, and recomputes only
		/// the Condition.EarSide side.
		/// </summary>
		protected override void SetHLImageIndex(AudTonePointRecord point)
		{
			if (Condition.EarSide == EarSide.Left)
				LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetFFImageIndex(Condition.EarSide, Condition.Masked,
					Condition.ApplyBilateralLogic, point.TonePointStatus, UseBlackSFWithLetter);
			else
				RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetFFImageIndex(Condition.EarSide, Condition.Masked,
					Condition.ApplyBilateralLogic, point.TonePointStatus, UseBlackSFWithLetter);
			point.LeftImageIndex = LeftImageIndex;
			point.RightImageIndex = RightImageIndex;
		}

		protected override void SetLineToBlackColor(AudTonePointRecord point)
		{
			// The masked-speaker symbol counts only when a symbol set is loaded and the condition
			// is masked.
			var useblackLetteredLine = SymbolImages.SymbolSet != null && Condition.Masked && SymbolImages.SymbolSet.HasBlackMaskedSpeakerSymbol;
			
			// && binds tighter than ||, so the line is black if bilateral, or unmasked with Normal
			// or NoResponse, or in the masked black-symbol case. For example, a masked
			// non-bilateral point whose set lacks that symbol is not black, and neither is an
			// unmasked NonTestEarOccluded point.
			point.IsBlackLine = Condition.ApplyBilateralLogic ||
				!Condition.Masked && (point.TonePointStatus == PointStatus.NoResponse || point.TonePointStatus == PointStatus.Normal) || useblackLetteredLine;
		}

		/// <summary>
		/// The rebuild uses useSF true, like the aided factory.
		/// </summary>
		public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
		{
			AudPoint = new FFRecord(this);
			SetTag(AudPoint.TonePoint);
			SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, true);

			SetLineToDashedLine(AudPoint.TonePoint);
			SetLineToBlackColor(AudPoint.TonePoint);

			return AudPoint;
		}
	}
}
