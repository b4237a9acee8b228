/*
 * Lists the four reflex measurement kinds as static instances and registers Threshold as the
 * default.
 */
namespace ValbeLia.DorbeNex.Domain.Model
{
    using ValbeLia.ObdeVo.Framework;

    /// <summary>
    /// Defines the API for a Reflex.
    /// </summary>
    public sealed class ReflexTypes : Enumeration<ReflexTypes>
    {
        public static readonly ReflexTypes Threshold;

        public static readonly ReflexTypes Growth;

        public static readonly ReflexTypes Decay;

        public static readonly ReflexTypes Latency;

        static ReflexTypes()
        {
            // These must be created before DefaultValue is assigned below; otherwise the default
            // would be registered as null.
            Threshold = new ReflexTypes("Threshold");
            Growth = new ReflexTypes("Growth");
            Decay = new ReflexTypes("Decay");
            Latency = new ReflexTypes("Latency");

            DefaultValue = Threshold;
        }

        private ReflexTypes(string moniker) : base(moniker)
        {
            // nothing
        }
    }
}
