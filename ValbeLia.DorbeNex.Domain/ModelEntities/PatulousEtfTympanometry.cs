using System.Collections.Generic;

using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Util;
using ValbeLia.DorbeNex.Domain.Model;

namespace ValbeLia.DorbeNex.Domain.ModelEntities
{
    /// <summary>
    /// Concrete class that defines a Patulous ETF Tympanometry test.
    /// </summary>
    public class PatulousEtfTympanometry : Tympanometry, IPatulousEtfTympanometry {

        /// <summary>
        /// Copy constructor creates a new object by copying the values of the passed <paramref name="other"/>.
        /// </summary>
        /// <param name="other">The <see cref="PatulousEtfTympanometry"/> to copy.</param>
        public PatulousEtfTympanometry(PatulousEtfTympanometry other) : base(other) {
            // The argument is checked before the base class copy runs, so a null other fails in
            // the base constructor first.
            CtorHelper(new DelegateValueChooser<PatulousEtfTympanometry>(other.VerifyMandatoryArgument("other")));
        }

        private void CtorHelper(IValueChooser<PatulousEtfTympanometry> initialTympanometryValueChooser) {

        }
        /// <summary>
        /// Clones the <see cref="PatulousEtfTympanometry"/> object while still maintaining its polymorphic type.
        /// </summary>
        /// <returns>The clone.</returns>
        public override ITest Clone() {
            // Cloning through the copy constructor keeps the runtime type as
            // PatulousEtfTympanometry.
            return new PatulousEtfTympanometry(this);
        }

        public override string TestDescription { get; }

        public override bool IsEmpty { get; }

        public OnOff AutoSequence { get; set; }
        public Stimulus Stimulus { get; set; }
        public StimulusEarStatus StimulusEarStatus { get; set; }
        public Millisecond OnDuration { get; set; }
        public Millisecond OffDuration { get; set; }
        public double ClickRate { get; set; }
        /// <summary>
        /// Traces and XyPairs have no setter and no initializer here, so they stay null unless the
        /// base class sets them.
        /// </summary>
        public IEnumerable<Trace> Traces { get; }

        public IEnumerable<XyPair> XyPairs { get; }

        public bool Marked { get; set; }

        public ReflexTypes ReflexType {get; set; }

        public ReflexTestResults ReflexResult {get; set; }
    }
}
