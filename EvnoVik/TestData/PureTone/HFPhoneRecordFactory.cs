/*
 * Factory for high-frequency earphone points. It builds HFPhoneRecord objects and tags them with
 * the HFPhone conduction type. Symbol selection through GetACImageIndex comes from
 * PhoneRecordFactory, and the line rules come from the base class.
 */
namespace EvnoVik.TestData.PureTone
{
	public class HFPhoneRecordFactory : PhoneRecordFactory
	{
		public HFPhoneRecordFactory(int index, AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
			int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus)
			: base(index, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel,
				maskingTransducerGuid, maskingEarSide, ptStatus)
		{ }

		public HFPhoneRecordFactory(AudTonePointRecord rd, AudMeasConditionsRecord cond, AudTestType measurementType,
			int stimFreq, int stimLevel, string stimTransducerGuid, int maskingFreq, int maskingLevel, string maskingTransducerGuid,
			EarSide maskingEarSide, PointStatus ptStatus)
			: base(rd, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel, maskingTransducerGuid,
			maskingEarSide, ptStatus)
		{ }

		public override AudLogicRecord CreateAudLogicRecord()
		{
			AudPoint = new HFPhoneRecord(this);
			return AudPoint;
		}

		/// <summary>
		/// VibroTactile takes precedence over NoResponse; every other status gets the bare HFPhone
		/// text.
		/// </summary>
		protected override void SetTag(AudTonePointRecord point)
		{
			var tag = "";

			if (point.VibroTactile)
				tag = string.Format(Tag, SymbolConductionTypes.HFPhone.ToString() + "_VT");
			else if (point.TonePointStatus == PointStatus.NoResponse)
				tag = string.Format(Tag, SymbolConductionTypes.HFPhone.ToString() + "_NR");
			else tag = string.Format(Tag, SymbolConductionTypes.HFPhone.ToString());

			point.Tag = tag;
		}

		/// <summary>
		/// Rebuilds from an existing point: the tag, symbol (useSF false) and line steps run on the
		/// new record's TonePoint. Masking is not reapplied.
		/// </summary>
		public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
		{

			AudPoint = new HFPhoneRecord(this);
			SetTag(AudPoint.TonePoint);
			SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, false);

			SetLineToDashedLine(AudPoint.TonePoint);
			SetLineToBlackColor(AudPoint.TonePoint);

			return AudPoint;
		}
	}
}
