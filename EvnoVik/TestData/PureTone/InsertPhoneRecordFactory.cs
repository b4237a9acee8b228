/*
 * Factory for insert-earphone points. It builds InsertPhoneRecord objects and tags them with the
 * InsertPhone conduction type. Symbol selection through GetACImageIndex comes from
 * PhoneRecordFactory, and the line rules come from the base class.
 */
namespace EvnoVik.TestData.PureTone
{
	public class InsertPhoneRecordFactory : PhoneRecordFactory
	{
		public InsertPhoneRecordFactory(int index, AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
			int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus)
			: base(index, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel,
				maskingTransducerGuid, maskingEarSide, ptStatus)
		{ }

		public InsertPhoneRecordFactory(AudTonePointRecord rd, AudMeasConditionsRecord cond, AudTestType measurementType,
			int stimFreq, int stimLevel, string stimTransducerGuid, int maskingFreq, int maskingLevel, string maskingTransducerGuid,
			EarSide maskingEarSide, PointStatus ptStatus)
			: base(rd, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel, maskingTransducerGuid,
			maskingEarSide, ptStatus)
		{ }

		public override AudLogicRecord CreateAudLogicRecord()
		{
			AudPoint = new InsertPhoneRecord(this);
			return AudPoint;
		}

		/// <summary>
		/// VibroTactile takes precedence over NoResponse; every other status gets the bare
		/// InsertPhone text.
		/// </summary>
		protected override void SetTag(AudTonePointRecord point)
		{
			var tag = "";

			if (point.VibroTactile)
				tag = string.Format(Tag, SymbolConductionTypes.InsertPhone.ToString() + "_VT");
			else if (point.TonePointStatus == PointStatus.NoResponse)
				tag = string.Format(Tag, SymbolConductionTypes.InsertPhone.ToString() + "_NR");
			else tag = string.Format(Tag, SymbolConductionTypes.InsertPhone.ToString());

			point.Tag = tag;
		}

		/// <summary>
		/// Rebuilds from an existing point: the tag, symbol (useSF false) and line steps run on the
		/// new record's TonePoint. Masking is not reapplied.
		/// </summary>
		public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
		{

			AudPoint = new InsertPhoneRecord(this);
			SetTag(AudPoint.TonePoint);
			SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, false);

			SetLineToDashedLine(AudPoint.TonePoint);
			SetLineToBlackColor(AudPoint.TonePoint);

			return AudPoint;
		}
	}
}
