/*
 * Read-only audiometry test record exposing the originating audiometer type, an emptiness flag and
 * its test type.
 */
using ValbeLia.ObdeVo.Domain.Model;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    /// Audiometry related tests.
    /// </summary>
    public interface IAudiometry : ITest, IKind
    {
        AudiometerType OriginatingAudiometer { get; }

        bool IsEmpty { get; }

        TestType TestType { get; }
    }
}
