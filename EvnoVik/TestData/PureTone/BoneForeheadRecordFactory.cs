/*
 * Factory for forehead bone-conduction points. It builds BoneForeheadRecord objects, tags them
 * with the BCForehead conduction type and picks symbols through GetBCForeheadImageIndex. It
 * inherits BoneMastoidRecordFactory's rule that lines are always dashed.
 */
namespace EvnoVik.TestData.PureTone
{
	public class BoneForeheadRecordFactory : BoneMastoidRecordFactory
	{
		public BoneForeheadRecordFactory(int index, AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
			int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus)
			: base(index, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel,
				maskingTransducerGuid, maskingEarSide, ptStatus)
		{ }

		public BoneForeheadRecordFactory(AudTonePointRecord rd, AudMeasConditionsRecord cond, AudTestType measurementType,
			int stimFreq, int stimLevel, string stimTransducerGuid, int maskingFreq, int maskingLevel, string maskingTransducerGuid,
			EarSide maskingEarSide, PointStatus ptStatus)
			: base(rd, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel, maskingTransducerGuid,
			maskingEarSide, ptStatus)
		{ }

		public override AudLogicRecord CreateAudLogicRecord()
		{
			AudPoint = new BoneForeheadRecord(this);
			return AudPoint;
		}

		/// <summary>
		/// VibroTactile is checked before NoResponse, so a vibrotactile no-response point gets the
		/// _VT suffix. Every other status gets the bare BCForehead text.
		/// </summary>
		protected override void SetTag(AudTonePointRecord point)
		{
			var tag = "";

			if (point.VibroTactile)
				tag = string.Format(Tag, SymbolConductionTypes.BCForehead.ToString() + "_VT");
			else if (point.TonePointStatus == PointStatus.NoResponse)
				tag = string.Format(Tag, SymbolConductionTypes.BCForehead.ToString() + "_NR");
			else tag = string.Format(Tag, SymbolConductionTypes.BCForehead.ToString());

			point.Tag = tag;
		}

		/// <summary>
		/// Only the Condition.EarSide side is recomputed, from the masked, no-response and
		/// vibrotactile flags. Both sides are then copied to the point.
		/// </summary>
		protected override void SetHLImageIndex(AudTonePointRecord point)
		{
			if (Condition.EarSide == EarSide.Left)
				LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetBCForeheadImageIndex(Condition.EarSide, Condition.Masked,
					point.TonePointStatus == PointStatus.NoResponse, point.VibroTactile);
			else
				RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetBCForeheadImageIndex(Condition.EarSide, Condition.Masked,
					point.TonePointStatus == PointStatus.NoResponse, point.VibroTactile);
			point.LeftImageIndex = LeftImageIndex;
			point.RightImageIndex = RightImageIndex;
		}

		/// <summary>
		/// Forehead points never get a black line.
		/// </summary>
		protected override void SetLineToBlackColor(AudTonePointRecord point)
		{
			point.IsBlackLine = false;
		}

		protected override void SetVibroTactile(AudTonePointRecord point)
		{
		}

		/// <summary>
		/// Rebuilds a record from an existing point. The tag, symbol and line steps run on the new
		/// record's TonePoint, with the condition's own TestType choosing the symbol path and useSF
		/// set to false. Masking is not reapplied.
		/// </summary>
		public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
		{

			AudPoint = new BoneForeheadRecord(this);
			SetTag(AudPoint.TonePoint);
			SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, false);

			SetLineToDashedLine(AudPoint.TonePoint);
			SetLineToBlackColor(AudPoint.TonePoint);

			return AudPoint;
		}
	}
}
