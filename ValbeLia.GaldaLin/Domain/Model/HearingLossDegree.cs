/*
 * Defines a closed set of seven hearing-loss degrees from Normal to Profound, each pairing a fixed
 * name with a text read from the project's resources, and makes Normal the default.
 */
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public class HearingLossDegree : Enumeration<HearingLossDegree>
    {
        static HearingLossDegree()
        {
            // Static field initializers run before this body, so Normal is already assigned when
            // it becomes the default.
            DefaultValue = Normal;
        }

        /// <summary>
        /// Private, so the seven fields below are the only instances this code creates.
        /// </summary>
        private HearingLossDegree(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        public static readonly HearingLossDegree Normal = new HearingLossDegree("Normal", Properties.Resources.NormalPhrase);
        public static readonly HearingLossDegree Slight = new HearingLossDegree("Slight", Properties.Resources.SlightPhrase);
        public static readonly HearingLossDegree Mild = new HearingLossDegree("Mild", Properties.Resources.MildPhrase);
        public static readonly HearingLossDegree Moderate = new HearingLossDegree("Moderate", Properties.Resources.ModeratePhrase);
        public static readonly HearingLossDegree ModeratelySevere = new HearingLossDegree("ModeratelySevere", Properties.Resources.ModeratelySeverePhrase);
        public static readonly HearingLossDegree Severe = new HearingLossDegree("Severe", Properties.Resources.SeverePhrase);
        public static readonly HearingLossDegree Profound = new HearingLossDegree("Profound", Properties.Resources.ProfoundPhrase);
    }
}
