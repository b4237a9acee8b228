/*
 * Holds one screening reflex result: ear, stimulus ear status, contralateral side, reflex
 * frequency, test result and intensity. Each value lives in a Property object created by a shared
 * PropertyFactory, and its starting value comes from a value chooser. The chooser draws on
 * nothing, on another instance, or on an IObjectSource being deserialized. Construction also fills
 * a missing contralateral side and computes a display brush from the ear settings. Serialize
 * writes the properties, then the moniker and version. CompareTo orders rows by frequency, and
 * Dispose releases the factory.
 */
#region

using System;
using System.Linq.Expressions;
using System.Windows.Media;

using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Framework.Property;
using ValbeLia.ObdeVo.Util;

#endregion

namespace ValbeLia.DorbeNex.Domain.Model
{
    public class ScreenerReflexData : ISerializable, IComparable, IDisposable
    {
        public const string Moniker = "ScreeningReflexData";

        private const string VersionValue = "1.0";

        /// <summary>
        /// Names come from lambda expressions instead of string literals. They are static, so they
        /// exist before any constructor uses them to register properties.
        /// </summary>
        public static readonly string StimulusEarStatusPropertyName =
            GetPropertyName(x => x.StimulusEarStatus);

        public static readonly string ReflexFrequencyPropertyName =
            GetPropertyName(x => x.ReflexFrequency);

        public static readonly string ReflexResultPropertyName =
            GetPropertyName(x => x.ReflexResult);

        public static readonly string IntensityPropertyName =
            GetPropertyName(x => x.Intensity);

        public static readonly string ContralateralEarSidePropertyName =
            GetPropertyName(x => x.ContralateralEarSide);

        public static readonly string EarPropertyName =
            GetPropertyName(x => x.Ear);

        #region Members
        /// <summary>
        /// Creates and owns every Property field below; Dispose releases it.
        /// </summary>
        PropertyFactory<ScreenerReflexData> propertyFactory;
        
        Property<ScreeningStimulusEarStatus> stimulusEarStatusProperty;

        Property<Stimulus> reflexFrequencyProperty;

        Property<ReflexTestResults> reflexResultProperty;

        Property<string> intensityProperty;

        Property<ContralateralEarSide> contralateralEarSideProperty;

        Property<Ear> earProperty;
        #endregion

        #region Constructors
        public ScreenerReflexData()
        {
            // The chooser is given no source object to read from.
            CtorHelper(new DelegateValueChooser<ScreenerReflexData>(null));
        }

        public ScreenerReflexData(ScreenerReflexData other)
        {
            // Initial values are taken through the chooser from other, which must not be null.
            CtorHelper(new DelegateValueChooser<ScreenerReflexData>(
                ArgumentUtil.VerifyMandatoryArgument(
                    other,
                    nameof(other))));
        }

        public ScreenerReflexData(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<ScreenerReflexData>(
                ArgumentUtil.VerifyMandatoryArgument(
                    objectSource,
                    nameof(objectSource))));
        }

        /// <summary>
        /// All three constructors route here. Each Choose call picks the starting value for one
        /// property from the chooser's source before the property is registered under its name.
        /// </summary>
        void CtorHelper(IValueChooser<ScreenerReflexData> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<ScreenerReflexData>();
            propertyFactory.CreateProperty(
                StimulusEarStatusPropertyName,
                out stimulusEarStatusProperty,
                initialValueChooser.Choose(
                    x => x.StimulusEarStatus));

            propertyFactory.CreateProperty(
                ReflexFrequencyPropertyName,
                out reflexFrequencyProperty,
                initialValueChooser.Choose(
                    x => x.ReflexFrequency));

            propertyFactory.CreateProperty(
                 ReflexResultPropertyName,
                 out reflexResultProperty,
                 initialValueChooser.Choose(
                     x => x.ReflexResult));

            propertyFactory.CreateProperty(
                IntensityPropertyName,
                out intensityProperty,
                initialValueChooser.Choose(
                    x => x.Intensity));

            propertyFactory.CreateProperty(
                EarPropertyName,
                out earProperty,
                initialValueChooser.Choose(
                    x => x.Ear));


            propertyFactory.CreateProperty(
               ContralateralEarSidePropertyName,
               out contralateralEarSideProperty,
               initialValueChooser.Choose(
                   x => x.ContralateralEarSide));

            // When the chooser yields null, the side falls back to the enumeration default, so
            // GetForegroundBrush sees a value.
            if(contralateralEarSideProperty.Value == null)
            {
                contralateralEarSideProperty.Value = ContralateralEarSide.DefaultValue;
            }

            // Foreground is computed once, after ear and side are set. Setting Ear or
            // ContralateralEarSide later does not update it unless this method is called and
            // assigned again.
            Foreground = GetForegroundBrush();

        }
        #endregion

        #region Properties

        /// <summary>
        /// Each property below reads and writes the value of its backing Property object.
        /// </summary>
        public Ear Ear
        {
            get
            {
                return earProperty.Value;
            }
            set
            {
                earProperty.Value = value;
            }
        }

        public ScreeningStimulusEarStatus StimulusEarStatus
        {
            get
            {
                return stimulusEarStatusProperty.Value;
            }
            set
            {
                stimulusEarStatusProperty.Value = value;
            }
        }

        public ContralateralEarSide ContralateralEarSide
        {
            get
            {
                return contralateralEarSideProperty.Value;
            }
            set
            {
                contralateralEarSideProperty.Value = value;
            }
        }
        public Stimulus ReflexFrequency
        {
            get
            {
                return reflexFrequencyProperty.Value;
            }
            set
            {
                reflexFrequencyProperty.Value = value;
            }
        }

        public ReflexTestResults ReflexResult
        {
            get
            {
                return reflexResultProperty.Value;
            }
            set
            {
                reflexResultProperty.Value = value;
            }
        }

        public string Intensity
        {
            get
            {
                return intensityProperty.Value;
            }
            set
            {
                intensityProperty.Value = value;
            }
        }

        /// <summary>
        /// A plain auto-property, not created through propertyFactory.
        /// </summary>
        public SolidColorBrush Foreground { get; set; }
        #endregion

        public void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing.
            if (serializer != null)
            {
                // Properties are written first, then the name and version are stamped on the
                // serializer.
                propertyFactory.Serialize(serializer);
                serializer.Name = Moniker;
                SerializableUtil.WriteVersion(serializer, VersionValue);
            }
        }

        /// <summary>
        /// Starts from black, then colours by ear: Left is blue and Right is red. When the
        /// contralateral side is Stimulus, the colours swap, so Left is red and Right is blue.
        /// Probe keeps Left blue and Right red. A null ear, or an ear other than Left or Right,
        /// stays black.
        /// </summary>
        public SolidColorBrush GetForegroundBrush()
        {
            SolidColorBrush foreground = Brushes.Black;
            if (earProperty.Value != null)
            {
                if (earProperty.Value.Equals(Ear.Left))
                {
                    foreground = Brushes.Blue;
                }
                else if (earProperty.Value.Equals(Ear.Right))
                {
                    foreground = Brushes.Red;
                }

                if (contralateralEarSideProperty.Value != null)
                {
                    if(contralateralEarSideProperty.Value.Equals(ContralateralEarSide.Stimulus))
                    {
                        if (earProperty.Value.Equals(Ear.Left))
                        {
                            foreground = Brushes.Red;
                        }
                        else if (earProperty.Value.Equals(Ear.Right))
                        {
                            foreground = Brushes.Blue;
                        }
                    }
                    else if (contralateralEarSideProperty.Value.Equals(ContralateralEarSide.Probe))
                    {
                        if (earProperty.Value.Equals(Ear.Left))
                        {
                            foreground = Brushes.Blue;
                        }
                        else if (earProperty.Value.Equals(Ear.Right))
                        {
                            foreground = Brushes.Red;
                        }
                    }
                }
            }

            return foreground;
        }

        /// <summary>
        /// Wraps TypeUtil so each property-name field can be written as a short lambda.
        /// </summary>
        static string GetPropertyName(Expression<Func<ScreenerReflexData, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Compares by reflex frequency.
        /// returns 0 if other is no ScreenerReflexData or no reflex frequency is set
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(object other)
        {
            // Returns 0 when other is not a ScreenerReflexData (null included) or this row has no
            // frequency, so such rows compare equal to everything. A null frequency on other is
            // passed on to Stimulus.CompareTo.
            if ((other as ScreenerReflexData == null) || ReflexFrequency == null)
            {
                return 0;
            }

            // The type test above guarantees this cast succeeds.
            var otherScreenerReflexData = (ScreenerReflexData)other;


            return ReflexFrequency.CompareTo(otherScreenerReflexData.ReflexFrequency);
        }

        public void Dispose()
        {
            // Releases every property created in CtorHelper; Foreground is untouched.
            propertyFactory.Dispose();
        }
    }
}
