/*
 * Read-only signal-to-noise-ratio loss averages for the right, left and both ears,
 * custom-serializable.
 */
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IBkbCalculated : ICustomSerializable
    {
        SignalToNoiseRatio RightSnrLossAverage { get; }
        SignalToNoiseRatio LeftSnrLossAverage { get; }
        SignalToNoiseRatio BothSnrLossAverage { get; }
    }
}
