using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Domain.Model
{
    /// <summary>
    /// A patient's gender. It has no default: an unknown moniker converts to null.
    /// </summary>
    public sealed class Gender : Enumeration<Gender>
    {
        public static readonly Gender Male = new Gender("Male");
        public static readonly Gender Female = new Gender("Female");

        private Gender(string moniker)
            : base(moniker)
        {
        }
    }
}
