/*
 * A frequency reduced to a single read-only double value.
 */
namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IFrequency
    {
        double Value { get; }
    }
}
