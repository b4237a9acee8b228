using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Framework.Property;
using ValbeLia.ObdeVo.Util;

using ValbeLia.DorbeNex.Domain.Model;
using ValbeLia.DorbeNex.Properties;

namespace ValbeLia.DorbeNex.Domain.ModelEntities {
    /// <summary>
    /// Concrete class defining MultiHz Tympanometry.
    /// </summary>
    public class MultiHzTympanometry : TympanometryMultiHzProperties {

    #region Read-Only Instance Data
        public const String Moniker = "MultiHzTympanometry";

        private const string VersionValue = "1.0";
    #endregion

        #region Instance Data

        private ObservableCollection<MultiHzRawTympanometry> multiHzRawTympanometries;

        private PropertyFactory<MultiHzTympanometry> propertyFactory;
        #endregion

        #region Construction

        /// <summary>
        /// Default construction supports serialization.
        /// </summary>
        /// <remarks>Leave this here for use by deserialization.</remarks>
        public MultiHzTympanometry() {
        }
        /// <summary>
        /// Factory method uses an <see cref="IObjectSource"/> to construct a type safe <see cref="MultiHzTympanometry"/> object from factory serialized data.
        /// </summary>
        /// <returns> The deserialized object.</returns>
        public MultiHzTympanometry(IObjectSource objectSource) : base(objectSource) {
            // The version check runs here, before any property is read, so unreadable data throws
            // before the object is set up.
            var initialValueChooser = CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource"));
            CtorHelper(initialValueChooser);
            // Any paths that read values from objectSource
            // must be done before here.
            initialValueChooser.OnCompletion(this);
            // This must be last of all. It tells the factory to reset its isChanged flag.
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Creates the property store and the raw collection and subscribes to MyPropertyChanged;
        /// Dispose reverses the subscription.
        /// </summary>
        private void CtorHelper(IValueChooser<IDiagnosticTympanometryMultiHz<DiagnosticLine>> initialValueChooser) {
            // Set up propertyFactory to be able to store serializable properties.
            this.propertyFactory = new PropertyFactory<MultiHzTympanometry>(OnPropertyChangedEvent);

            // This local shadows the field and is never stored, so only the field's factory is
            // reset and disposed.
            var propertyFactory = new PropertyFactory<MultiHzTympanometry>(base.OnPropertyChangedEvent);
            

            // Starts empty on every construction path but the default constructor, which leaves it
            // null.
            multiHzRawTympanometries = new ObservableCollection<MultiHzRawTympanometry>();

            MyPropertyChanged += new Action<string>(OnMyPropertyChanged);

        }
        #endregion

        

        
        /// <summary>
        /// One line 'ToString()' description. Satisfies <see cref="ITest"/>
        /// </summary>
        public override string TestDescription {
            get {
                // The phrase is returned as is; no values are formatted into it.
                return string.Format(Resources.MultiHzTestDescriptionPhrase);
            }
        }

        public override bool IsEmpty {
            // A multi-frequency test is never reported as empty, whatever its contents.
            get { return false; }
        }


        public Ear EarSide { get; set; }
        public bool IsComplete { get; set; }
        public Pressure StartPressure { get; set; }
        public PressureRange PressureRange { get; set; }
        public PressureRate PressureRate { get; set; }
        public SuiteClientAge ClientAge { get; set; }
        public List<int> Frequencies { get; set; }
        public ObservableCollection<MultiHzRawTympanometry> MultiHzRawTympanometries {
            get { return multiHzRawTympanometries; }
            set { multiHzRawTympanometries = value; }
        }
        public MultiHzStandardTympanometry StandardTympanometry { get; set; }
        public MultiHzStandardTympanometry ResonanceTympanometry { get; set; }

        #region Properties and property helpers

        private static string GetPropertyName(Expression<Func<MultiHzTympanometry, object>> propertyExpression) {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
        #endregion


        /// <summary>
        /// Satisfies <see cref="ITest.IsSameKind(IKind)"/>.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool IsSameKind(IKind other) {
            var MultiHzTympanometryOther = other as MultiHzTympanometry;
            // Two tests are the same kind only if both are MultiHzTympanometry with equal Ear and
            // equal MultiHzProbeTone.
            return MultiHzTympanometryOther != null && Ear.Equals(MultiHzTympanometryOther.Ear) && MultiHzTympanometryOther.MultiHzProbeTone.Equals(this.MultiHzProbeTone);
        }


        #region INotifyPropertyChanged Members

        private void OnMyPropertyChanged(string propertyName) {

        }

        #endregion INotifyPropertyChanged Members

        #region Factory

        private static DeserializerValueChooser<MultiHzTympanometry> CreateValueChooser(IObjectSource objectSource) {
            string version;
            objectSource.Choose("Version", out version);
            // Only the exact version string "1.0" is accepted; any other value, including a
            // missing one, is treated as newer data and rejected.
            if (version == VersionValue) {
                return new DeserializerValueChooser<MultiHzTympanometry>(objectSource);
            }
            // The moniker is passed so the error names which record type could not be read.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }
        #endregion

        public override void Dispose() {
            // propertyFactory is set only in CtorHelper, so an instance built with the default
            // constructor has no factory to dispose.
            this.propertyFactory?.Dispose();
            // Removing a new delegate to the same method detaches the handler added in CtorHelper,
            // since delegate equality compares target and method.
            MyPropertyChanged -= new Action<string>(OnMyPropertyChanged);
        }
    }
}
