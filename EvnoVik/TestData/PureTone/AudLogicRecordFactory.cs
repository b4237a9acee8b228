/*
 * Base factory for pure-tone audiogram points. It holds one point's stimulus and masking settings
 * plus the test condition, and turns them into an AudTonePointRecord. The tag, left/right symbol
 * index and line style on that record are filled in by overridable steps.
 * CreateAudTonePointRecordForAudLogicRecord runs those steps in a fixed order: masking, tag,
 * symbol, dashed line, black line. Conduction-specific subclasses override the tag, symbol and
 * line steps and the two AudLogicRecord creators, which return null here. LeftImageIndex and
 * RightImageIndex are shared state: the symbol steps write one side and then copy both onto the
 * point.
 */
using System;
using System.Collections.Generic;

namespace EvnoVik.TestData.PureTone
{
	public class AudLogicRecordFactory : IAudLogicRecordFactory
	{
		private int stimulusFrequency;		
		private int stimulusLevel;
		private string stimulusTransducerGuid;

		private int maskingFrequency;
		private int maskingLevel;
		private string maskingTransducerGuid;
		private EarSide maskingEarSide;
		private PointStatus pointStatus;

		/// <summary>
		/// Both image indices start as Undefined. The symbol steps later overwrite only the side
		/// matching Condition.EarSide, so the other side keeps its current value.
		/// </summary>
		public AudLogicRecordFactory(AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
			int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus)
		{
			Condition = cond;
			MeasurementType = measurementType;
			stimulusFrequency = stimFreq;
			stimulusLevel = stimLevel;
			stimulusTransducerGuid = stimTransducerGuid;

			maskingFrequency = maskingFreq;
			this.maskingLevel = maskingLevel;
			this.maskingTransducerGuid = maskingTransducerGuid;
			this.maskingEarSide = maskingEarSide;

			pointStatus = ptStatus;

			RightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
			LeftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;
		}

		/// <summary>
		/// Also sets CreationIndex, which ends up in Tag and on every point this factory creates.
		/// </summary>
		public AudLogicRecordFactory(int index, AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
			int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus)
			: this(cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel,
				maskingTransducerGuid, maskingEarSide, ptStatus)
		{
			CreationIndex = index;
		}

		/// <summary>
		/// Wraps an existing tone point. CreationIndex is read from rd, so rd must not be null. The
		/// non-null InnerPoint makes CreateFromXml true.
		/// </summary>
		public AudLogicRecordFactory(AudTonePointRecord rd, AudMeasConditionsRecord cond, AudTestType measurementType,
			int stimFreq, int stimLevel, string stimTransducerGuid, int maskingFreq, int maskingLevel, string maskingTransducerGuid,
			EarSide maskingEarSide, PointStatus ptStatus)
			: this(cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel, maskingTransducerGuid,
			maskingEarSide, ptStatus)
		{
			InnerPoint = rd;
			CreationIndex = rd.CreationIndex;
		}



		/// <summary>
		/// Holds the last record built by a subclass creator and is replaced on each call.
		/// </summary>
		protected AudLogicRecord AudPoint
		{
			get;
			set;
		}

		/// <summary>
		/// Donot edit this string - it is used to create the actual tag
		/// </summary>
		public string Tag
		{
			// Bilateral takes precedence over masked. The {0} is kept literally for the
			// string.Format in each subclass's SetTag, while CreationIndex is already formatted
			// in. For example, a masked, non-bilateral condition with CreationIndex 3 gives
			// "<type>_<ear>_Masked_{0}_3", and the subclass then replaces {0} with its conduction
			// text.
			get
			{
				if (Condition.ApplyBilateralLogic)
					return MeasurementType.ToString() + "_" + Condition.EarSide.ToString() + "_Bilateral_{0}_" + string.Format("{0}", CreationIndex);
				else if (Condition.Masked)
					return MeasurementType.ToString() + "_" + Condition.EarSide.ToString() + "_Masked_{0}_" + string.Format("{0}", CreationIndex);
				return MeasurementType.ToString() + "_" + Condition.EarSide.ToString() + "_{0}_" + string.Format("{0}", CreationIndex);
			}
		}
		public SymbolImages.TEST_SYMBOL_RightEar RightImageIndex
		{
			get;
			set;
		}
		public SymbolImages.TEST_SYMBOL_LeftEar LeftImageIndex
		{
			get;
			set;
		}
		public int CreationIndex
		{
			get;
			set;
		}

		public AudTestType MeasurementType
		{
			get;
			set;
		}

		public bool Vibrotactile
		{
			get;
			set;
		}

		public bool UseBlackSFWithLetter
		{
			get;
			set;
		}
		public AudMeasConditionsRecord Condition
		{
			get;
			set;
		}

		/// <summary>
		/// True only while InnerPoint is set: after the rd constructor and until
		/// CreateAudTonePointRecordForAudLogicRecord clears it.
		/// </summary>
		public bool CreateFromXml
		{
			get
			{
				return InnerPoint != null;
			}
		}
		public AudTonePointRecord InnerPoint
		{
			get;
			set;
		}

		public virtual KeyValuePair<string, string> MaskTransducerGuidPair
		{
			get;
			set;
		}

		public virtual KeyValuePair<string, string> StimTransducerGuidPair
		{
			get;
			set;
		}

		#region IAudLogicRecordFactory Members

		public virtual AudLogicRecord CreateAudLogicRecord()
		{
			return null;
		}

		public virtual AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
		{
			return null;
		}

		public virtual AudTonePointRecord CreateAudTonePointRecordForAudLogicRecord(bool useSF)
		{
			AudTonePointRecord point = new AudTonePointRecord
			{
				CreateDate = DateTime.Now,
				AudMeasConditionGUID = Condition.GUID,
				CreationIndex = CreationIndex,
				StimulusFrequency = stimulusFrequency,
				StimulusLevel = stimulusLevel,
				TonePointStatus = pointStatus,
				TransducerGuid = stimulusTransducerGuid,
				VibroTactile = Vibrotactile,
				VibroTactileSpecified = Vibrotactile,
				LeftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined,
				RightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined,
			};

			// The steps below read VibroTactile and TonePointStatus from the point, so they must
			// run after the initializer above.
			ApplyMaskingToPoint(point);

			SetTag(point);

			// useSF reaches only SetImageIndexForNonHTL, where the MCL, UCL and Tinn branches use
			// it.
			SetImageIndex(MeasurementType, point, useSF);

			SetLineToDashedLine(point);

			SetLineToBlackColor(point);

			// Clearing InnerPoint makes CreateFromXml report false for any later use of this
			// factory.
			InnerPoint = null;

			return point;
		}

		/// <summary>
		/// Masking is copied only when the condition has a masking signal type. The point's masking
		/// frequency is set equal to its stimulus frequency.
		/// </summary>
		protected virtual void ApplyMaskingToPoint(AudTonePointRecord point)
		{
			if (AudMeasConditionsRecord.HasMaskingSignalType(Condition))
			{
				point.MaskingFrequency = point.StimulusFrequency;
				point.MaskingLevel = maskingLevel;
				point.MaskingTransducerGuid = maskingTransducerGuid;
				point.MaskingEarSide = maskingEarSide;
			}
		}

		protected virtual void SetVibroTactile(AudTonePointRecord point)
		{ }

		protected virtual void SetTag(AudTonePointRecord point)
		{ }

		/// <summary>
		/// Hughson-Westlake points go to the subclass's SetHLImageIndex; every other test type goes
		/// to SetImageIndexForNonHTL.
		/// </summary>
		protected void SetImageIndex(AudTestType measurementType, AudTonePointRecord point, bool useSF)
		{
			switch (measurementType)
			{
				case AudTestType.HughsonWestlake:
					SetHLImageIndex(point);
					break;
				default:
					SetImageIndexForNonHTL(point, useSF);
					break;
			}
		}

		protected virtual void SetHLImageIndex(AudTonePointRecord point)
		{
		}

		/// <summary>
		/// Switches on the MeasurementType property, not on an argument. Each handled type
		/// recomputes only the Condition.EarSide index. Weber is set only for a right-ear
		/// condition, and unlisted types change neither index. Both properties are then copied to
		/// the point.
		/// </summary>
		protected virtual void SetImageIndexForNonHTL(AudTonePointRecord point, bool useSF)
		{
			switch (MeasurementType)
			{
				case AudTestType.MCL:
					if (Condition.EarSide == EarSide.Left)
						LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetMclImageIndex(Condition.EarSide, Condition.ApplyBilateralLogic, useSF,
							point.TonePointStatus, UseBlackSFWithLetter);
					else
						RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetMclImageIndex(Condition.EarSide, Condition.ApplyBilateralLogic, useSF,
							point.TonePointStatus, UseBlackSFWithLetter);
					break;
				case AudTestType.UCL:
					if (Condition.EarSide == EarSide.Left)
						LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetUclImageIndex(Condition.EarSide, Condition.ApplyBilateralLogic, useSF,
							point.TonePointStatus, UseBlackSFWithLetter);
					else
						RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetUclImageIndex(Condition.EarSide, Condition.ApplyBilateralLogic, useSF,
							point.TonePointStatus, UseBlackSFWithLetter);
					break;
				case AudTestType.Tinn:
					if (Condition.EarSide == EarSide.Left)
						LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetTinnImageIndex(Condition.EarSide, Condition.ApplyBilateralLogic, useSF,
							point.TonePointStatus, UseBlackSFWithLetter);
					else
						RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetTinnImageIndex(Condition.EarSide, Condition.ApplyBilateralLogic, useSF,
							point.TonePointStatus, UseBlackSFWithLetter);
					break;
				case AudTestType.Ten: // donot do SW conversions here
					// Ten uses only the ear and whether the point is NoResponse; useSF and
					// UseBlackSFWithLetter are not passed.
					if (Condition.EarSide == EarSide.Left)
						LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetTenImageIndex(Condition.EarSide, point.TonePointStatus == PointStatus.NoResponse);
					else
						RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetTenImageIndex(Condition.EarSide, point.TonePointStatus == PointStatus.NoResponse);
					break;
				case AudTestType.Weber:
					if (Condition.EarSide == EarSide.Right)
						RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetWeberImageIndex(Condition.EarSide, point.TonePointStatus);
					break;
			}
			point.LeftImageIndex = LeftImageIndex;
			point.RightImageIndex = RightImageIndex;
		}

		/// <summary>
		/// Dashed only when a symbol set is loaded, it is the Australia set and the condition is
		/// for the left ear. With no symbol set the line is solid.
		/// </summary>
		protected virtual void SetLineToDashedLine(AudTonePointRecord point)
		{
			//1632: SW conversion should be used in addition to the A/V rule. At the end of the day, 
			//"Black Style" lines and Dashed lines should NEVER be used together.
			//Therefore, AV rule should not be used with symbol mapping file.
			point.IsDashedLine = SymbolImages.SymbolSet != null && SymbolImages.SymbolSet.IsAustraliaSet && Condition.EarSide == EarSide.Left;
		}

		/// <summary>
		/// Base points never use the black line; FFRecordFactory overrides this step.
		/// </summary>
		protected virtual void SetLineToBlackColor(AudTonePointRecord point)
		{
			point.IsBlackLine = false;
		}
		#endregion
	}
}
