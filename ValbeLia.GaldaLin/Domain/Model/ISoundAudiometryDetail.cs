using ValbeLia.ObdeVo.Domain.Model;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    /// Threshold at one frequency for one ear, with masking-ear threshold, conduction type,
    /// transducer and completion status.
    /// </summary>
    public interface ISoundAudiometryDetail
    {
        CompletionStatus CompletionStatus { get; }
        Hertz Frequency { get; }
        Decibel TestEarThreshold { get; }
        /// <summary>
        /// Threshold of the opposite, masked ear at the same frequency.
        /// </summary>
        Decibel MaskingEarThreshold { get; }
        Ear Ear { get; }
        ConductionType TransmissionMedium { get; }
        TestType TestType { get; }
        string Transducer { get; }

        /// <summary>
        /// Indicates if this response was attained at standard audiometric reference frequency. 
        /// </summary>
        bool IsStandardHzResFreq { get; }
    }
}
