/*
 * Factory for mastoid bone-conduction points. It builds BoneMastoidRecord objects, tags them with
 * BC or BCUnassgined variants and picks symbols through GetBCImageIndex, which also distinguishes
 * unassigned points. Its lines are always dashed, and BoneForeheadRecordFactory inherits that
 * rule.
 */
namespace EvnoVik.TestData.PureTone
{
	public class BoneMastoidRecordFactory : AudLogicRecordFactory
	{
		public BoneMastoidRecordFactory(int index, AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
			int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus)
			: base(index, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel,
				maskingTransducerGuid, maskingEarSide, ptStatus)
		{ }

		public BoneMastoidRecordFactory(AudTonePointRecord rd, AudMeasConditionsRecord cond, AudTestType measurementType,
			int stimFreq, int stimLevel, string stimTransducerGuid, int maskingFreq, int maskingLevel, string maskingTransducerGuid,
			EarSide maskingEarSide, PointStatus ptStatus)
			: base(rd, cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel, maskingTransducerGuid,
			maskingEarSide, ptStatus)
		{ }

		public override AudLogicRecord CreateAudLogicRecord()
		{
			AudPoint = new BoneMastoidRecord(this);
			return AudPoint;
		}

		/// <summary>
		/// With VibroTactile set, only Normal and Unassigned produce a tag, and any other status
		/// leaves the tag empty. Without it, NoResponse, Normal and UnassignedNoResponse map to the
		/// BC text plus _NR, the bare BC text, and BCUnassgined_NR. Every remaining status,
		/// Unassigned included, maps to BCUnassgined.
		/// </summary>
		protected override void SetTag(AudTonePointRecord point)
		{
			var tag = "";

			if (point.VibroTactile)
			{
				if (point.TonePointStatus == PointStatus.Normal)
					tag = string.Format(Tag, SymbolConductionTypes.BC.ToString() + "_VT");
				else if (point.TonePointStatus == PointStatus.Unassigned)
					tag = string.Format(Tag, "BCUnassgined" + "_VT");
			}
			else if (point.TonePointStatus == PointStatus.NoResponse)
				tag = string.Format(Tag, SymbolConductionTypes.BC.ToString() + "_NR");
			else if (point.TonePointStatus == PointStatus.Normal)
				tag = string.Format(Tag, SymbolConductionTypes.BC.ToString());
			else if (point.TonePointStatus == PointStatus.UnassignedNoResponse)
				tag = string.Format(Tag, "BCUnassgined" + "_NR");
			else
				tag = string.Format(Tag, "BCUnassgined");

			point.Tag = tag;
		}

		/// <summary>
		/// noResp is read from the matching status family. UnassignedNoResponse makes both flags
		/// true; NoResponse sets only noResp; Unassigned sets only unassigned; Normal sets neither.
		/// </summary>
		protected override void SetHLImageIndex(AudTonePointRecord point)
		{
			bool unassigned = point.TonePointStatus == PointStatus.Unassigned || point.TonePointStatus == PointStatus.UnassignedNoResponse;
			bool noResp = unassigned ? point.TonePointStatus == PointStatus.UnassignedNoResponse : point.TonePointStatus == PointStatus.NoResponse;
			if (Condition.EarSide == EarSide.Left)
				LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetBCImageIndex(Condition.EarSide, Condition.Masked, noResp,
					unassigned, point.VibroTactile);
			else
				RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetBCImageIndex(Condition.EarSide, Condition.Masked, noResp,
					unassigned, point.VibroTactile);
			point.LeftImageIndex = LeftImageIndex;
			point.RightImageIndex = RightImageIndex;
		}

		/// <summary>
		/// Replaces the base Australia left-ear rule: bone points are always dashed, whatever the
		/// symbol set or ear.
		/// </summary>
		protected override void SetLineToDashedLine(AudTonePointRecord point)
		{
			point.IsDashedLine = true;
		}

		/// <summary>
		/// Same rebuild sequence as the base creators: useSF is false and there is no masking step.
		/// </summary>
		public override AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
		{

			AudPoint = new BoneMastoidRecord(this);
			SetTag(AudPoint.TonePoint);
			SetImageIndex(AudPoint.Condition.TestType, AudPoint.TonePoint, false);

			SetLineToDashedLine(AudPoint.TonePoint);
			SetLineToBlackColor(AudPoint.TonePoint);

			return AudPoint;
		}
	}
}
