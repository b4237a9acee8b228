/*
 * Chooses and builds the concrete IAudLogicRecordFactory for one pure-tone point from a stored
 * measurement condition. The constructor captures the stimulus and masking values, the point
 * status, the condition and the test type once. Both Get methods branch on
 * condition.StimulusSignalOutput, and for free field also on condition.HearingCondition. Each
 * hands the same captured values to the chosen factory's constructor, then sets the Vibrotactile
 * and UseBlackSFWithLetter flags on it. One method starts the factory from an index, the other
 * from an existing AudTonePointRecord, and either returns null when no branch matches.
 */
using System;
using System.Linq;

using Dorrivo;

namespace EvnoVik.TestData.PureTone
{
    /// <summary>
    /// The constructor values are never changed afterwards, so one provider can be asked for
    /// factories many times. Each Get call builds a new factory instance, and nothing is cached
    /// between calls.
    /// </summary>
    public class AudLogicRecordFactoryProvider : IAudLogicRecordFactoryProvider
    {
        #region Fields
        /// <summary>
        /// Stimulus tone values, passed unchanged as the stimFreq, stimLevel and stimTransducerGuid
        /// arguments of every factory constructor, whichever branch is taken.
        /// </summary>
        private int stimulusFrequency;
        private int stimulusLevel;
        private String stimulusTransducerGuid;

        /// <summary>
        /// Masking values, forwarded in the same argument positions to every factory. They take no
        /// part in choosing which factory is built.
        /// </summary>
        private int maskingFrequency;
        private int maskingLevel;
        private String maskingTransducerGuid;
        private EarSide maskingEarSide;

        /// <summary>
        /// Forwarded as the last constructor argument of every factory.
        /// </summary>
        private PointStatus pointStatus;

        /// <summary>
        /// The condition decides which factory is built: its StimulusSignalOutput and
        /// HearingCondition are the only inputs to both branch chains. It is also handed to the
        /// factory. It is read at the start of every Get call, so a null condition throws a
        /// NullReferenceException there.
        /// </summary>
        private AudMeasConditionsRecord condition;
        /// <summary>
        /// Forwarded as the factory's measurement type; it plays no part in selecting the factory.
        /// </summary>
        private AudTestType audTestType;
        #endregion

        #region Constructor
        /// <summary>
        /// Only stores its arguments. Nothing is validated, so a null cond or transducer GUID is
        /// accepted here, and any failure shows up later when a factory is requested or built.
        /// </summary>
        public AudLogicRecordFactoryProvider(int stimFreq,
                                            int stimLevel,
                                            String stimTranGuid,
                                            int maskingFreq,
                                            int maskingLevel,
                                            String maskingTranGuid,
                                            EarSide maskingEarSide,
                                            PointStatus ptStatus,
                                            AudMeasConditionsRecord cond,
                                            AudTestType testType)
        {
            // Fields are assigned one to one from the parameters; no value is converted or
            // defaulted.
            stimulusFrequency = stimFreq;
            stimulusLevel = stimLevel;
            stimulusTransducerGuid = stimTranGuid;

            maskingFrequency = maskingFreq;
            // "this." is required because these parameters share the field names. Without it the
            // parameter would be assigned to itself, and the field would keep its default (0 for
            // the level, the enum's zero value for the ear side).
            this.maskingLevel = maskingLevel;
            maskingTransducerGuid = maskingTranGuid;
            this.maskingEarSide = maskingEarSide;

            // The status is stored as given and reaches the factory unchanged.
            pointStatus = ptStatus;

            condition = cond;

            // The test type is stored last; the order of these assignments has no effect.
            audTestType = testType;
        }

        #endregion

        /// <summary>
        /// Method to get a IAudLogicRecordFactory to create records.
        /// 
        /// Attempts to get the IAudLogicRecordFactory by tone condition, 
        /// which is a conjunction of the following parameters: 
        /// stimulus signal output and hearing condition.
        /// </summary>
        /// <param name="isHFPhone">whether the phone is high frequency</param>
        /// <returns>Returns an IAudLogicRecordFactory</returns>
        public IAudLogicRecordFactory GetCreateAudLogicRecordByToneConditionFactory(int index, Boolean isHFPhone, Boolean vibrotactile,Boolean useBlackSFWithLetter)
        {
            // This starts as null and stays null if no branch below matches, for example when
            // StimulusSignalOutput is NoSignalOutput. The caller then receives null, and neither
            // flag is set.
            IAudLogicRecordFactory audLogicRecordFactory = null;

            // Air conduction is the only output for which isHFPhone is consulted; for every other
            // output the flag is ignored.
            if (condition.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor)
            {
                // A high-frequency phone gets its own factory; any other air-conducted phone falls
                // to PhoneRecordFactory.
                if (isHFPhone)
                {
                    // Index-based constructor form. Every branch passes the same eleven arguments
                    // in the same order; only the concrete factory type differs.
                    audLogicRecordFactory = new HFPhoneRecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide, 
                                                                    pointStatus);
                }
                else
                {
                    // Standard air-conduction phone factory, used whenever isHFPhone is false.
                    audLogicRecordFactory = new PhoneRecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide,
                                                                    pointStatus);
                }
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone)
            {
                // Insert phones are a separate output value, so they get a separate factory even
                // though the arguments are identical.
                audLogicRecordFactory = new InsertPhoneRecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide,
                                                                    pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor)
            {
                // Bone conduction on the mastoid and bone conduction on the forehead are distinct
                // output values, each with its own factory.
                audLogicRecordFactory = new BoneMastoidRecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel,
                                                                    maskingTransducerGuid, maskingEarSide,
                                                                    pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
            {
                // Forehead bone-conduction factory. It uses the same arguments as the mastoid
                // case.
                audLogicRecordFactory = new BoneForeheadRecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide,
                                                                    pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                        condition.HearingCondition == HearingConditionDevice.Aided)
            {
                // Free-field branches also test the hearing condition. Aided, Aided2,
                // CochlearImplant, CochlearImplant2, BA and BA2 each have a dedicated factory, and
                // all of them are checked before the general free-field case.
                audLogicRecordFactory = new FFAidedRecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide, 
                                                                    pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                        condition.HearingCondition == HearingConditionDevice.Aided2)
            {
                // The Aided2 hearing condition gets its own factory, separate from Aided.
                audLogicRecordFactory = new FFAided2RecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide, 
                                                                    pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                        condition.HearingCondition == HearingConditionDevice.CochlearImplant)
            {
                // Cochlear implant free field. This is the only factory here whose image lookup,
                // as shown in its own file, also receives UseBlackSFWithLetter.
                audLogicRecordFactory = new FFCIRecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide, 
                                                                    pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                        condition.HearingCondition == HearingConditionDevice.CochlearImplant2)
            {
                // Worked case: for FreeField with CochlearImplant2, the chain passes the air,
                // insert, both bone, Aided, Aided2 and CochlearImplant tests and stops here,
                // building an FFCI2RecordFactory.
                audLogicRecordFactory = new FFCI2RecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel,
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide,
                                                                    pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                        condition.HearingCondition == HearingConditionDevice.BA)
            {
                // Free field under the BA hearing condition.
                audLogicRecordFactory = new FFBARecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide, 
                                                                    pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                        condition.HearingCondition == HearingConditionDevice.BA2)
            {
                // Free field under the BA2 hearing condition.
                audLogicRecordFactory = new FFBA2RecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide, 
                                                                    pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField)
            {
                // Catch-all for free field with any hearing condition not listed above. It must
                // stay after the specific free-field checks: as an earlier else-if it would match
                // first, and the dedicated factories would never be built.
                audLogicRecordFactory = new FFRecordFactory(index, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid,
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide, 
                                                                    pointStatus);
            }

            // The flags are set on the finished factory rather than passed to a constructor, so
            // they apply the same way whichever branch ran. The null check skips them when nothing
            // matched.
            if (audLogicRecordFactory != null)
            {
                // Taken from the vibrotactile argument here; the record-based method reads it from
                // the record instead.
                audLogicRecordFactory.Vibrotactile = vibrotactile;
                // The same flag for every factory type. Among the factories shown, only the
                // cochlear-implant one reads it when choosing an image.
                audLogicRecordFactory.UseBlackSFWithLetter = useBlackSFWithLetter;
            }

            // Returns either a newly built factory with both flags set, or null.
            return audLogicRecordFactory;
        }

        /// <summary>
        /// Method to get a IAudLogicRecordFactory to create records from AudTonePointRecord.
        /// 
        /// Attempts to get the IAudLogicRecordFactory by tone condition, 
        /// which is a conjunction of the following parameters: 
        /// stimulus signal output and hearing condition.
        /// </summary>
        /// <param name="rd">record data containing the information</param>
        /// <param name="isHfPhone">whether the phone is high frequency</param>
        /// <returns>Returns an IAudLogicRecordFactory</returns>
        public IAudLogicRecordFactory GetCreateAudLogicRecordFromAudTonePointRecordFactory(AudTonePointRecord rd, 
                                                                                        Boolean isHfPhone,
                                                                                        Boolean useBlackSFWithLetter)
        {
            // Uses the same dispatch and argument order as the index-based method, but each
            // factory is constructed from rd, an existing point record, instead of an index.
            IAudLogicRecordFactory audLogicRecordFactory = null;

            // isHfPhone is again consulted only for air conduction.
            if (condition.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor)
            {
                if (isHfPhone)
                {
                    // Record-based high-frequency phone factory; rd takes the place of the index.
                    audLogicRecordFactory = new HFPhoneRecordFactory(rd, condition, audTestType, 
                                                                        stimulusFrequency, stimulusLevel, 
                                                                        stimulusTransducerGuid, 
                                                                        maskingFrequency, maskingLevel, 
                                                                        maskingTransducerGuid, maskingEarSide,
                                                                        pointStatus);
                }
                else
                {
                    // Record-based standard phone factory, used when isHfPhone is false.
                    audLogicRecordFactory = new PhoneRecordFactory(rd, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid, 
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide,
                                                                    pointStatus);
                }
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone)
            {
                // Record-based insert phone factory.
                audLogicRecordFactory = new InsertPhoneRecordFactory(rd, condition, audTestType, 
                                                                        stimulusFrequency, stimulusLevel, 
                                                                        stimulusTransducerGuid, 
                                                                        maskingFrequency, maskingLevel, 
                                                                        maskingTransducerGuid, maskingEarSide,
                                                                        pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor)
            {
                // Record-based mastoid bone-conduction factory. The arguments are the same as in
                // the other branches, only wrapped differently across lines.
                audLogicRecordFactory = new BoneMastoidRecordFactory(rd, condition, audTestType, 
                                                                        stimulusFrequency, stimulusLevel,
                                                                        stimulusTransducerGuid, maskingFrequency, 
                                                                        maskingLevel, maskingTransducerGuid, 
                                                                        maskingEarSide, pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
            {
                // Record-based forehead bone-conduction factory.
                audLogicRecordFactory = new BoneForeheadRecordFactory(rd, condition, audTestType, 
                                                                        stimulusFrequency, stimulusLevel,
                                                                        stimulusTransducerGuid, maskingFrequency, 
                                                                        maskingLevel, maskingTransducerGuid, 
                                                                        maskingEarSide, pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                     condition.HearingCondition == HearingConditionDevice.Aided)
            {
                // Specific free-field hearing conditions are again tested before the general
                // free-field case, in the same order as the index-based method, so both methods
                // choose the same factory type for a given condition.
                audLogicRecordFactory = new FFAidedRecordFactory(rd, condition, audTestType, 
                                                                            stimulusFrequency, stimulusLevel, 
                                                                            stimulusTransducerGuid, 
                                                                            maskingFrequency, maskingLevel, 
                                                                            maskingTransducerGuid, maskingEarSide, 
                                                                            pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && 
                     condition.HearingCondition == HearingConditionDevice.Aided2)
            {
                // Free field under the Aided2 hearing condition.
                audLogicRecordFactory = new FFAided2RecordFactory(rd, condition, audTestType, 
                                                                    stimulusFrequency, stimulusLevel, 
                                                                    stimulusTransducerGuid, 
                                                                    maskingFrequency, maskingLevel, 
                                                                    maskingTransducerGuid, maskingEarSide, 
                                                                    pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && 
                     condition.HearingCondition == HearingConditionDevice.CochlearImplant)
            {
                // Free field with a cochlear implant.
                audLogicRecordFactory = new FFCIRecordFactory(rd, condition, audTestType, 
                                                                stimulusFrequency, stimulusLevel, 
                                                                stimulusTransducerGuid, 
                                                                maskingFrequency, maskingLevel, 
                                                                maskingTransducerGuid, maskingEarSide, 
                                                                pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && 
                     condition.HearingCondition == HearingConditionDevice.CochlearImplant2)
            {
                // Free field under the CochlearImplant2 hearing condition.
                audLogicRecordFactory = new FFCI2RecordFactory(rd, condition, audTestType, 
                                                                stimulusFrequency, stimulusLevel, 
                                                                stimulusTransducerGuid, 
                                                                maskingFrequency, maskingLevel, 
                                                                maskingTransducerGuid, maskingEarSide,
                                                                pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && 
                     condition.HearingCondition == HearingConditionDevice.BA)
            {
                // Free field under the BA hearing condition.
                audLogicRecordFactory = new FFBARecordFactory(rd, condition, audTestType, 
                                                                stimulusFrequency, stimulusLevel, 
                                                                stimulusTransducerGuid, 
                                                                maskingFrequency, maskingLevel, 
                                                                maskingTransducerGuid, maskingEarSide, 
                                                                pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && 
                     condition.HearingCondition == HearingConditionDevice.BA2)
            {
                // Free field under the BA2 hearing condition.
                audLogicRecordFactory = new FFBA2RecordFactory(rd, condition, audTestType, 
                                                                stimulusFrequency, stimulusLevel, 
                                                                stimulusTransducerGuid, 
                                                                maskingFrequency, maskingLevel, 
                                                                maskingTransducerGuid, maskingEarSide, 
                                                                pointStatus);
            }
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField)
            {
                // Fallback for free field with any other hearing condition. It must remain the
                // last free-field test.
                audLogicRecordFactory = new FFRecordFactory(rd, condition, audTestType, 
                                                                stimulusFrequency, stimulusLevel, 
                                                                stimulusTransducerGuid, 
                                                                maskingFrequency, maskingLevel, 
                                                                maskingTransducerGuid, maskingEarSide,
                                                                pointStatus);
            }

            // No flags are set when no factory was chosen, so rd is not touched in that case.
            if (audLogicRecordFactory != null)
            {
                // Vibrotactile comes from rd.VibroTactile rather than from a parameter. rd must
                // therefore be non-null whenever a factory was chosen, or this read throws.
                audLogicRecordFactory.Vibrotactile = rd.VibroTactile;
                // UseBlackSFWithLetter still comes from the caller, not from the record.
                audLogicRecordFactory.UseBlackSFWithLetter = useBlackSFWithLetter;
            }

            // Null if StimulusSignalOutput matched no branch.
            return audLogicRecordFactory;
        }
    }
}
