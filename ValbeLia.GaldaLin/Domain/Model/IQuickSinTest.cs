/*
 * Measured entries plus two result groups, as concrete entity types; unlike IBkbTest, there is no
 * age group.
 */
using ValbeLia.GaldaLin.Domain.ModelEntities;
using System.Collections.Generic;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IQuickSinTest
    {
        IEnumerable<QuickSinMeasured> Measured { get; }
        QuickSinGroup Group1 { get; }
        QuickSinGroup Group2 { get; }
    }
}
