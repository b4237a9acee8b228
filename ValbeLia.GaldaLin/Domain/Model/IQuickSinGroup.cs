/*
 * Named group with its calculated values only, without the per-ear results that IBkbGroup has.
 */
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IQuickSinGroup : ICustomSerializable
    {
        string GroupName { get; }
        QuickSinCalculated CalculatedValues { get; }
    }
}
