using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Framework.Property;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     <para>Represents a complete AMTAS screening test.</para>
    /// </summary>
    public class AmtasScreeningResult : IScreeningResult
    {
        #region Public Constants

        /// <summary>
        ///     <para>Field with <see cref="EarSide"/> property's property name.</para>
        /// </summary>
        public static readonly string EarSidePropertyName = GetPropertyName(x => x.EarSide);

        /// <summary>
        ///     <para>Field with <see cref="Percent"/> property's property name.</para>
        /// </summary>
        public static readonly string PercentPropertyName = GetPropertyName(x => x.Percent);

        /// <summary>
        ///     <para>Field with <see cref="Score"/> property's property name.</para>
        /// </summary>
        public static readonly string ScorePropertyName = GetPropertyName(x => x.Score);

        /// <summary>
        ///     <para>Field with <see cref="ScreeningDataList"/> property's property name.</para>
        /// </summary>
        public static readonly string ScreeningDatasPropertyName = GetPropertyName(x => x.ScreeningDataList);

        /// <summary>
        ///     <para>Field with <see cref="ScreeningReport"/> property's property name.</para>
        /// </summary>
        public static readonly string ScreeningReportPropertyName = GetPropertyName(x => x.ScreeningReport);

        /// <summary>
        ///     <para>Field with <see cref="Total"/> property's property name.</para>
        /// </summary>
        public static readonly string TotalPropertyName = GetPropertyName(x => x.Total);

        /// <summary>
        ///     <para>Moniker for class, for use in serialization.</para>
        /// </summary>
        public const string Moniker = "AmtasScreeningResult";

        /// <summary>
        ///     <para>Version of class, for use in serialization.</para>
        /// </summary>
        public const string VersionValue = "1.0";

        #endregion

        #region Private Members

        /// <summary>
        /// Each public property is backed by one of these fields, and each field is created in
        /// CtorHelper under the matching *PropertyName constant.
        /// </summary>
        private Property<Ear> earSideProperty;
        private Property<int> percentProperty;
        private Property<string> scoreProperty;
        private Property<IEnumerable<AmtasScreeningData>> screenDatasProperty;
        private Property<string> screeningReportProperty;
        private Property<int> totalProperty;

        /// <summary>
        /// Owns the six properties above. Change tracking, serialization and disposal of this
        /// object all go through it, so a property that is not created through it is neither
        /// tracked nor written.
        /// </summary>
        private PropertyFactory<AmtasScreeningResult> propertyFactory;

        #endregion

        #region Ctor

        /// <summary>
        ///     <para>Default ctor.</para>
        /// </summary>
        public AmtasScreeningResult()
        {
            // A null source object is passed to the value chooser here. That hands the
            // default-ctor case to DelegateValueChooser, so every property starts from the value
            // it picks.
            CtorHelper(new DelegateValueChooser<AmtasScreeningResult>(null));
        }

        /// <summary>
        ///     <para>Copy ctor.</para>
        /// </summary>
        /// <param name="other">
        ///     <para>Instance to copy.</para>
        ///     <para>By design, cannot be <see langword="null"/>.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para>If <paramref name="other"/> is <see langword="null"/>.</para>
        /// </exception>
        public AmtasScreeningResult(AmtasScreeningResult other)
        {
            // The argument is checked before any property exists, so a null other throws
            // ArgumentNullException and leaves no half-built object.
            CtorHelper(new DelegateValueChooser<AmtasScreeningResult>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        ///     <para>Abstract Factory ctor.</para>
        /// </summary>
        /// <param name="objectSource">
        ///     <para>Source of data for object.</para>
        ///     <para>By design, cannot be <see langword="null"/>.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para>Thrown when <paramref name="objectSource"/> is <see langword="null"/>.</para>
        /// </exception>
        public AmtasScreeningResult(IObjectSource objectSource)
        {
            // The version check in CreateValueChooser runs before CtorHelper, so unsupported data
            // throws before any property is created.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        ///     <para>Common code of multiple ctors.</para>
        /// </summary>
        /// <param name="initialValueChooser">
        ///     <para>Chooses values for property-backing-fields at the start of construction.</para>
        /// </param>
        private void CtorHelper(IValueChooser<AmtasScreeningResult> initialValueChooser)
        {
            // The factory must exist before the CreateProperty calls below, since each of them
            // registers with it.
            propertyFactory = new PropertyFactory<AmtasScreeningResult>();
            // The name passed to each CreateProperty is the same constant that Serialize writes
            // under. Renaming a property therefore changes the stored key.
            propertyFactory.CreateProperty(EarSidePropertyName, out earSideProperty, initialValueChooser.Choose<Ear>(delegate(AmtasScreeningResult x) { return x.EarSide; }));
            propertyFactory.CreateProperty(PercentPropertyName, out percentProperty, initialValueChooser.Choose(delegate(AmtasScreeningResult x) { return x.Percent; }));
            propertyFactory.CreateProperty(ScorePropertyName, out scoreProperty, initialValueChooser.Choose(delegate(AmtasScreeningResult x) { return x.Score; }));
            // This call uses Choose<AmtasScreeningData> and casts the result to the collection's
            // factory type, unlike the scalar properties. Keep the element type and the cast in
            // step with the property type.
            propertyFactory.CreateProperty(ScreeningDatasPropertyName, out screenDatasProperty, (Func<string, IEnumerable<AmtasScreeningData>>)initialValueChooser.Choose<AmtasScreeningData>(delegate(AmtasScreeningResult x) { return x.ScreeningDataList; }));
            propertyFactory.CreateProperty(ScreeningReportPropertyName, out screeningReportProperty, initialValueChooser.Choose(delegate(AmtasScreeningResult x) { return x.ScreeningReport; }));
            propertyFactory.CreateProperty(TotalPropertyName, out totalProperty, initialValueChooser.Choose(delegate(AmtasScreeningResult x) { return x.Total; }));
        }

        /// <summary>
        ///     <para>Chooses constructor behavior per data in <paramref name="objectSource"/>.</para>
        /// </summary>
        /// <param name="objectSource">
        ///     <para>Source of data for object.</para>
        ///     <para>By design, cannot be <see langword="null"/>.</para>
        /// </param>
        /// <returns>
        ///     <para><see cref="IValueChooser{T}"/> which will choose constructor behavior for contained members.</para>
        /// </returns>
        /// <exception cref="FrameworkException">
        ///     <para>Thrown when the data version in <paramref name="objectSource"/> is not supported.</para>
        /// </exception>
        private static IValueChooser<AmtasScreeningResult> CreateValueChooser(IObjectSource objectSource)
        {
            // Only the exact version string "1.0" is accepted. Any other value, including a
            // missing one, takes the throw path below.
            if (object.Equals(SerializableUtil.ReadVersion(objectSource), VersionValue))
            {
                return new DeserializerValueChooser<AmtasScreeningResult>(objectSource);
            }

            // Reaching this line means the stored version is not VersionValue. The message uses
            // the newer-data phrase together with the class moniker.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        #endregion

        #region Public Properties

        public Ear EarSide
        {
            get { return earSideProperty.Value; }
            set { earSideProperty.Value = value; }
        }

        public int Percent
        {
            get { return percentProperty.Value; }
            set { percentProperty.Value = value; }
        }

        public string Score
        {
            get { return scoreProperty.Value; }
            set { scoreProperty.Value = value; }
        }

        public IEnumerable<AmtasScreeningData> ScreeningDataList
        {
            get { return screenDatasProperty.Value; }
            set { screenDatasProperty.Value = value; }
        }

        public string ScreeningReport
        {
            get { return screeningReportProperty.Value; }
            set { screeningReportProperty.Value = value; }
        }

        public int Total
        {
            get { return totalProperty.Value; }
            set { totalProperty.Value = value; }
        }

        #endregion

        #region IChanged Members

        /// <summary>
        /// Reports whether any property has changed, as tracked by the property factory.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        /// <summary>
        /// Clears the factory's change tracking, so the current values become the new baseline for
        /// IsChanged.
        /// </summary>
        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        #endregion

        /// <summary>
        /// Resolves a name from a lambda such as x =&gt; x.Total. This keeps the *PropertyName
        /// constants in step when a property is renamed.
        /// </summary>
        private static string GetPropertyName(Expression<Func<AmtasScreeningResult, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<AmtasScreeningResult>(propertyExpression);
        }

        #region ICustomSerializable Members

        /// <summary>
        /// Writes the property values, then the moniker and VersionValue, so the IObjectSource
        /// constructor can later check the version. A null serializer writes nothing and does not
        /// throw.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored rather than rejected.
            if (serializer == null)
                return;

            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposal is delegated entirely to the property factory that owns the property objects.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
        }
        #endregion
    }
}
