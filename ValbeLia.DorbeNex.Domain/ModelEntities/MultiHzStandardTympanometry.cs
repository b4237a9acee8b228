/*
 * Defines a multi-frequency tympanometry test entity together with several companion classes, of
 * which only MultiHzRawTympanometry holds data. MultiHzStandardTympanometry keeps each stored
 * value in a Property object made by a PropertyFactory. Every constructor funnels through
 * CtorHelper with a value chooser that is empty, copies another instance, or reads a serialized
 * source. Up to three diagnostic lines are held in a working list. Add and Remove recompute the
 * line-derived properties from that list, while OnMyPropertyChanged keeps the unit and labels in
 * step with probe tone, admittance and baseline changes.
 */
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Framework.Property;
using ValbeLia.ObdeVo.Util;
using ValbeLia.DorbeNex.Domain.Model;
using ValbeLia.DorbeNex.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ValbeLia.DorbeNex.Domain.ModelEntities
{
    using Unit = ValbeLia.ObdeVo.Framework.Unit;

    public class MultiHzDelta
    {
        public MultiHzDelta()
        {
        }
    }

    public class MultiHzLiveTympanometry
    {
        public MultiHzLiveTympanometry()
        {
        }
    }

    /// <summary>
    /// Plain data holder with auto-properties and no logic; Peaks and Points are not initialized
    /// here, so they stay null until assigned.
    /// </summary>
    public class MultiHzRawTympanometry
    {
        public MultiHzRawTympanometry()
        {
        }

        public DateTime TestTime { get; set; }
        public Guid TestGuidId { get; set; }
        public Ear EarSide { get; set; }
        public MultiHzProbeTone MultiHzProbeTone { get; set; }
        public string TestType { get; set; }
        public double Volume { get; set; }
        public double VolumeGradient { get; set; }
        public double PressureGradient { get; set; }
        public string TestDirection { get; set; }
        public Pressure StartPressure { get; set; }
        public List<TympanometryPeak> Peaks { get; set; }
        public IEnumerable<string> Points { get; set; }
    }

    public class MultiHzResonanceTympanometry
    {
        public MultiHzResonanceTympanometry()
        {
        }
    }

    public class MultiHzSavedTympnometry
    {
        public MultiHzSavedTympnometry()
        {
        }
    }

    /// <summary>
    /// Test entity whose stored properties come from a value chooser, whose line-derived properties
    /// are recomputed from the working line list, and whose labels and unit follow property-change
    /// notifications.
    /// </summary>
    public class MultiHzStandardTympanometry : TympanometryMultiHzProperties, IDiagnosticTympanometryMultiHz<DiagnosticLine>
    {
        /// <summary>
        /// Passed to FrameworkException when CreateValueChooser meets a version it does not accept.
        /// </summary>
        public const string Moniker = "MultiHzTympanometry";

        /// <summary>
        /// Names are read from lambda expressions so they match the real property identifiers; they
        /// serve as keys for CreateProperty and are compared against in OnMyPropertyChanged.
        /// </summary>
        public static readonly string AutoSequencePropertyName = GetPropertyName(x => x.AutoSequence);

        public static readonly string StartPressurePropertyName = GetPropertyName(x => x.StartPressure);

        public static readonly string BaselineStatusPropertyName = GetPropertyName(x => x.BaselineStatus);

        public static readonly string GradientStatusPropertyName = GetPropertyName(x => x.GradientStatus);

        public static readonly string EarCanalVolumeOrC1PropertyName = GetPropertyName(x => x.EarCanalVolumeOrC1);

        public static readonly string CursorXValuePropertyName = GetPropertyName(x => x.CursorXValue);

        public static readonly string LinesPropertyName = GetPropertyName(x => x.Lines);

        public static readonly string AdmittanceStatusPropertyName = GetPropertyName(x => x.AdmittanceStatus);

        public static readonly string PressureRangePropertyName = GetPropertyName(x => x.PressureRange);

        public static readonly string UnitPropertyName = GetPropertyName(x => x.Unit);

        public static readonly string EarCanalVolumeOrC1LabelPropertyName = GetPropertyName(x => x.EarCanalVolumeOrC1Label);

        public static readonly string AdmittanceStatusLabelPropertyName = GetPropertyName(x => x.AdmittanceStatusLabel);

        public static readonly string PressureRatePropertyName = GetPropertyName(x => x.PressureRate);

        public static readonly string SweepDirectionPropertyName = GetPropertyName(x => x.SweepDirection);

        /// <summary>
        /// The only serialized version CreateValueChooser accepts.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Owns the stored properties; the derived properties are created on a separate local
        /// factory in CtorHelper rather than on this one, so ResetIsChanged and Dispose here are
        /// called on this factory alone.
        /// </summary>
        private PropertyFactory<MultiHzStandardTympanometry> propertyFactory;

        private Property<OnOff> autoSequenceProperty;

        private Property<Pressure> startPresureProperty;

        private Property<OnOff> baselineStatusProperty;

        private Property<GradientStatus> gradientStatusProperty;

        private Property<double> earCanalVolumeOrC1Property;

        private Property<Pressure> cursorXValueProperty;

        private Property<List<DiagnosticLine>> linesProperty;

        private Property<AdmittanceStatus> admittanceStatusProperty;

        private Property<PressureRange> pressureRangeProperty;

        private Property<Unit> unitProperty;

        private Property<string> earCanalVolumeOrC1LabelProperty;

        private Property<string> admittanceStatusLabelProperty;

        private Property<PressureRate> pressureRateProperty;

        private Property<SweepDirection> sweepDirectionProperty;

        /// <summary>
        /// Working list that Add, Remove and RemoveLines mutate; linesProperty is always assigned
        /// lines.Clone() rather than this list itself.
        /// </summary>
        private List<DiagnosticLine> lines;

        public MultiHzStandardTympanometry()
        {
            // No source object is given to the chooser, so each property starts from whatever it
            // yields with a null source.
            CtorHelper(new DelegateValueChooser<IDiagnosticTympanometryMultiHz<DiagnosticLine>>(null));
        }

        public MultiHzStandardTympanometry(MultiHzStandardTympanometry other)
            : base(other)
        {
            // The base constructor handles base state; the chooser then reads each property here
            // from other, which must not be null.
            CtorHelper(new DelegateValueChooser<IDiagnosticTympanometryMultiHz<DiagnosticLine>>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        public MultiHzStandardTympanometry(IObjectSource objectSource)
            : base(objectSource)
        {
            // The version is checked before any property is built, so a source with an unknown
            // version throws without a partly built object.
            var valueChooser = CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource)));
            CtorHelper(valueChooser);
            // Runs only after CtorHelper has created every property, so the chooser can finish
            // against a complete object.
            valueChooser.OnCompletion(this);
            // Called last so the values just loaded are not reported as pending changes.
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Order matters: lines must exist before the derived properties, admittance status and
        /// baseline status before the unit and label, and the handler is subscribed only after
        /// every field it reads has been set.
        /// </summary>
        private void CtorHelper(IValueChooser<IDiagnosticTympanometryMultiHz<DiagnosticLine>> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<MultiHzStandardTympanometry>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(AutoSequencePropertyName, out autoSequenceProperty, initialValueChooser.Choose(x => x.AutoSequence));
            propertyFactory.CreateProperty(StartPressurePropertyName, out startPresureProperty, initialValueChooser.Choose(x => x.StartPressure));
            propertyFactory.CreateProperty(BaselineStatusPropertyName, out baselineStatusProperty, initialValueChooser.Choose(x => x.BaselineStatus));
            propertyFactory.CreateProperty(GradientStatusPropertyName, out gradientStatusProperty, initialValueChooser.Choose(x => x.GradientStatus));
            propertyFactory.CreateProperty(EarCanalVolumeOrC1PropertyName, out earCanalVolumeOrC1Property, initialValueChooser.Choose(x => x.EarCanalVolumeOrC1));
            propertyFactory.CreateProperty(CursorXValuePropertyName, out cursorXValueProperty, initialValueChooser.Choose(x => x.CursorXValue));

            propertyFactory.CreateProperty(LinesPropertyName, out linesProperty, initialValueChooser.Choose(x => x.Lines));
            var initialLines = linesProperty.Value;
            // A null initial value becomes an empty list, so Add, Remove and the Find helpers
            // never see a null working list.
            lines = initialLines == null ? new List<DiagnosticLine>() : initialLines.Clone();

            var derivedPropertyFactory = new PropertyFactory<MultiHzStandardTympanometry>(OnPropertyChangedEvent);
            derivedPropertyFactory.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty, FindAdmittanceStatus(lines));
            derivedPropertyFactory.CreateProperty(PressureRangePropertyName, out pressureRangeProperty, FindPressureRange(lines));
            // ProbeTone comes from the base class; together with the admittance status just chosen
            // it selects ml or mmho.
            derivedPropertyFactory.CreateProperty(UnitPropertyName, out unitProperty, FindUnit(admittanceStatusProperty.Value, ProbeTone));
            derivedPropertyFactory.CreateProperty(EarCanalVolumeOrC1LabelPropertyName, out earCanalVolumeOrC1LabelProperty, Tympanometry.FindEarCanalVolumeOrC1Label(baselineStatusProperty.Value));
            derivedPropertyFactory.CreateProperty(AdmittanceStatusLabelPropertyName, out admittanceStatusLabelProperty, FindAdmittanceStatusLabel(baselineStatusProperty.Value, admittanceStatusProperty.Value));
            derivedPropertyFactory.CreateProperty(PressureRatePropertyName, out pressureRateProperty, FindPressureRate(lines));
            derivedPropertyFactory.CreateProperty(SweepDirectionPropertyName, out sweepDirectionProperty, FindSweepDirection(lines));
            MyPropertyChanged += OnMyPropertyChanged;
        }

        public override string TestDescription => string.Format(Resources.MultiHzStandardTestDescriptionPhrase);

        public override bool IsEmpty => false;

        public OnOff AutoSequence { get => autoSequenceProperty.Value; set => autoSequenceProperty.Value = value; }

        public Pressure StartPressure { get => startPresureProperty.Value; set => startPresureProperty.Value = value; }

        public OnOff BaselineStatus { get => baselineStatusProperty.Value; set => baselineStatusProperty.Value = value; }

        /// <summary>
        /// Not made by the factory, so CtorHelper neither initializes nor watches it and changing
        /// it raises no property event.
        /// </summary>
        public OnOff OrigBaselineStatus { get; set; }

        public GradientStatus GradientStatus { get => gradientStatusProperty.Value; set => gradientStatusProperty.Value = value; }

        public double EarCanalVolumeOrC1 { get => earCanalVolumeOrC1Property.Value; set => earCanalVolumeOrC1Property.Value = value; }

        public Pressure CursorXValue { get => cursorXValueProperty.Value; set => cursorXValueProperty.Value = value; }

        /// <summary>
        /// Returns the last clone stored in linesProperty, not the working list.
        /// </summary>
        public IEnumerable<DiagnosticLine> Lines => linesProperty.Value;

        public Unit Unit => unitProperty.Value;

        public string EarCanalVolumeOrC1Label => earCanalVolumeOrC1LabelProperty.Value;

        public PressureRate PressureRate => pressureRateProperty.Value;

        public SweepDirection SweepDirection => sweepDirectionProperty.Value;

        public PressureRange PressureRange => pressureRangeProperty.Value;

        /// <summary>
        /// Setting this lets OnMyPropertyChanged recompute Unit and AdmittanceStatusLabel, but the
        /// next Add or Remove overwrites it from the lines.
        /// </summary>
        public AdmittanceStatus AdmittanceStatus { get => admittanceStatusProperty.Value; set => admittanceStatusProperty.Value = value; }

        public string AdmittanceStatusLabel => admittanceStatusLabelProperty.Value;

        private static string GetPropertyName(Expression<Func<MultiHzStandardTympanometry, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<MultiHzStandardTympanometry>(propertyExpression);
        }

        /// <summary>
        /// Two tests are the same kind only if both are this type, are for the same ear and use an
        /// equal MultiHzProbeTone; any other type yields false.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            var multiHzStandardTympanometry = other as MultiHzStandardTympanometry;
            return multiHzStandardTympanometry != null && Ear.Equals(multiHzStandardTympanometry.Ear)
                   && multiHzStandardTympanometry.MultiHzProbeTone.Equals(MultiHzProbeTone);
        }

        public override ITest Clone()
        {
            return new MultiHzStandardTympanometry(this);
        }

        /// <summary>
        /// Rejects the line when three are already held or when an entry compares equal with ==.
        /// For example, after two successful adds a third succeeds and a fourth returns false with
        /// nothing changed. Unit and AdmittanceStatusLabel are not set here; they are left to
        /// OnMyPropertyChanged.
        /// </summary>
        public bool Add(DiagnosticLine diagnosticLine)
        {
            if (lines.Count >= 3 || lines.Find(x => x == diagnosticLine) != null)
            {
                return false;
            }

            lines.Add(diagnosticLine);
            // A fresh clone is assigned so the property value changes and never shares the working
            // list.
            linesProperty.Value = lines.Clone();
            admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
            pressureRangeProperty.Value = FindPressureRange(lines);
            pressureRateProperty.Value = FindPressureRate(lines);
            sweepDirectionProperty.Value = FindSweepDirection(lines);
            return true;
        }

        /// <summary>
        /// Only linesProperty is updated here; AdmittanceStatus, PressureRange, PressureRate and
        /// SweepDirection keep their current values until the next Add or Remove.
        /// </summary>
        public void RemoveLines()
        {
            lines.Clear();
            linesProperty.Value = lines.Clone();
        }

        /// <summary>
        /// List.Remove drops only the first matching entry; when nothing matches, false is returned
        /// and no property is touched.
        /// </summary>
        public bool Remove(DiagnosticLine diagnosticLine)
        {
            var removed = lines.Remove(diagnosticLine);
            if (removed)
            {
                linesProperty.Value = lines.Clone();
                admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
                pressureRangeProperty.Value = FindPressureRange(lines);
                pressureRateProperty.Value = FindPressureRate(lines);
                sweepDirectionProperty.Value = FindSweepDirection(lines);
            }
            return removed;
        }

        /// <summary>
        /// Maps change notifications to recomputations: probe tone or admittance status refreshes
        /// Unit, baseline status refreshes EarCanalVolumeOrC1Label, and baseline or admittance
        /// status refreshes AdmittanceStatusLabel.
        /// </summary>
        private void OnMyPropertyChanged(string propertyName)
        {
            if (Tympanometry.ProbeTonePropertyName == propertyName || AdmittanceStatusPropertyName == propertyName)
            {
                unitProperty.Value = FindUnit(admittanceStatusProperty.Value, ProbeTone);
            }
            if (BaselineStatusPropertyName == propertyName)
            {
                earCanalVolumeOrC1LabelProperty.Value = Tympanometry.FindEarCanalVolumeOrC1Label(baselineStatusProperty.Value);
            }
            if (BaselineStatusPropertyName == propertyName || AdmittanceStatusPropertyName == propertyName)
            {
                admittanceStatusLabelProperty.Value = FindAdmittanceStatusLabel(baselineStatusProperty.Value, admittanceStatusProperty.Value);
            }
        }

        /// <summary>
        /// Reads "Version" from the source and accepts only "1.0"; any other value throws
        /// FrameworkException with NewerDataPhrase and Moniker instead of returning a chooser.
        /// </summary>
        private static DeserializerValueChooser<MultiHzStandardTympanometry> CreateValueChooser(IObjectSource objectSource)
        {
            objectSource.Choose("Version", out string version);
            if (version == VersionValue)
            {
                return new DeserializerValueChooser<MultiHzStandardTympanometry>(objectSource);
            }
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        /// <summary>
        /// Returns the admittance status of the first line, in list order, that has one, and null
        /// for a null or empty sequence or when no line has one. For example, statuses (null, Y)
        /// give Y.
        /// </summary>
        private static AdmittanceStatus FindAdmittanceStatus(IEnumerable<DiagnosticLine> diagnosticLines)
        {
            if (diagnosticLines == null)
            {
                return null;
            }
            using (var enumerator = diagnosticLines.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (current.AdmittanceStatus != null)
                    {
                        return current.AdmittanceStatus;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-non-null scan as FindAdmittanceStatus, applied to PressureRange.
        /// </summary>
        private static PressureRange FindPressureRange(IEnumerable<DiagnosticLine> diagnosticLines)
        {
            if (diagnosticLines == null)
            {
                return null;
            }
            using (var enumerator = diagnosticLines.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (current.PressureRange != null)
                    {
                        return current.PressureRange;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-non-null rule written as a query; FirstOrDefault gives null when no line has
        /// a rate.
        /// </summary>
        private static PressureRate FindPressureRate(IEnumerable<DiagnosticLine> diagnosticLines)
        {
            if (diagnosticLines == null)
            {
                return null;
            }
            return (from diagnosticLine in diagnosticLines
                    where diagnosticLine.PressureRate != null
                    select diagnosticLine.PressureRate).FirstOrDefault();
        }

        /// <summary>
        /// Ml only when the probe tone is 226 Hz and the admittance status is Y; every other pair,
        /// including a 226 Hz tone with a null status, gives Mmho.
        /// </summary>
        private static Unit FindUnit(AdmittanceStatus admittanceStatus, ProbeTone probeTone)
        {
            if (!ProbeTone.Hz226.Equals(probeTone) || !AdmittanceStatus.Y.Equals(admittanceStatus))
            {
                return Unit.Mmho;
            }
            return Unit.Ml;
        }

        /// <summary>
        /// For Y, the status text is followed by "tm" when baseline is On and by "a" otherwise; any
        /// other status gives its own text, and null gives an empty string.
        /// </summary>
        private static string FindAdmittanceStatusLabel(OnOff baselineStatus, AdmittanceStatus admittanceStatus)
        {
            if (AdmittanceStatus.Y.Equals(admittanceStatus))
            {
                return string.Format(OnOff.On.Equals(baselineStatus) ? "{0}tm" : "{0}a", admittanceStatus);
            }
            return admittanceStatus?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// The first line that has a sweep direction decides the result alone. If that line's rate
        /// is Manual, the result is null even when later lines carry a direction. For example,
        /// lines (Manual with a direction, then automatic with a direction) give null.
        /// </summary>
        private static SweepDirection FindSweepDirection(IEnumerable<DiagnosticLine> diagnosticLines)
        {
            if (diagnosticLines == null)
            {
                return null;
            }
            using (var enumerator = diagnosticLines.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (current.SweepDirection != null)
                    {
                        return PressureRate.Manual.Equals(current.PressureRate) ? null : current.SweepDirection;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Disposes the stored-property factory and unsubscribes the handler, then disposes each
        /// line in the current linesProperty value and empties that list.
        /// </summary>
        public override void Dispose()
        {
            propertyFactory.Dispose();
            MyPropertyChanged -= OnMyPropertyChanged;
            linesProperty.Value?.ForEach(delegate (DiagnosticLine line)
            {
                line.Dispose();
            });
            linesProperty.Value?.Clear();
        }
    }
}
