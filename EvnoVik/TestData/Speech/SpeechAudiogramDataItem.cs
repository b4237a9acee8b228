/*
 * Wraps one speech test point together with its test and its measurement conditions. At
 * construction it derives a lookup key and a symbol index for drawing the point on the audiogram.
 * The key and the free-field flags depend on output device, masking, ear side, point status and
 * the UseBlackSFWithLetter setting. The symbol index is chosen by test type first, then by output
 * device and hearing condition, through SymbolType. Static comparers order items by date or by
 * stimulus level, as in the sorted lists that GenericSpeechCurveItem keeps.
 */
using System;
using System.Linq;

namespace EvnoVik.TestData.Speech
{
	//Aggregate SpeechData to have one SpeechAudiogramDataItem for each expected point on the audigram
	//Singleton p4 speech tests will retain their ordering, but multi-point tests, including p4 will be ordered from high stimulus level to low
	public class SpeechAudiogramDataItem
	{
        public SpeechAudiogramDataItem(SpeechDataSpeechTest test, SpeechMeasConditionsRecord conditions,
			SpeechPointsRecord speechRecord, bool useBlackSFWithLetter)
        {
            // All three inputs are required because the derived members below dereference them
            // with no further checks.
            if (test == null)
            {
                throw new ArgumentNullException(nameof(test));
            }
            if (conditions == null)
            {
                throw new ArgumentNullException(nameof(conditions));
            }
            if (speechRecord == null)
            {
                throw new ArgumentNullException(nameof(speechRecord));
            }

            SpeechDataSpeechTest = test;
            SpeechMeasConditionsRecord = conditions;
            SpeechTestType = test.TestType;
            SpeechPointsRecord = speechRecord;
            // UseBlackSFWithLetter must be set before the two generators run. IsBlackSF and
            // IsBilateralSF read it inside GenerateLevelTestKey, so moving these calls above this
            // line would build the key with the default false.
            UseBlackSFWithLetter = useBlackSFWithLetter;
            LevelTestKey = GenerateLevelTestKey();
            SymbolIndex = GenerateSymbolForDataPoint(useBlackSFWithLetter);
        }

        public SpeechTestType SpeechTestType { get; }
        public string LevelTestKey { get; }
        /// <summary>
        /// Replaces every occurrence of the current side's name in the key. For example,
        /// SRT_Left_PhoneInsert_Unaided_False becomes SRT_Right_PhoneInsert_Unaided_False. SRS and
        /// WRS keys hold no ear side, so they come back unchanged unless the name appears in
        /// another part.
        /// </summary>
        public string RightBlackLevelTestKey => LevelTestKey.Replace(EarSide.ToString(), EvnoVik.EarSide.Right.ToString());
        public string LeftBlackLevelTestKey => LevelTestKey.Replace(EarSide.ToString(), EvnoVik.EarSide.Left.ToString());
        public string BothBlackLevelTestKey => LevelTestKey.Replace(EarSide.ToString(), EvnoVik.EarSide.Both.ToString());
        public SpeechDataSpeechTest SpeechDataSpeechTest { get; }
        public SpeechMeasConditionsRecord SpeechMeasConditionsRecord { get; }
        public SpeechPointsRecord SpeechPointsRecord { get; }
        public EarSide EarSide => SpeechMeasConditionsRecord.EarSide;
        public int SymbolIndex { get; }
        /// <summary>
        /// True only for unmasked free-field points. With the letter option off, a point whose ear
        /// side has value 0 qualifies whatever its status; otherwise the status must be Normal or
        /// NoResponse.
        /// </summary>
        public bool IsBlackSF => SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                !SpeechMeasConditionsRecord.MaskingSignalTypeSpecified &&
                ((!UseBlackSFWithLetter && (EarSide == 0 || SpeechPointsRecord.SpeechPointStatus == PointStatus.Normal || SpeechPointsRecord.SpeechPointStatus == PointStatus.NoResponse)) ||
                (UseBlackSFWithLetter && (SpeechPointsRecord.SpeechPointStatus == PointStatus.Normal || SpeechPointsRecord.SpeechPointStatus == PointStatus.NoResponse)));
        /// <summary>
        /// Requires the letter option and an unmasked free-field point presented to both ears;
        /// point status is not checked.
        /// </summary>
        public bool IsBilateralSF => UseBlackSFWithLetter &&
                SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                !SpeechMeasConditionsRecord.MaskingSignalTypeSpecified && EarSide == EarSide.Both;
        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        public bool UseBlackSFWithLetter { get; private set; }

        public static int CompareDates(SpeechAudiogramDataItem x, SpeechAudiogramDataItem y)
        {
            // Earlier CreateDate sorts first.
            return DateTime.Compare(x.SpeechPointsRecord.CreateDate, y.SpeechPointsRecord.CreateDate);
        }

        /// <summary>
        /// Descending by stimulus level; at equal levels the higher score comes first. Items equal
        /// in both compare as 0.
        /// </summary>
        public static int CompareStimulusLevelDecreasing(SpeechAudiogramDataItem x, SpeechAudiogramDataItem y)
        {
            if (x.SpeechPointsRecord.StimulusLevel < y.SpeechPointsRecord.StimulusLevel)
            {
                return 1;
            }
            if (x.SpeechPointsRecord.StimulusLevel > y.SpeechPointsRecord.StimulusLevel)
            {
                return -1;
            }
            if (x.SpeechPointsRecord.ScorePercent > y.SpeechPointsRecord.ScorePercent)
            {
                return -1;
            }
            if (x.SpeechPointsRecord.ScorePercent < y.SpeechPointsRecord.ScorePercent)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Ascending by stimulus level, with ties broken by earlier CreateDate. Unlike the
        /// decreasing comparer, it ignores the score.
        /// </summary>
        public static int CompareStimulusLevelIncreasing(SpeechAudiogramDataItem x, SpeechAudiogramDataItem y)
        {
            if (x.SpeechPointsRecord.StimulusLevel < y.SpeechPointsRecord.StimulusLevel)
            {
                return -1;
            }
            if (x.SpeechPointsRecord.StimulusLevel > y.SpeechPointsRecord.StimulusLevel)
            {
                return 1;
            }
            return DateTime.Compare(x.SpeechPointsRecord.CreateDate, y.SpeechPointsRecord.CreateDate);
        }

        private string GenerateLevelTestKey()
        {
            bool isFFOut = SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.FreeField;
            // The _Colored suffix goes only on free-field points. With the letter option on, it
            // marks points that are neither black nor bilateral; with it off, any point that is
            // not black. For example, a masked free-field point fails IsBlackSF, and with the
            // option on it also fails IsBilateralSF, so it gets _Colored.
            string key = ((UseBlackSFWithLetter && isFFOut && !IsBlackSF && !IsBilateralSF) || (!UseBlackSFWithLetter && isFFOut && !IsBlackSF)) ? "_Colored" : string.Empty;
            string stimOutput;

            switch (SpeechTestType)
            {
                case SpeechTestType.SRT:
                    // Air conductor and insert phone map to the same PhoneInsert part, so their
                    // points get the same key; any other output uses its enum name.
                    stimOutput = SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                        SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone ?
                        "PhoneInsert" : $"{SpeechMeasConditionsRecord.StimulusSignalOutput}";
                    // Example: a left-ear, insert-phone, unaided, unmasked point gives
                    // SRT_Left_PhoneInsert_Unaided_False, with no suffix because the output is not
                    // free field.
                    return $"SRT_{EarSide}_{stimOutput}{key}_{SpeechMeasConditionsRecord.HearingCondition}_{SpeechMeasConditionsRecord.MaskingSignalTypeSpecified}";
                case SpeechTestType.MCL:
                    stimOutput = SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                        SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone ?
                        "PhoneInsert" : $"{SpeechMeasConditionsRecord.StimulusSignalOutput}";
                    return $"MCL_{EarSide}_{stimOutput}{key}_{SpeechMeasConditionsRecord.HearingCondition}_{SpeechMeasConditionsRecord.MaskingSignalTypeSpecified}";
                case SpeechTestType.UCL:
                    stimOutput = SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                        SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone ?
                        "PhoneInsert" : $"{SpeechMeasConditionsRecord.StimulusSignalOutput}";
                    return $"UCL_{EarSide}_{stimOutput}{key}_{SpeechMeasConditionsRecord.HearingCondition}_{SpeechMeasConditionsRecord.MaskingSignalTypeSpecified}";
                case SpeechTestType.SRS:
                    // SRS and WRS keys name the point by condition GUID, level and score rather
                    // than by ear and output, so two points of one condition share a key only when
                    // both level and score match.
                    return $"SRS_{SpeechMeasConditionsRecord.GUID}_{SpeechPointsRecord.StimulusLevel}_{SpeechPointsRecord.ScorePercent}{key}";
                case SpeechTestType.WRS:
                    return $"WRS_{SpeechMeasConditionsRecord.GUID}_{SpeechPointsRecord.StimulusLevel}_{SpeechPointsRecord.ScorePercent}{key}";
                default:
                    // Any other test type gets an empty key.
                    return string.Empty;
            }
        }

        private int GenerateSymbolForDataPoint(bool useBlackSFWithLetter)
        {
            bool isFF = SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.FreeField;
            switch (SpeechTestType)
            {
                case SpeechTestType.SRT:
                case SpeechTestType.WRS:
                case SpeechTestType.SRS:
                    // These three test types choose the symbol by output device. MCL and UCL use
                    // their own SymbolType lookups, and any other type gets -1.
                    return GetSymbolForDataPoint(useBlackSFWithLetter);
                case SpeechTestType.MCL:
                    return SymbolType.GetMclImageIndex(EarSide, EarSide == EarSide.Both, isFF, SpeechPointsRecord.SpeechPointStatus, useBlackSFWithLetter);
                case SpeechTestType.UCL:
                    return SymbolType.GetUclImageIndex(EarSide, EarSide == EarSide.Both, isFF, SpeechPointsRecord.SpeechPointStatus, useBlackSFWithLetter);
                default:
                    return -1;
            }
        }

        private int GetSymbolForDataPoint(bool useBlackSFWithLetter)
        {
            var measCondition = SpeechMeasConditionsRecord;
            switch (measCondition.StimulusSignalOutput)
            {
                case SignalOutputTypeDevice.AirConductor:
                case SignalOutputTypeDevice.InsertPhone:
                    // For air and bone conduction, the status reduces to a NoResponse flag, and
                    // masking comes from MaskingSignalOutputSpecified.
                    return SymbolType.GetACImageIndex(EarSide, measCondition.MaskingSignalOutputSpecified, EarSide == EarSide.Both, SpeechPointsRecord.SpeechPointStatus == PointStatus.NoResponse);
                case SignalOutputTypeDevice.BoneConductor:
                    return SymbolType.GetBCImageIndex(EarSide, measCondition.MaskingSignalOutputSpecified, SpeechPointsRecord.SpeechPointStatus == PointStatus.NoResponse, false);
                case SignalOutputTypeDevice.FreeField:
                    switch (measCondition.HearingCondition)
                    {
                        // Only Aided, CochlearImplant and the default branch pass the letter
                        // option. The second-device and BA variants take neither it nor masking.
                        case HearingConditionDevice.Aided:
                            return SymbolType.GetFFAidedImageIndex(EarSide, EarSide == EarSide.Both, SpeechPointsRecord.SpeechPointStatus, useBlackSFWithLetter);
                        case HearingConditionDevice.Aided2:
                            return SymbolType.GetFFAided2ImageIndex(EarSide, EarSide == EarSide.Both, SpeechPointsRecord.SpeechPointStatus);
                        case HearingConditionDevice.CochlearImplant:
                            return SymbolType.GetFFCIImageIndex(EarSide, EarSide == EarSide.Both, SpeechPointsRecord.SpeechPointStatus, useBlackSFWithLetter);
                        case HearingConditionDevice.CochlearImplant2:
                            return SymbolType.GetFFCI2ImageIndex(EarSide, EarSide == EarSide.Both, SpeechPointsRecord.SpeechPointStatus);
                        case HearingConditionDevice.BA:
                            return SymbolType.GetFFBAImageIndex(EarSide, EarSide == EarSide.Both, SpeechPointsRecord.SpeechPointStatus);
                        case HearingConditionDevice.BA2:
                            return SymbolType.GetFFBA2ImageIndex(EarSide, EarSide == EarSide.Both, SpeechPointsRecord.SpeechPointStatus);
                        // Unaided and any unlisted hearing condition share the plain free-field
                        // symbol, the only free-field branch that passes the masking flag.
                        case HearingConditionDevice.Unaided:
                        default:
                            return SymbolType.GetFFImageIndex(EarSide, measCondition.MaskingSignalOutputSpecified, EarSide == EarSide.Both, SpeechPointsRecord.SpeechPointStatus, useBlackSFWithLetter);
                    }
                case SignalOutputTypeDevice.BoneConductorForehead:
                    return SymbolType.GetBCForeheadImageIndex(EarSide, measCondition.MaskingSignalOutputSpecified, SpeechPointsRecord.SpeechPointStatus == PointStatus.NoResponse);
                default:
                    // An unrecognised output gives -1, the same value an unhandled test type gets.
                    return -1;
            }
        }
    }
}
