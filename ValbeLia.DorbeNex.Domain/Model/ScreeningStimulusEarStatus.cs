/*
 * Lists the ways the stimulus ear can be used during screening: Off, ipsilateral, contralateral,
 * or both. The constructor is private, so these four static instances are the only values, and Off
 * is registered as the default.
 */
namespace ValbeLia.DorbeNex.Domain.Model
{
    using ValbeLia.ObdeVo.Framework;
    using ValbeLia.DorbeNex.Properties;

    public class ScreeningStimulusEarStatus : Enumeration<ScreeningStimulusEarStatus>
    {
        public static readonly ScreeningStimulusEarStatus Off = new ScreeningStimulusEarStatus(
            "Off",
            Resources.OffPhrase);

        public static readonly ScreeningStimulusEarStatus Ipsilateral = new ScreeningStimulusEarStatus(
            "Ipsilateral",
            Resources.Ipsilateral);

        public static readonly ScreeningStimulusEarStatus Contralateral = new ScreeningStimulusEarStatus(
            "Contralateral",
            Resources.ContralateralPhrase);

        public static readonly ScreeningStimulusEarStatus IpsiAndContralateral = new ScreeningStimulusEarStatus(
            "IpsilateralAndContralatera",
            Resources.IpsiAndContralateralPhrase);

        /// <summary>
        /// Static field initializers have already run here, so Off exists when it is assigned. New
        /// instances must be created before the default is registered.
        /// </summary>
        static ScreeningStimulusEarStatus()
        {
            // if extending this class
            // new up statics here

            // then register a valid default
            DefaultValue = Off;
        }

        /// <summary>
        /// Private, so no instances exist beyond the static fields above.
        /// </summary>
        private ScreeningStimulusEarStatus(string moniker, string linguaFrana) : base(moniker, linguaFrana)
        {
            // nothing
        }
    }
}
