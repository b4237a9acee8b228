/*
 * One custom-serializable measured entry: ear side, a group ID string, total SNR, SNR-50,
 * intensity HL, transducer type and word list.
 */
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IBkbMeasured : ICustomSerializable
    {
        Ear EarSide { get; }
        string GroupID { get; }
        SignalToNoiseRatio TotalSNR { get; }
        SignalToNoiseRatio Snr50 { get;  }
        Decibel IntensityHl { get; }
        string TransducerType { get; }
        string WordList { get; }
    }
}
