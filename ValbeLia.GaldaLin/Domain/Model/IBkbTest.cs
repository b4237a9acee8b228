/*
 * Full test: measured entries, an age group and two result groups, exposed as concrete entity
 * types.
 */
using ValbeLia.GaldaLin.Domain.ModelEntities;
using System.Collections.Generic;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IBkbTest
    {
        IEnumerable<BkbMeasured> Measured { get; }
        AgeGroup AgeGroup { get; }
        BkbGroup Group1 { get; }
        BkbGroup Group2 { get; }
    }
}
