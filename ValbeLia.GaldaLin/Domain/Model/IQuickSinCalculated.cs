/*
 * Calculated results holding one QuickSinEar each for the right, both and left ears,
 * custom-serializable.
 */
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IQuickSinCalculated : ICustomSerializable
    {
        QuickSinEar RightEar { get; }
        QuickSinEar BothEars { get; }
        QuickSinEar LeftEar { get; }
    }
}
