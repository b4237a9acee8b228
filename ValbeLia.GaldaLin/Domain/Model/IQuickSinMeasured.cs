/*
 * One custom-serializable measured entry with ear side, group ID, total SNR, SNR-50, intensity HL,
 * transducer and word list, like IBkbMeasured but adding a sentence type.
 */
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IQuickSinMeasured : ICustomSerializable
    {
        Ear EarSide { get; }
        string GroupID { get; }
        SignalToNoiseRatio TotalSNR { get; }
        SignalToNoiseRatio Snr50 { get; }
        string SentenceType { get; }
        Decibel IntensityHl { get; }
        string TransducerType { get; }
        string WordList { get; }
    }
}
