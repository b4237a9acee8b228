/*
 * Converts a client record from the older One_Zero XML object model to the newer One_One model by
 * building a new object graph. ConvertToOneOne is the only public entry point. It copies the
 * client and session fields and passes each nested block to a private static converter, and those
 * converters call deeper ones for groups, points, peaks, shifts and scalings. Collections are
 * rebuilt item by item, in source order, into new arrays. Enum fields are mapped by member name
 * through a set of small converters, each with its own fallback value. The class has no fields, so
 * no state is shared between calls and none of the methods needs to be called before another.
 */
namespace ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml
{
    using System;
    using System.Collections.Generic;

    using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;

    /// <summary>
    /// Every member is static and there are no fields, so each call works only on its argument.
    /// </summary>
    public class ClientConverter
    {
        /// <summary>
        /// Gender is compared with the static object.Equals, which boxes both sides and matches on
        /// both type and value. Female and Male map to their namesakes, and any other older value
        /// becomes Item0. Module.ModuleName is always set to TympStarPro whatever the older module
        /// said, and only ModuleVersion is carried over. DateOfBirth, the names, Guid, Id,
        /// Reliability, Created, Examiner, Report and ProbeSerialNumber are assigned as they are.
        /// </summary>
        public static Client ConvertToOneOne(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Client clientOneZero)
        {
            // Converts an older-format record to the newer format. The argument, its Session,
            // Session.Module and Session.DeviceInfo are dereferenced without null checks, so a
            // null anywhere along that path throws NullReferenceException. The nested settings,
            // data set and screener list are null-tolerant.
            var clientOneOne = new Client
                                   {
                                       DateOfBirth = clientOneZero.DateOfBirth, 
                                       FirstName = clientOneZero.FirstName, 
                                       LastName = clientOneZero.LastName, 
                                       Gender =
                                           Equals(clientOneZero.Gender, ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Gender.Female)
                                               ? Gender.Female
                                               : Equals(clientOneZero.Gender, ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Gender.Male)
                                                     ? Gender.Male
                                                     : Gender.Item0,
                                       Guid = clientOneZero.Guid,
                                       Id = clientOneZero.Id, 
                                       Session = new Session { Reliability = clientOneZero.Session.Reliability,
                                                                                     Created = clientOneZero.Session.Created, 
                                                                                     Guid = clientOneZero.Session.Guid, 
                                                                                     Examiner = clientOneZero.Session.Examiner, 
                                                                                     Report = clientOneZero.Session.Report, 
                                                                                     ProbeSerialNumber = clientOneZero.Session.ProbeSerialNumber,
                                                                                     Module = new Module { ModuleName = ModuleModuleName.TympStarPro, ModuleVersion = clientOneZero.Session.Module.ModuleVersion},
                                                                                     DeviceInfo = new DeviceInfo {DeviceName = clientOneZero.Session.DeviceInfo.DeviceName, LastCalDate = clientOneZero.Session.DeviceInfo.LastCalDate, LicenseNumber = clientOneZero.Session.DeviceInfo.LicenseNumber, Serial = clientOneZero.Session.DeviceInfo.Serial},
                                                                                     TestDataSettings = ConvertTestDataSettings(clientOneZero.Session.TestDataSettings),
                                                                                     TestDataSet = ConvertTestDataSet(clientOneZero.Session.TestDataSet),
                                                                                     ScreenerTestDataSet = ConvertScreenerData(clientOneZero.Session.ScreenerTestDataSet)}
                                   };
            // The whole graph is built in one nested initializer. If any converter throws, nothing
            // is returned, so a caller never receives a half-converted client.
            return clientOneOne;
        }

        /// <summary>
        /// Returns null for null input, so a missing settings block stays missing. When the block
        /// is present, its three sub-settings must all be non-null or this throws.
        /// </summary>
        private static TestDataSettings ConvertTestDataSettings(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.TestDataSettings testDataSettingsOneZero)
        {
            // A null block returns here, before any sub-setting is read. The rule that all three
            // sub-settings must be non-null applies only past this check.
            if (testDataSettingsOneZero == null)
            {
                return null;
            }
            // Both reflex settings blocks are handled the same way: ClickRate is copied unchanged,
            // Admittance is remapped by name, and both scaling lists are rebuilt as arrays that
            // are empty rather than null. The tympanometry settings carry only the Gradient.
            var testDataSettingsOneOne = new TestDataSettings
                                             {
                                                 TympanometryDataSettings =
                                                     new TympanometryDataSettings { Gradient = ConvertGradient(testDataSettingsOneZero.TympanometryDataSettings.Gradient)},
                                                 ReflexDataSettings =
                                                     new ReflexDataSettings { ClickRate = testDataSettingsOneZero.ReflexDataSettings.ClickRate, Admittance = ConvertAdmittance(testDataSettingsOneZero.ReflexDataSettings.Admittance), AdmittanceScalings = ConvertAdmittanceScalings(testDataSettingsOneZero.ReflexDataSettings.AdmittanceScalings), TimeScalings = ConvertTimeScalings(testDataSettingsOneZero.ReflexDataSettings.TimeScalings)},
                                                 ReflexDecayDataSettings =
                                                     new ReflexDecayDataSettings { Admittance = ConvertAdmittance(testDataSettingsOneZero.ReflexDecayDataSettings.Admittance), AdmittanceScalings = ConvertAdmittanceScalings(testDataSettingsOneZero.ReflexDecayDataSettings.AdmittanceScalings), ClickRate = testDataSettingsOneZero.ReflexDecayDataSettings.ClickRate, TimeScalings = ConvertTimeScalings(testDataSettingsOneZero.ReflexDecayDataSettings.TimeScalings)}
                                             };
            return testDataSettingsOneOne;
        }

        /// <summary>
        /// Returns null for null input, unlike the list converters below, which return an empty
        /// array. Each of its five lists is converted separately, and a null list becomes empty.
        /// </summary>
        private static TestDataSet ConvertTestDataSet(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.TestDataSet testDataSetOneZero)
        {
            // This test covers only the data set object itself. Each of the five lists inside is
            // null-checked by its own converter.
            if (testDataSetOneZero == null)
            {
                return null;
            }
            // The five lists map one to one. The tympanometry list uses the same converter that
            // screener items use. The perforated ETF list is converted point by point, with no
            // group level in between.
            var testDataSetOneOne = new TestDataSet
                                        {
                                            TympanometryDataSet = ConvertTympanometryDataGroup(testDataSetOneZero.TympanometryDataSet),
                                            ReflexDataSet = ConvertReflexDataGroups(testDataSetOneZero.ReflexDataSet),
                                            ReflexDecayDataSet = ConvertReflexDecayDataGroups(testDataSetOneZero.ReflexDecayDataSet),
                                            EtfIntactDataSet = ConvertEtfIntactDataGroups(testDataSetOneZero.EtfIntactDataSet),
                                            EtfPerforatedDataSet = ConvertEtfPerforatedData(testDataSetOneZero.EtfPerforatedDataSet)
                                        };
            return testDataSetOneOne;
        }

        /// <summary>
        /// Never returns null: a null or empty input gives an empty array, so the newer record
        /// always carries a screener list, even when the older record had none. Order is kept.
        /// </summary>
        private static ScreenerData[] ConvertScreenerData(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ScreenerData> screenerDataOneZero)
        {
            // Results are gathered in a List and copied out with ToArray at the end. Each call
            // therefore returns a new array whose length equals the number of source items.
            var screenerDataOneOne = new List<ScreenerData>();
            if (screenerDataOneZero != null)
            {
                // The source sequence is enumerated exactly once, so a lazy sequence is evaluated
                // here. Each item must be non-null, or reading its fields throws.
                foreach (var screeningItem in screenerDataOneZero)
                {
                    // ReflexDataSets is a list of arrays and goes through the nested converter,
                    // which keeps the two-level shape. Guid, Marked and TestTime are copied
                    // unchanged.
                    screenerDataOneOne.Add(new ScreenerData
                            {
                                EarSide = ConvertEarSide(screeningItem.EarSide),
                                Guid = screeningItem.Guid,
                                Marked = screeningItem.Marked,
                                ProbeToneFrequency = ConvertProbeToneFrequency(screeningItem.ProbeToneFrequency),
                                ReflexDataSets = ConvertReflexDataGroupList(screeningItem.ReflexDataSets),
                                TestErrorCode = ConvertTestErrorCode(screeningItem.TestErrorCode),
                                TestTime = screeningItem.TestTime,
                                TympanometryDataSet = ConvertTympanometryDataGroup(screeningItem.TympanometryDataSet)
                            });
                }
            }
            // For example, a source with three screener items gives a three-element array, and a
            // null source gives a zero-length array.
            return screenerDataOneOne.ToArray();
        }

        /// <summary>
        /// A null input gives an empty array rather than null, and order is kept. The scaling value
        /// is copied and only the probe-tone frequency is remapped.
        /// </summary>
        private static AdmittanceScaling[] ConvertAdmittanceScalings(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.AdmittanceScaling> admittanceScalingsOneZero)
        {
            // The same list-building pattern is used by every array converter in this class: start
            // with an empty List, fill it only when the source is non-null, then return ToArray.
            var admittanceScalingsOneOne = new List<AdmittanceScaling>();
            if (admittanceScalingsOneZero != null)
            {
                // Each scaling entry must be non-null, because its ProbeToneFrequency is read
                // without a check.
                foreach (var scaling in admittanceScalingsOneZero)
                {
                    admittanceScalingsOneOne.Add(new AdmittanceScaling
                                                     {
                                                         ProbeToneFrequency =
                                                             ConvertProbeToneFrequency(
                                                                 scaling.ProbeToneFrequency), 
                                                         Scaling = scaling.Scaling
                                                     });
                }
            }
            return admittanceScalingsOneOne.ToArray();
        }

        /// <summary>
        /// Follows the same rules as the admittance scalings: a null input gives an empty array,
        /// order is kept, Scaling is copied, and only ProbeToneFrequency goes through the
        /// name-based enum mapping.
        /// </summary>
        private static TimeScaling[] ConvertTimeScalings(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.TimeScaling> timeScalingsOneZero)
        {
            var timeScalingsOneOne = new List<TimeScaling>();
            if (timeScalingsOneZero != null)
            {
                foreach (var timeScaling in timeScalingsOneZero)
                {
                    // If two entries share a frequency, both are kept. Nothing here removes
                    // duplicates or sorts.
                    timeScalingsOneOne.Add(new TimeScaling
                                               {
                                                   ProbeToneFrequency =
                                                       ConvertProbeToneFrequency(timeScaling.ProbeToneFrequency), 
                                                   Scaling = timeScaling.Scaling
                                               });
                }
            }
            return timeScalingsOneOne.ToArray();
        }


        /// <summary>
        /// Used for both the main tympanometry list and each screener item's tympanometry list. A
        /// null input gives an empty array, and the order of the groups is kept.
        /// </summary>
        private static TympanometryDataGroup[] ConvertTympanometryDataGroup(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.TympanometryDataGroup> tympDataOneZero)
        {
            // Each call allocates its own list, so the main data set and every screener item get
            // separate arrays even when their source groups are equal.
            var tympDataOneOne = new List<TympanometryDataGroup>();
            if (tympDataOneZero != null)
            {
                // EarSide, ProbeToneFrequency, TestErrorCode, TestType, PressureRange and
                // Admittance go through the name-based converters. SweepRate, AutoSequence,
                // CurrentTympData, Compensated, Marked, Guid and TestTime are copied as they are.
                foreach (var data in tympDataOneZero)
                {
                    // DataScaling may be null and then stays null. Items goes down to the
                    // per-point converter, which turns a null point list into an empty array.
                    var dataAdd = new TympanometryDataGroup
                                      {
                                          EarSide = ConvertEarSide(data.EarSide),
                                          ProbeToneFrequency = ConvertProbeToneFrequency(data.ProbeToneFrequency),
                                          Marked = data.Marked,
                                          TestErrorCode = ConvertTestErrorCode(data.TestErrorCode),
                                          TestType = ConvertTestType(data.TestType),
                                          SweepRate = data.SweepRate,
                                          PressureRange = ConvertPressureRange(data.PressureRange),
                                          AutoSequence = data.AutoSequence,
                                          CurrentTympData = data.CurrentTympData,
                                          Compensated = data.Compensated,
                                          Admittance = ConvertAdmittance(data.Admittance),
                                          DataScaling = ConvertDataScaling(data.DataScaling),
                                          Items = ConvertTympanometryData(data.Items),
                                          Guid = data.Guid,
                                          TestTime = data.TestTime
                                      };
                    tympDataOneOne.Add(dataAdd);
                }
            }
            // The group count and order match the source. For example, two groups give a
            // two-element array with the first group first.
            return tympDataOneOne.ToArray();
        }

        /// <summary>
        /// A single object rather than a list, so null gives null here, not an empty value.
        /// </summary>
        private static DataScaling ConvertDataScaling(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.DataScaling scalingOneZero)
        {
            if (scalingOneZero == null)
            {
                return null;
            }
            // The two axes are converted independently, so a present X axis with a null Y axis
            // gives a DataScaling whose YAxisScaling is null.
            var dataScalingOneOne = new DataScaling
                                        {
                                            XAxisScaling = ConvertAxisScaling(scalingOneZero.XAxisScaling),
                                            YAxisScaling = ConvertAxisScaling(scalingOneZero.YAxisScaling)
                                        };
            return dataScalingOneOne;
        }

        private static AxisScaling ConvertAxisScaling(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.AxisScaling axisScalingOneZero)
        {
            if (axisScalingOneZero == null)
            {
                return null;
            }
            // Max, Min and Precision are copied as they are. Labels and Ticks each go through the
            // position converter and can each be null on their own.
            var axisScalingOneOne = new AxisScaling
                                        {
                                            Labels = ConvertPosition(axisScalingOneZero.Labels),
                                            Max = axisScalingOneZero.Max,
                                            Min = axisScalingOneZero.Min,
                                            Precision = axisScalingOneZero.Precision,
                                            Ticks = ConvertPosition(axisScalingOneZero.Ticks)
                                        };
            return axisScalingOneOne;
        }

        /// <summary>
        /// Positions must be non-null whenever the Position itself is present, or this throws.
        /// Values is assigned directly, so the new record refers to the same Values object as the
        /// old one.
        /// </summary>
        private static Position ConvertPosition(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Position positionOneZero)
        {
            if (positionOneZero == null)
            {
                return null;
            }
            // Intervals and Precision are copied unchanged, and a new PositionPositions wrapper is
            // created around the existing Values.
            var positionOneOne = new Position
                                     {
                                         Intervals = positionOneZero.Intervals,
                                         Positions = new PositionPositions { Values = positionOneZero.Positions.Values },
                                         Precision = positionOneZero.Precision
                                     };
            return positionOneOne;
        }

        /// <summary>
        /// Converts the individual measurements inside a tympanometry group. A null list gives an
        /// empty array, and order is kept.
        /// </summary>
        private static TympanometryData[] ConvertTympanometryData(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.TympanometryData> tympDataOneZero)
        {
            var tympDataOneOne = new List<TympanometryData>();
            if (tympDataOneZero != null)
            {
                foreach (var data in tympDataOneZero)
                {
                    // The tympanogram type objects are rebuilt only when present, so an absent
                    // type stays null in the newer record rather than becoming an empty element.
                    var tgTypeBg = data.TympanogramTypeBG != null
                                       ? new TympanometryDataTympanogramTypeBG { type = data.TympanogramTypeBG.type }
                                       : null;
                    var tgTypeY = data.TympanogramTypeY != null
                                      ? new TympanometryDataTympanogramTypeY { type = data.TympanogramTypeY.type }
                                      : null;
                    // Points, PressureGradient, StartPressure, Volume, VolumeGradient, Guid and
                    // TestTime are assigned without change. Peaks, TestDirection, TestType,
                    // EarSide and ProbeToneFrequency go through their converters.
                    tympDataOneOne.Add(new TympanometryData
                                           {
                                               EarSide = ConvertEarSide(data.EarSide),
                                               Guid = data.Guid,
                                               Peaks = ConvertTympanometryPeaks(data.Peaks),
                                               Points = data.Points,
                                               PressureGradient = data.PressureGradient,
                                               ProbeToneFrequency = ConvertProbeToneFrequency(data.ProbeToneFrequency),
                                               StartPressure = data.StartPressure,
                                               TestDirection = ConvertTestDirection(data.TestDirection),
                                               TestTime = data.TestTime,
                                               TestType = ConvertTestType(data.TestType),
                                               TympanogramTypeBG = tgTypeBg,
                                               TympanogramTypeY = tgTypeY,
                                               Volume = data.Volume,
                                               VolumeGradient = data.VolumeGradient
                                           });
                }
            }
            return tympDataOneOne.ToArray();
        }

        /// <summary>
        /// The peak converter is shared by tympanometry points and ETF intact points. A null peak
        /// list gives an empty array.
        /// </summary>
        private static TympanometryPeak[] ConvertTympanometryPeaks(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.TympanometryPeak> tympPeaksOneZero)
        {
            var tympPeaksOneOne = new List<TympanometryPeak>();
            if (tympPeaksOneZero != null)
            {
                foreach (var peak in tympPeaksOneZero)
                {
                    // Each peak must be non-null. Admittance is remapped by name and Value is
                    // copied, so a peak keeps its number but may change its admittance label if
                    // the name falls back.
                    tympPeaksOneOne.Add(new TympanometryPeak { Admittance = ConvertAdmittance(peak.Admittance), Value = peak.Value });
                }
            }
            return tympPeaksOneOne.ToArray();
        }

        /// <summary>
        /// Keeps the nested shape: each inner array in the screener's reflex list becomes one
        /// converted inner array, in the same order. A null inner array becomes an empty one, not
        /// null.
        /// </summary>
        private static ReflexDataGroup[][] ConvertReflexDataGroupList(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ReflexDataGroup[]> reflexDataGroupsOneZero)
        {
            // Converts the screener's list of reflex arrays into a jagged array of the same outer
            // length.
            var reflexDataGroupsOneOne = new List<ReflexDataGroup[]>();
            if (reflexDataGroupsOneZero != null)
            {
                foreach (var items in reflexDataGroupsOneZero)
                {
                    // A null inner array is passed on to ConvertReflexDataGroups, whose own null
                    // check turns it into an empty array. For example, a source of [[a, b], null]
                    // becomes [[a', b'], []].
                    reflexDataGroupsOneOne.Add(ConvertReflexDataGroups(items));
                }
            }
            return reflexDataGroupsOneOne.ToArray();
        }

        /// <summary>
        /// The Specified flags are copied alongside their values so that optional start and stop
        /// intensities that were absent stay absent in the newer format, rather than being written
        /// as their default value.
        /// </summary>
        private static ReflexDataGroup[] ConvertReflexDataGroups(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ReflexDataGroup> reflexDataGroupsOneZero)
        {
            // The same converter handles the flat ReflexDataSet of the main data set and each
            // inner array of the screener list.
            var reflexDataGroupsOneOne = new List<ReflexDataGroup>();
            if (reflexDataGroupsOneZero != null)
            {
                foreach (var data in reflexDataGroupsOneZero)
                {
                    // ReflexResult, ReflexTiming, ReflexType, Stimulus, StimulusEar, StimulusType
                    // and TestErrorCode each go through a name-based converter with its own
                    // fallback. AutoSequence, TestId, Threshold, ThresholdLevel and ThresholdSeek
                    // are copied as they are.
                    reflexDataGroupsOneOne.Add(new ReflexDataGroup
                                                   {
                                                       AutoSequence = data.AutoSequence,
                                                       EarSide = ConvertEarSide(data.EarSide),
                                                       Guid = data.Guid,
                                                       Items = ConvertReflexData(data.Items),
                                                       ProbeToneFrequency =
                                                           ConvertProbeToneFrequency(data.ProbeToneFrequency),
                                                       ReflexResult = ConvertReflexResult(data.ReflexResult),
                                                       ReflexTiming = ConvertReflexTiming(data.ReflexTiming),
                                                       ReflexType = ConvertReflexType(data.ReflexType),
                                                       StartIntensity = data.StartIntensity,
                                                       StartIntensitySpecified = data.StartIntensitySpecified,
                                                       Stimulus = ConvertStimulus(data.Stimulus),
                                                       StimulusEar = ConvertStimulusEar(data.StimulusEar),
                                                       StimulusType = ConvertStimulusType(data.StimulusType),
                                                       StopIntensity = data.StopIntensity,
                                                       StopIntensitySpecified = data.StopIntensitySpecified,
                                                       TestErrorCode = ConvertTestErrorCode(data.TestErrorCode),
                                                       TestId = data.TestId,
                                                       TestTime = data.TestTime,
                                                       Threshold = data.Threshold,
                                                       ThresholdLevel = data.ThresholdLevel,
                                                       ThresholdSeek = data.ThresholdSeek
                                                   });
                }
            }
            return reflexDataGroupsOneOne.ToArray();

        }

        /// <summary>
        /// Converts the individual reflex measurements of one group. A null list gives an empty
        /// array, and order is kept.
        /// </summary>
        private static ReflexData[] ConvertReflexData(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ReflexData> reflexDataOneZero)
        {
            var reflexDataOneOne = new List<ReflexData>();
            if (reflexDataOneZero != null)
            {
                foreach (var data in reflexDataOneZero)
                {
                    // At this level, ReflexResult is assigned directly rather than passed through
                    // the name-based converter used for the group-level ReflexResult. Peak,
                    // Points, Pressure, IntensityLevel, OnTime and OffTime are also copied
                    // unchanged.
                    reflexDataOneOne.Add(new ReflexData
                                             {
                                                 EarSide = ConvertEarSide(data.EarSide),
                                                 Guid = data.Guid,
                                                 IntensityLevel = data.IntensityLevel,
                                                 OffTime = data.OffTime,
                                                 OnTime = data.OnTime,
                                                 Peak = data.Peak,
                                                 Points = data.Points,
                                                 Pressure = data.Pressure,
                                                 ProbeToneFrequency =
                                                     ConvertProbeToneFrequency(data.ProbeToneFrequency),
                                                 ReflexResult = data.ReflexResult,
                                                 Stimulus = ConvertStimulus(data.Stimulus),
                                                 StimulusEar = ConvertStimulusEar(data.StimulusEar),
                                                 StimulusType = ConvertStimulusType(data.StimulusType),
                                                 TestTime = data.TestTime
                                             });
                }
            }
            return reflexDataOneOne.ToArray();
        }

        /// <summary>
        /// Decay groups carry fewer fields than reflex groups. Only AutoSequence, EarSide, Guid,
        /// Items, ProbeToneFrequency, ReflexResult, TestErrorCode and TestTime are set here.
        /// </summary>
        private static ReflexDecayDataGroup[] ConvertReflexDecayDataGroups(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ReflexDecayDataGroup> reflexDecayDataGroupsOneZero)
        {
            var reflexDecayDataGroupsOneOne = new List<ReflexDecayDataGroup>();
            if (reflexDecayDataGroupsOneZero != null)
            {
                foreach (var data in reflexDecayDataGroupsOneZero)
                {
                    // The group-level ReflexResult goes through the same converter as reflex
                    // groups, so an unmatched name ends as NR.
                    reflexDecayDataGroupsOneOne.Add(new ReflexDecayDataGroup
                                                        {
                                                            AutoSequence = data.AutoSequence,
                                                            EarSide = ConvertEarSide(data.EarSide),
                                                            Guid = data.Guid,
                                                            Items = ConvertReflexDecayData(data.Items),
                                                            ProbeToneFrequency =
                                                                ConvertProbeToneFrequency(data.ProbeToneFrequency),
                                                            ReflexResult = ConvertReflexResult(data.ReflexResult),
                                                            TestErrorCode = ConvertTestErrorCode(data.TestErrorCode),
                                                            TestTime = data.TestTime
                                                        });
                }
            }
            return reflexDecayDataGroupsOneOne.ToArray();

        }

        /// <summary>
        /// Reflex-decay points carry no StimulusType, unlike reflex points, so none is set here.
        /// </summary>
        private static ReflexDecayData[] ConvertReflexDecayData(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ReflexDecayData> reflexDecayDataOneZero)
        {
            var reflexDecayDataOneOne = new List<ReflexDecayData>();
            if (reflexDecayDataOneZero != null)
            {
                foreach (var data in reflexDecayDataOneZero)
                {
                    // Decay, Peak, Points, Pressure, IntensityLevel, OnTime and OffTime are copied
                    // as they are. As with reflex points, the point-level ReflexResult is assigned
                    // directly.
                    reflexDecayDataOneOne.Add(new ReflexDecayData
                                                  {
                                                      Decay = data.Decay,
                                                      EarSide = ConvertEarSide(data.EarSide),
                                                      Guid = data.Guid,
                                                      IntensityLevel = data.IntensityLevel,
                                                      OffTime = data.OffTime,
                                                      OnTime = data.OnTime,
                                                      Peak = data.Peak,
                                                      Points = data.Points,
                                                      Pressure = data.Pressure,
                                                      ProbeToneFrequency =
                                                          ConvertProbeToneFrequency(data.ProbeToneFrequency),
                                                      ReflexResult = data.ReflexResult,
                                                      Stimulus = ConvertStimulus(data.Stimulus),
                                                      StimulusEar = ConvertStimulusEar(data.StimulusEar),
                                                      TestTime = data.TestTime
                                                  });
                }
            }
            return reflexDecayDataOneOne.ToArray();
        }

        /// <summary>
        /// An intact ETF group sets the same fields as a tympanometry group, but its Items go to
        /// the ETF intact point converter instead of the tympanometry point converter.
        /// </summary>
        private static EtfIntactDataGroup[] ConvertEtfIntactDataGroups(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.EtfIntactDataGroup> etfIntactDataGroupsOneZero)
        {
            var etfIntactDataGroupsOneOne = new List<EtfIntactDataGroup>();
            if (etfIntactDataGroupsOneZero != null)
            {
                foreach (var data in etfIntactDataGroupsOneZero)
                {
                    // DataScaling uses the shared converter, so a null scaling stays null, while a
                    // present scaling with a present Position must have non-null Positions.
                    etfIntactDataGroupsOneOne.Add(new EtfIntactDataGroup
                                                      {
                                                          Admittance = ConvertAdmittance(data.Admittance),
                                                          AutoSequence = data.AutoSequence,
                                                          Compensated = data.Compensated,
                                                          CurrentTympData = data.CurrentTympData,
                                                          DataScaling = ConvertDataScaling(data.DataScaling),
                                                          EarSide = ConvertEarSide(data.EarSide),
                                                          Guid = data.Guid,
                                                          Items = ConvertEtfIntactData(data.Items),
                                                          Marked = data.Marked,
                                                          PressureRange = ConvertPressureRange(data.PressureRange),
                                                          ProbeToneFrequency =
                                                              ConvertProbeToneFrequency(data.ProbeToneFrequency),
                                                          SweepRate = data.SweepRate,
                                                          TestErrorCode = ConvertTestErrorCode(data.TestErrorCode),
                                                          TestTime = data.TestTime,
                                                          TestType = ConvertTestType(data.TestType)
                                                      });
                }
            }
            return etfIntactDataGroupsOneOne.ToArray();

        }

        /// <summary>
        /// ETF intact points reuse the tympanometry peak converter and add a Shifts list. A null
        /// point list gives an empty array.
        /// </summary>
        private static EtfIntactData[] ConvertEtfIntactData(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.EtfIntactData> etfIntactDataOneZero)
        {
            var etfIntactDataOneOne = new List<EtfIntactData>();
            if (etfIntactDataOneZero != null)
            {
                foreach (var data in etfIntactDataOneZero)
                {
                    // PressureSpecified is copied so that an absent Pressure stays absent after
                    // conversion.
                    etfIntactDataOneOne.Add(new EtfIntactData
                                                {
                                                    EarSide = ConvertEarSide(data.EarSide),
                                                    Guid = data.Guid,
                                                    Peaks = ConvertTympanometryPeaks(data.Peaks),
                                                    Points = data.Points,
                                                    Pressure = data.Pressure,
                                                    PressureGradient = data.PressureGradient,
                                                    PressureSpecified = data.PressureSpecified,
                                                    ProbeToneFrequency = ConvertProbeToneFrequency(data.ProbeToneFrequency),
                                                    Shifts = ConvertShifts(data.Shifts),
                                                    StartPressure = data.StartPressure,
                                                    TestDirection = ConvertTestDirection(data.TestDirection),
                                                    TestErrorCode = ConvertTestErrorCode(data.TestErrorCode),
                                                    TestTime = data.TestTime,
                                                    TestType = ConvertTestType(data.TestType),
                                                    Volume = data.Volume,
                                                    VolumeGradient = data.VolumeGradient
                                                });
                }
            }
            return etfIntactDataOneOne.ToArray();
        }

        /// <summary>
        /// A null shift list gives an empty array. Each shift must be non-null because its fields
        /// are read without a check.
        /// </summary>
        private static Shift[] ConvertShifts(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Shift> shiftsOneZero)
        {
            var shiftsOneOne = new List<Shift>();
            if (shiftsOneZero != null)
            {
                foreach (var data in shiftsOneZero)
                {
                    // Dapa is copied unchanged and only Admittance is remapped by name.
                    shiftsOneOne.Add(new Shift
                                         {
                                             Admittance = ConvertAdmittance(data.Admittance),
                                             Dapa = data.Dapa
                                         });
                }
            }
            return shiftsOneOne.ToArray();
        }

        /// <summary>
        /// Perforated ETF data goes straight from the data set to points, with no group wrapper. A
        /// null list gives an empty array.
        /// </summary>
        private static EtfPerforatedData[] ConvertEtfPerforatedData(IEnumerable<ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.EtfPerforatedData> etfPerforatedDataOneZero)
        {
            var etfPerforatedDataOneOne = new List<EtfPerforatedData>();
            if (etfPerforatedDataOneZero != null)
            {
                foreach (var data in etfPerforatedDataOneZero)
                {
                    // ClosedPoints, OpenPoints, Points, Duration, MaxPressure, Marked, Guid and
                    // TestTime are copied as they are. DataScaling shares the converter used by
                    // the tympanometry and intact ETF groups.
                    etfPerforatedDataOneOne.Add(new EtfPerforatedData
                                                    {
                                                        ClosedPoints = data.ClosedPoints,
                                                        DataScaling = ConvertDataScaling(data.DataScaling),
                                                        Duration = data.Duration,
                                                        EarSide = ConvertEarSide(data.EarSide),
                                                        Guid = data.Guid,
                                                        Marked = data.Marked,
                                                        MaxPressure = data.MaxPressure,
                                                        OpenPoints = data.OpenPoints,
                                                        Points = data.Points,
                                                        ProbeToneFrequency =
                                                            ConvertProbeToneFrequency(data.ProbeToneFrequency),
                                                        TestErrorCode = ConvertTestErrorCode(data.TestErrorCode),
                                                        TestTime = data.TestTime,
                                                        TestType = ConvertTestType(data.TestType)
                                                    });
                }
            }
            return etfPerforatedDataOneOne.ToArray();
        }

        /// <summary>
        /// An unmatched gradient name falls back to Off.
        /// </summary>
        private static Gradient ConvertGradient(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Gradient gradientOneZero)
        {
            Gradient gradientOneOne;
            // The mapping is by member name, not numeric value: the older value is turned into
            // text and parsed as the newer enum. A member renamed or dropped in the newer format
            // fails to parse and takes the fallback, and a member whose name matches but whose
            // number differs still maps correctly by name.
            if (!Enum.TryParse((gradientOneZero.ToString()), out gradientOneOne))
            {
                // This line runs only when TryParse returns false. An older value with no named
                // member prints as digits, such as "7", and Enum.TryParse accepts digit strings,
                // so that value keeps its number instead of reaching this line.
                gradientOneOne = Gradient.Off;
            }
            return gradientOneOne;
        }

        /// <summary>
        /// An unmatched admittance name falls back to Y.
        /// </summary>
        private static Admittance ConvertAdmittance(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Admittance admittanceOneZero)
        {
            // The same name-based pattern as ConvertGradient. An older value whose name is also a
            // member of the newer Admittance maps to that member, and any other name gives Y.
            Admittance admittanceOneOne;
            // This TryParse overload has no ignoreCase argument, so it matches case-sensitively.
            // Two names that differ only in letter case do not match and take the fallback.
            if (!Enum.TryParse((admittanceOneZero.ToString()), out admittanceOneOne))
            {
                admittanceOneOne = Admittance.Y;
            }
            return admittanceOneOne;
        }

        /// <summary>
        /// An unmatched frequency name falls back to Item0Hz.
        /// </summary>
        private static ProbeToneFrequency ConvertProbeToneFrequency(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ProbeToneFrequency frequencyOneZero)
        {
            ProbeToneFrequency frequencyOneOne;
            // Frequency members are matched by their enum member name, not by any number in that
            // name. If the newer enum lacks a member with exactly the same name, the result is
            // Item0Hz.
            if (!Enum.TryParse((frequencyOneZero.ToString()), out frequencyOneOne))
            {
                frequencyOneOne = ProbeToneFrequency.Item0Hz;
            }
            return frequencyOneOne;
        }

        /// <summary>
        /// An unmatched ear side falls back to Both.
        /// </summary>
        private static EarSide ConvertEarSide(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.EarSide earSideOneZero)
        {
            EarSide earSideOneOne;
            // For example, an older value named Both prints as "Both" and parses to the newer
            // Both. A name the newer EarSide lacks makes TryParse return false and also lands on
            // Both, so the two cases look the same after conversion.
            if (!Enum.TryParse((earSideOneZero.ToString()), out earSideOneOne))
            {
                earSideOneOne = EarSide.Both;
            }
            return earSideOneOne;
        }

        /// <summary>
        /// An unmatched direction falls back to PositiveToNegative.
        /// </summary>
        private static TestDirection ConvertTestDirection(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.TestDirection testDirectionOneZero)
        {
            TestDirection testDirectionOneOne;
            // Used for tympanometry points and ETF intact points. An unmatched name ends as
            // PositiveToNegative.
            if (!Enum.TryParse((testDirectionOneZero.ToString()), out testDirectionOneOne))
            {
                testDirectionOneOne = TestDirection.PositiveToNegative;
            }
            return testDirectionOneOne;
        }

        /// <summary>
        /// An unmatched test type falls back to Undefined.
        /// </summary>
        private static TestType ConvertTestType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.TestType testTypeOneZero)
        {
            TestType testTypeOneOne;
            // Undefined is used both by this fallback and by any older value actually named
            // Undefined, so the two cases look the same after conversion.
            if (!Enum.TryParse((testTypeOneZero.ToString()), out testTypeOneOne))
            {
                testTypeOneOne = TestType.Undefined;
            }
            return testTypeOneOne;
        }

        private static PressureRange ConvertPressureRange(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.PressureRange pressureRangeOneZero)
        {
            // The initial value is overwritten by TryParse, so the assignment in the if block is
            // what gives Normal on failure.
            PressureRange pressureRangeOneOne = PressureRange.Normal;
            if (!Enum.TryParse((pressureRangeOneZero.ToString()), out pressureRangeOneOne))
            {
                // Sets the fallback after a failed parse. The group converters that call this rely
                // on it to always return a PressureRange, never to throw.
                pressureRangeOneOne = PressureRange.Normal;
            }
            return pressureRangeOneOne;
        }

        private static ReflexResult ConvertReflexResult(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ReflexResult reflexResultOneZero)
        {
            ReflexResult reflexResultOneOne = ReflexResult.DNT;
            // Enum.TryParse overwrites the out variable even when it fails, so the
            // ReflexResult.DNT initial value is never returned; an unparsed value falls back to
            // NR.
            if (!Enum.TryParse((reflexResultOneZero.ToString()), out reflexResultOneOne))
            {
                reflexResultOneOne = ReflexResult.NR;
            }
            return reflexResultOneOne;
        }

        private static ReflexTiming ConvertReflexTiming(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ReflexTiming reflexTimingOneZero)
        {
            // The Auto given here does not survive a failed parse on its own. The assignment
            // inside the if block is what makes an unmatched timing come out as Auto.
            ReflexTiming reflexTimingOneOne = ReflexTiming.Auto;
            if (!Enum.TryParse((reflexTimingOneZero.ToString()), out reflexTimingOneOne))
            {
                reflexTimingOneOne = ReflexTiming.Auto;
            }
            return reflexTimingOneOne;
        }

        private static ReflexType ConvertReflexType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ReflexType reflexTypeOneZero)
        {
            ReflexType reflexTypeOneOne = ReflexType.Growth;
            // The initial Growth is always overwritten by TryParse; an unmatched value ends as
            // Threshold, not Growth.
            if (!Enum.TryParse((reflexTypeOneZero.ToString()), out reflexTypeOneOne))
            {
                reflexTypeOneOne = ReflexType.Threshold;
            }
            return reflexTypeOneOne;
        }

        private static Stimulus ConvertStimulus(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Stimulus stimulusOneZero)
        {
            // Used by reflex groups, reflex points and reflex-decay points. An unmatched stimulus
            // name comes out as None.
            Stimulus stimulusOneOne = Stimulus.None;
            if (!Enum.TryParse((stimulusOneZero.ToString()), out stimulusOneOne))
            {
                stimulusOneOne = Stimulus.None;
            }
            return stimulusOneOne;
        }

        private static StimulusEar ConvertStimulusEar(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.StimulusEar stimulusEarOneZero)
        {
            StimulusEar stimulusEarOneOne = StimulusEar.Ipsi;
            // The initial Ipsi is always overwritten by TryParse; an unmatched value ends as None,
            // not Ipsi.
            if (!Enum.TryParse((stimulusEarOneZero.ToString()), out stimulusEarOneOne))
            {
                stimulusEarOneOne = StimulusEar.None;
            }
            return stimulusEarOneOne;
        }

        private static StimulusType ConvertStimulusType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.StimulusType stimulusTypeOneZero)
        {
            // Used by reflex groups and reflex points. An unmatched stimulus type comes out as
            // None.
            StimulusType stimulusTypeOneOne = StimulusType.None;
            if (!Enum.TryParse((stimulusTypeOneZero.ToString()), out stimulusTypeOneOne))
            {
                stimulusTypeOneOne = StimulusType.None;
            }
            return stimulusTypeOneOne;
        }

        /// <summary>
        /// An unmatched error code becomes NoError, so an error the newer format cannot name is
        /// recorded as no error.
        /// </summary>
        private static TestErrorCode ConvertTestErrorCode(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.TestErrorCode testErrorCodeOneZero)
        {
            TestErrorCode testErrorCodeOneOne = TestErrorCode.NoError;
            // As in the other enum converters, an older value with no named member prints as
            // digits and TryParse accepts them, so such a value keeps its number rather than
            // becoming NoError.
            if (!Enum.TryParse((testErrorCodeOneZero.ToString()), out testErrorCodeOneOne))
            {
                testErrorCodeOneOne = TestErrorCode.NoError;
            }
            return testErrorCodeOneOne;
        }
    }
}
