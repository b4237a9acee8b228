/*
 * Per-ear SNR loss averages in basic, Hfe and HfeLp variants, each read-only and
 * custom-serializable.
 */
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IQuickSinEar : ICustomSerializable
    {
        SignalToNoiseRatio BasicSNRLossAvg { get; }
        SignalToNoiseRatio HfeSNRLossAvg { get; }
        SignalToNoiseRatio HfeLpSNRLossAvg { get; }
    }
}
