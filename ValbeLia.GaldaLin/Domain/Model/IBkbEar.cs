/*
 * Read-only per-ear result: total SNR, SNR-50, intensity HL and the transducer type as text,
 * custom-serializable.
 */
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IBkbEar : ICustomSerializable
    {
        SignalToNoiseRatio TotalSNR { get;  }
        SignalToNoiseRatio Snr50 { get;  }
        Decibel IntensityHL { get;  }
        string TransducerType { get; }
    }
}
