using System;

using Dorrivo;

namespace EvnoVik.TestData.PureTone
{
    /// <summary>
    /// Class that contains all of the values needed for AudMeasConditions
    /// </summary>
    public class AudMeasConditionsRecordInfo
    {
        /// <summary>
        /// getter/setter for the ear side
        /// </summary>
        public EarSide EarSide { get; set; }

        /// <summary>
        /// getter/setter for the Stim channel output signal type
        /// </summary>
        public SignalTypeDevice StimSignalType { get; set; }

        /// <summary>
        /// getter/setter for the stimulus signal stimPresentationType
        /// </summary>
        public SignalPresentationType StimPresentationType { get; set; }

        /// <summary>
        /// getter/setter for the stimulus signaloutputtype
        /// </summary>
        public SignalOutputTypeDevice StimOutputType { get; set; }

        /// <summary>
        /// getter/setter for the Mask Chan SignalType
        /// </summary>
        public SignalTypeDevice MaskSignalType { get; set; }

        /// <summary>
        /// getter/setter for the Mask Chan Presentation Type
        /// </summary>
        public SignalPresentationType MaskPresentationType { get; set; }

        /// <summary>
        /// getter/setter for the Mask Output Type
        /// </summary>
        public SignalOutputTypeDevice MaskOutputType { get; set; } = SignalOutputTypeDevice.NoSignalOutput;

        /// <summary>
        /// getter/setter for the hearing condition
        /// </summary>
        public HearingConditionDevice HearingCondition { get; set; }

        /// <summary>
        /// getter/setter for the dual channel stim
        /// </summary>
        public Boolean DualChannelstim { get; set; }

        /// <summary>
        /// verifies whether the bilateral point logic is set for the specified testType
        /// </summary>
        /// <param name="testType">type of test</param>
        /// <returns>Returns whether the bilateral point logic is set for the specified testType</returns>
        public bool ApplyBilateralLogic(AudTestType testType)
        {
            // Both conditions are required: a dual-channel stimulus and a tone-type primary
            // signal. If either is missing, the result is false whatever the test type.
            if (DualChannelstim && SignalTypeExtention.IsCertainTonePrimarySignal(StimSignalType))
            {
                // Threshold tests count only when the output is free field, while MCL, UCL and
                // Tinn tests count with any output. For example, a dual-channel tone Threshold
                // test through headphones returns false.
                if ((testType == AudTestType.Threshold &&
                      StimOutputType == SignalOutputTypeDevice.FreeField) ||
                    (testType == AudTestType.MCL || testType == AudTestType.UCL ||
                     testType == AudTestType.Tinn))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Getter of whether the measurement is masked.
        /// </summary>
        public Boolean Masked { get { return (MaskOutputType != SignalOutputTypeDevice.NoSignalOutput && !(MaskOutputType == StimOutputType)); } }
    }
}
