/*
 * Factory for air-conduction earphone points. It builds PhoneRecord objects, tags them with Phone
 * variants and picks symbols from GetACImageIndex. HFPhoneRecordFactory and
 * InsertPhoneRecordFactory inherit this symbol step and replace the tag and record type. Lines
 * follow the base rules: dashed only for the Australia set on the left ear, and never black.
 */
namespace EvnoVik.TestData.PureTone
{
	public class PhoneRecordFactory : AudLogicRecordFactory
	{
		public PhoneRecordFactory(int index, AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
			int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus)
			: base(index, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel,
				maskingTransducerGuid, maskingEarSide, ptStatus)
		{ }

		public PhoneRecordFactory(AudTonePointRecord rd, AudMeasConditionsRecord cond, AudTestType measurementType,
			int stimFreq, int stimLevel, string stimTransducerGuid, int maskingFreq, int maskingLevel, string maskingTransducerGuid,
			EarSide maskingEarSide, PointStatus ptStatus)
			: base(rd, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel, maskingTransducerGuid,
			maskingEarSide, ptStatus)
		{ }

		public override AudLogicRecord CreateAudLogicRecord()
		{
			AudPoint = new PhoneRecord(this);
			return AudPoint;
		}

		/// <summary>
		/// A vibrotactile point is tagged _VT even when it is also NoResponse. All other statuses
		/// fall through to the bare Phone text.
		/// </summary>
		protected override void SetTag(AudTonePointRecord point)
		{
			var tag = "";

			if (point.VibroTactile)
				tag = string.Format(Tag, SymbolConductionTypes.Phone.ToString() + "_VT");
			else if (point.TonePointStatus == PointStatus.NoResponse)
				tag = string.Format(Tag, SymbolConductionTypes.Phone.ToString() + "_NR");
			else tag = string.Format(Tag, SymbolConductionTypes.Phone.ToString());

			point.Tag = tag;
		}

		/// <summary>
		/// The third argument to GetACImageIndex is always false here. Only the Condition.EarSide
		/// side is recomputed, from the masked, no-response and vibrotactile flags, before both
		/// sides are copied to the point.
		/// </summary>
		protected override void SetHLImageIndex(AudTonePointRecord point)
		{
			if (Condition.EarSide == EarSide.Left)
				LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetACImageIndex(Condition.EarSide, Condition.Masked, false, point.TonePointStatus == PointStatus.NoResponse,
					point.VibroTactile);
			else
				RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetACImageIndex(Condition.EarSide, Condition.Masked, false, point.TonePointStatus == PointStatus.NoResponse,
					point.VibroTactile);
			point.LeftImageIndex = LeftImageIndex;
			point.RightImageIndex = RightImageIndex;
		}

		/// <summary>
		/// The symbol path is chosen by the condition's TestType, with useSF false and no masking
		/// step.
		/// </summary>
		public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
		{

			AudPoint = new PhoneRecord(this);
			SetTag(AudPoint.TonePoint);
			SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, false);

			SetLineToDashedLine(AudPoint.TonePoint);
			SetLineToBlackColor(AudPoint.TonePoint);

			return AudPoint;
		}
	}
}
