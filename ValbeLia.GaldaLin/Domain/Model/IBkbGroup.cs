/*
 * Named group bundling calculated averages with left, right and both-ear results, typed as
 * concrete entity classes, not interfaces.
 */
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IBkbGroup : ICustomSerializable
    {
        string GroupName { get; }
        BkbCalculated CalculatedValues { get; } 
        BkbEar LeftEar { get; } 
        BkbEar RightEar { get; } 
        BkbEar BothEars { get; }
    }
}
