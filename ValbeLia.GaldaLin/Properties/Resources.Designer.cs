namespace ValbeLia.GaldaLin.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValbeLia.GaldaLin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Audiometry Transducer.
        /// </summary>
        internal static string ACPhrase {
            get {
                return ResourceManager.GetString("ACPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adult(18+).
        /// </summary>
        internal static string AgeGroupAdult {
            get {
                return ResourceManager.GetString("AgeGroupAdult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Child(10-18).
        /// </summary>
        internal static string AgeGroupChild10_18 {
            get {
                return ResourceManager.GetString("AgeGroupChild10_18", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Child(7-10).
        /// </summary>
        internal static string AgeGroupChild7_10 {
            get {
                return ResourceManager.GetString("AgeGroupChild7_10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aided.
        /// </summary>
        internal static string Aided {
            get {
                return ResourceManager.GetString("Aided", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Air Transducer.
        /// </summary>
        internal static string AirConductorPhrase {
            get {
                return ResourceManager.GetString("AirConductorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alternate.
        /// </summary>
        internal static string Alternate {
            get {
                return ResourceManager.GetString("Alternate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AMTAS Flex.
        /// </summary>
        internal static string AmtasFlex {
            get {
                return ResourceManager.GetString("AmtasFlex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Asymmetric.
        /// </summary>
        internal static string AsymmetricPhrase {
            get {
                return ResourceManager.GetString("AsymmetricPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audiometry Classification.
        /// </summary>
        internal static string AudiometryClassificationPhrase {
            get {
                return ResourceManager.GetString("AudiometryClassificationPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audiometry Screening Report.
        /// </summary>
        internal static string AudiometryScreeningPhrase {
            get {
                return ResourceManager.GetString("AudiometryScreeningPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audiometry Session Information.
        /// </summary>
        internal static string AudiometrySessionInformationPhrase {
            get {
                return ResourceManager.GetString("AudiometrySessionInformationPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio Star.
        /// </summary>
        internal static string AudioStar {
            get {
                return ResourceManager.GetString("AudioStar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automated audiometry.
        /// </summary>
        internal static string AutomatedAudiometry {
            get {
                return ResourceManager.GetString("AutomatedAudiometry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auxiliary Signal.
        /// </summary>
        internal static string AuxiliarySignalPhrase {
            get {
                return ResourceManager.GetString("AuxiliarySignalPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bone Transducer.
        /// </summary>
        internal static string BCPhrase {
            get {
                return ResourceManager.GetString("BCPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Basic Speech Discrimination.
        /// </summary>
        internal static string BkbPhrase {
            get {
                return ResourceManager.GetString("BkbPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bone.
        /// </summary>
        internal static string Bone {
            get {
                return ResourceManager.GetString("Bone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bone.
        /// </summary>
        internal static string BoneConductorPhrase {
            get {
                return ResourceManager.GetString("BoneConductorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bone-Mastoid.
        /// </summary>
        internal static string BoneMastoidConductorPhrase {
            get {
                return ResourceManager.GetString("BoneMastoidConductorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bone.
        /// </summary>
        internal static string BonePhrase {
            get {
                return ResourceManager.GetString("BonePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Both Left and Right.
        /// </summary>
        internal static string BothLeftAndRight {
            get {
                return ResourceManager.GetString("BothLeftAndRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot Determine.
        /// </summary>
        internal static string CannotDetermine {
            get {
                return ResourceManager.GetString("CannotDetermine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cochlear Implant.
        /// </summary>
        internal static string CochlearImplantPhrase {
            get {
                return ResourceManager.GetString("CochlearImplantPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compact Disc.
        /// </summary>
        internal static string CompactDisc {
            get {
                return ResourceManager.GetString("CompactDisc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conductive.
        /// </summary>
        internal static string ConductivePhrase {
            get {
                return ResourceManager.GetString("ConductivePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to dB.
        /// </summary>
        internal static string Db {
            get {
                return ResourceManager.GetString("Db", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;Did not test&gt;.
        /// </summary>
        internal static string DidNotTestPhrase {
            get {
                return ResourceManager.GetString("DidNotTestPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ExtA.
        /// </summary>
        internal static string ExtA {
            get {
                return ResourceManager.GetString("ExtA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ExtB.
        /// </summary>
        internal static string ExtB {
            get {
                return ResourceManager.GetString("ExtB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fail.
        /// </summary>
        internal static string FailPhrase {
            get {
                return ResourceManager.GetString("FailPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderate to Mild.
        /// </summary>
        internal static string FairPhrase {
            get {
                return ResourceManager.GetString("FairPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flat.
        /// </summary>
        internal static string FlatHearingLossPhrase {
            get {
                return ResourceManager.GetString("FlatHearingLossPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forehead.
        /// </summary>
        internal static string ForeheadPhrase {
            get {
                return ResourceManager.GetString("ForeheadPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Free Field.
        /// </summary>
        internal static string FreeFieldPhrase {
            get {
                return ResourceManager.GetString("FreeFieldPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full Frequency Audiometry.
        /// </summary>
        internal static string FullFrequencyAudiometry {
            get {
                return ResourceManager.GetString("FullFrequencyAudiometry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full.
        /// </summary>
        internal static string FullPhrase {
            get {
                return ResourceManager.GetString("FullPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General Description of Results.
        /// </summary>
        internal static string GenericDescriptionPhrase {
            get {
                return ResourceManager.GetString("GenericDescriptionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Good.
        /// </summary>
        internal static string GoodPhrase {
            get {
                return ResourceManager.GetString("GoodPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IXTADOR 39/61.
        /// </summary>
        internal static string Ixtador39 {
            get {
                return ResourceManager.GetString("Ixtador39", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IXTADOR 61/70.
        /// </summary>
        internal static string Ixtador61 {
            get {
                return ResourceManager.GetString("Ixtador61", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Headphones.
        /// </summary>
        internal static string HeadphonesPhrase {
            get {
                return ResourceManager.GetString("HeadphonesPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hearing Aid.
        /// </summary>
        internal static string HearingAidPhrase {
            get {
                return ResourceManager.GetString("HearingAidPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hearing Level.
        /// </summary>
        internal static string HearingLevel {
            get {
                return ResourceManager.GetString("HearingLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to High Frequency Audiometry.
        /// </summary>
        internal static string HighFrequencyAudiometry {
            get {
                return ResourceManager.GetString("HighFrequencyAudiometry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 10-16 kHz.
        /// </summary>
        internal static string HighHzHeadphonesPhrase {
            get {
                return ResourceManager.GetString("HighHzHeadphonesPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hz.
        /// </summary>
        internal static string Hz {
            get {
                return ResourceManager.GetString("Hz", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert.
        /// </summary>
        internal static string Insert {
            get {
                return ResourceManager.GetString("Insert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert.
        /// </summary>
        internal static string InsertPhonePhrase {
            get {
                return ResourceManager.GetString("InsertPhonePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inserts.
        /// </summary>
        internal static string InsertsPhrase {
            get {
                return ResourceManager.GetString("InsertsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left.
        /// </summary>
        internal static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mastoid.
        /// </summary>
        internal static string MastoidPhrase {
            get {
                return ResourceManager.GetString("MastoidPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mic.
        /// </summary>
        internal static string Mic {
            get {
                return ResourceManager.GetString("Mic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microphone.
        /// </summary>
        internal static string MicrophonePhrase {
            get {
                return ResourceManager.GetString("MicrophonePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mild to Moderate.
        /// </summary>
        internal static string MildModerateSeverityPhrase {
            get {
                return ResourceManager.GetString("MildModerateSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mild to Normal.
        /// </summary>
        internal static string MildNormalSeverityPhrase {
            get {
                return ResourceManager.GetString("MildNormalSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mild.
        /// </summary>
        internal static string MildPhrase {
            get {
                return ResourceManager.GetString("MildPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mild to Severe.
        /// </summary>
        internal static string MildSevereSeverityPhrase {
            get {
                return ResourceManager.GetString("MildSevereSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mild.
        /// </summary>
        internal static string MildSeveritySeverityPhrase {
            get {
                return ResourceManager.GetString("MildSeveritySeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mixed.
        /// </summary>
        internal static string MixedPhrase {
            get {
                return ResourceManager.GetString("MixedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderately Severe.
        /// </summary>
        internal static string ModeratelySeverePhrase {
            get {
                return ResourceManager.GetString("ModeratelySeverePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderate to Mild.
        /// </summary>
        internal static string ModerateMildSeverityPhrase {
            get {
                return ResourceManager.GetString("ModerateMildSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderate to Normal.
        /// </summary>
        internal static string ModerateNormalSeverityPhrase {
            get {
                return ResourceManager.GetString("ModerateNormalSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderate.
        /// </summary>
        internal static string ModeratePhrase {
            get {
                return ResourceManager.GetString("ModeratePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderate to Severe.
        /// </summary>
        internal static string ModerateSevereSeverityPhrase {
            get {
                return ResourceManager.GetString("ModerateSevereSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderate.
        /// </summary>
        internal static string ModerateSeverityPhrase {
            get {
                return ResourceManager.GetString("ModerateSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Monosyllabic Words.
        /// </summary>
        internal static string MonoSyllabicWordsPhrase {
            get {
                return ResourceManager.GetString("MonoSyllabicWordsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Most Comfortable.
        /// </summary>
        internal static string MostComfortableListening {
            get {
                return ResourceManager.GetString("MostComfortableListening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Most Comfortable Listening Level.
        /// </summary>
        internal static string MostComfortableListeningLevel {
            get {
                return ResourceManager.GetString("MostComfortableListeningLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multiple.
        /// </summary>
        internal static string Multiple {
            get {
                return ResourceManager.GetString("Multiple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multisyllabic Words.
        /// </summary>
        internal static string MultiSyllabicWordsPhrase {
            get {
                return ResourceManager.GetString("MultiSyllabicWordsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Narrow Band.
        /// </summary>
        internal static string NarrowbandNoise {
            get {
                return ResourceManager.GetString("NarrowbandNoise", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Negative.
        /// </summary>
        internal static string Negative {
            get {
                return ResourceManager.GetString("Negative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Condition To Report.
        /// </summary>
        internal static string NoConditionPhrase {
            get {
                return ResourceManager.GetString("NoConditionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Response.
        /// </summary>
        internal static string NoResponsePhrase {
            get {
                return ResourceManager.GetString("NoResponsePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal.
        /// </summary>
        internal static string NormalHearingPhrase {
            get {
                return ResourceManager.GetString("NormalHearingPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal to Mild.
        /// </summary>
        internal static string NormalMildSeverityPhrase {
            get {
                return ResourceManager.GetString("NormalMildSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal to Moderate.
        /// </summary>
        internal static string NormalModerateSeverityPhrase {
            get {
                return ResourceManager.GetString("NormalModerateSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal.
        /// </summary>
        internal static string NormalPhrase {
            get {
                return ResourceManager.GetString("NormalPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal to Severe.
        /// </summary>
        internal static string NormalSevereSeverityPhrase {
            get {
                return ResourceManager.GetString("NormalSevereSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal.
        /// </summary>
        internal static string NormalSeverityPhrase {
            get {
                return ResourceManager.GetString("NormalSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Signal Applied.
        /// </summary>
        internal static string NoSignalAppliedPhrase {
            get {
                return ResourceManager.GetString("NoSignalAppliedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Signal Output.
        /// </summary>
        internal static string NoSignalOutputPhrase {
            get {
                return ResourceManager.GetString("NoSignalOutputPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Numbers.
        /// </summary>
        internal static string Numbers {
            get {
                return ResourceManager.GetString("Numbers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other.
        /// </summary>
        internal static string OtherPhrase {
            get {
                return ResourceManager.GetString("OtherPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outside.
        /// </summary>
        internal static string OutsidePhrase {
            get {
                return ResourceManager.GetString("OutsidePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pass.
        /// </summary>
        internal static string PassPhrase {
            get {
                return ResourceManager.GetString("PassPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peaked.
        /// </summary>
        internal static string PeakedHearingLossPhrase {
            get {
                return ResourceManager.GetString("PeakedHearingLossPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pedestal Noise.
        /// </summary>
        internal static string PedNoise {
            get {
                return ResourceManager.GetString("PedNoise", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pello Warble.
        /// </summary>
        internal static string Pello {
            get {
                return ResourceManager.GetString("Pello", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone.
        /// </summary>
        internal static string Phone {
            get {
                return ResourceManager.GetString("Phone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poor.
        /// </summary>
        internal static string PoorPhrase {
            get {
                return ResourceManager.GetString("PoorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Positive.
        /// </summary>
        internal static string Positive {
            get {
                return ResourceManager.GetString("Positive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pressed Response.
        /// </summary>
        internal static string Pressed {
            get {
                return ResourceManager.GetString("Pressed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profound.
        /// </summary>
        internal static string ProfoundPhrase {
            get {
                return ResourceManager.GetString("ProfoundPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profound to Severe.
        /// </summary>
        internal static string ProfoundSevereSeverityPhrase {
            get {
                return ResourceManager.GetString("ProfoundSevereSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profound.
        /// </summary>
        internal static string ProfoundSeverityPhrase {
            get {
                return ResourceManager.GetString("ProfoundSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pulsed.
        /// </summary>
        internal static string Pulsed {
            get {
                return ResourceManager.GetString("Pulsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pure Tone High Frequency.
        /// </summary>
        internal static string PureToneHighFrequency {
            get {
                return ResourceManager.GetString("PureToneHighFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pure Tone Low Frequency.
        /// </summary>
        internal static string PureToneLowFrequency {
            get {
                return ResourceManager.GetString("PureToneLowFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pure Tone.
        /// </summary>
        internal static string PureTonePhrase {
            get {
                return ResourceManager.GetString("PureTonePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quick Sentence-In-Noise.
        /// </summary>
        internal static string QuickSINPhrase {
            get {
                return ResourceManager.GetString("QuickSINPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recorded.
        /// </summary>
        internal static string Recorded {
            get {
                return ResourceManager.GetString("Recorded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Released.
        /// </summary>
        internal static string Released {
            get {
                return ResourceManager.GetString("Released", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deutsch.
        /// </summary>
        internal static string Resources_de {
            get {
                return ResourceManager.GetString("Resources_de", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Español.
        /// </summary>
        internal static string Resources_es {
            get {
                return ResourceManager.GetString("Resources_es", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Français.
        /// </summary>
        internal static string Resources_fr {
            get {
                return ResourceManager.GetString("Resources_fr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Italiano.
        /// </summary>
        internal static string Resources_it {
            get {
                return ResourceManager.GetString("Resources_it", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 한국어(Korean).
        /// </summary>
        internal static string Resources_ko {
            get {
                return ResourceManager.GetString("Resources_ko", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Português (Portuguese).
        /// </summary>
        internal static string Resources_pt {
            get {
                return ResourceManager.GetString("Resources_pt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Русский (Russian).
        /// </summary>
        internal static string Resources_ru {
            get {
                return ResourceManager.GetString("Resources_ru", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 简体中文 (Simplified Chinese).
        /// </summary>
        internal static string Resources_zh_Hans {
            get {
                return ResourceManager.GetString("Resources_zh_Hans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Right.
        /// </summary>
        internal static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rising.
        /// </summary>
        internal static string RisingHearingLossPhrase {
            get {
                return ResourceManager.GetString("RisingHearingLossPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sensorineural or Mixed.
        /// </summary>
        internal static string SensorineuralOrMixedPhrase {
            get {
                return ResourceManager.GetString("SensorineuralOrMixedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sensorineural.
        /// </summary>
        internal static string SensorineuralPhrase {
            get {
                return ResourceManager.GetString("SensorineuralPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Percentage.
        /// </summary>
        internal static string SentenceRecognitionScore {
            get {
                return ResourceManager.GetString("SentenceRecognitionScore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Percent of Words Correct.
        /// </summary>
        internal static string SentenceRecognitionScoreAudiogram {
            get {
                return ResourceManager.GetString("SentenceRecognitionScoreAudiogram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sentences.
        /// </summary>
        internal static string Sentences {
            get {
                return ResourceManager.GetString("Sentences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Severe to Mild.
        /// </summary>
        internal static string SevereMildSeverityPhrase {
            get {
                return ResourceManager.GetString("SevereMildSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Severe to Moderate.
        /// </summary>
        internal static string SevereModerateSeverityPhrase {
            get {
                return ResourceManager.GetString("SevereModerateSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Severe to Normal.
        /// </summary>
        internal static string SevereNormalSeverityPhrase {
            get {
                return ResourceManager.GetString("SevereNormalSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Severe.
        /// </summary>
        internal static string SeverePhrase {
            get {
                return ResourceManager.GetString("SeverePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Severe to Profound.
        /// </summary>
        internal static string SevereProfoundSeverityPhrase {
            get {
                return ResourceManager.GetString("SevereProfoundSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Severe.
        /// </summary>
        internal static string SevereSeverityPhrase {
            get {
                return ResourceManager.GetString("SevereSeverityPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        internal static string ShortNo {
            get {
                return ResourceManager.GetString("ShortNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        internal static string ShortYes {
            get {
                return ResourceManager.GetString("ShortYes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Single.
        /// </summary>
        internal static string Single {
            get {
                return ResourceManager.GetString("Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SISI.
        /// </summary>
        internal static string Sisi {
            get {
                return ResourceManager.GetString("Sisi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Slight.
        /// </summary>
        internal static string SlightPhrase {
            get {
                return ResourceManager.GetString("SlightPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sloping.
        /// </summary>
        internal static string SlopingHearingLossPhrase {
            get {
                return ResourceManager.GetString("SlopingHearingLossPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker.
        /// </summary>
        internal static string Speaker {
            get {
                return ResourceManager.GetString("Speaker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker.
        /// </summary>
        internal static string SpeakerPhrase {
            get {
                return ResourceManager.GetString("SpeakerPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech.
        /// </summary>
        internal static string Speech {
            get {
                return ResourceManager.GetString("Speech", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Detail of Speech Audiometery.
        /// </summary>
        internal static string SpeechAudiometeryDetailsPhrase {
            get {
                return ResourceManager.GetString("SpeechAudiometeryDetailsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech Audiometry.
        /// </summary>
        internal static string SpeechAudiometeryPhrase {
            get {
                return ResourceManager.GetString("SpeechAudiometeryPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The percentage of  words or phonemes correctly identified.
        /// </summary>
        internal static string SpeechCurvePointPhrase {
            get {
                return ResourceManager.GetString("SpeechCurvePointPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specified presentation level at which subject can hear a monosyllabic word, 50% of the time..
        /// </summary>
        internal static string SpeechDetectionThreshold {
            get {
                return ResourceManager.GetString("SpeechDetectionThreshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech Measurement.
        /// </summary>
        internal static string SpeechMeasurementPhrase {
            get {
                return ResourceManager.GetString("SpeechMeasurementPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech Noise.
        /// </summary>
        internal static string SpeechNoise {
            get {
                return ResourceManager.GetString("SpeechNoise", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The percentage of words or phonemes correctly identified at specified presentation level.
        /// </summary>
        internal static string SpeechPointPhrase {
            get {
                return ResourceManager.GetString("SpeechPointPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specified presentation level at which subject can hear spondee words, 50% of the time..
        /// </summary>
        internal static string SpeechReceptionThreshold {
            get {
                return ResourceManager.GetString("SpeechReceptionThreshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech Test.
        /// </summary>
        internal static string SpeechTestPhrase {
            get {
                return ResourceManager.GetString("SpeechTestPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standard Audiometry.
        /// </summary>
        internal static string StandardAudiometry {
            get {
                return ResourceManager.GetString("StandardAudiometry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standard and High Frequency Audiometry.
        /// </summary>
        internal static string StandardorHighFrequencyAudiometeryPhrase {
            get {
                return ResourceManager.GetString("StandardorHighFrequencyAudiometeryPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standard.
        /// </summary>
        internal static string StandardPhrase {
            get {
                return ResourceManager.GetString("StandardPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Steady.
        /// </summary>
        internal static string Steady {
            get {
                return ResourceManager.GetString("Steady", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stenger Test.
        /// </summary>
        internal static string StengerTestPhrase {
            get {
                return ResourceManager.GetString("StengerTestPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Symmetric.
        /// </summary>
        internal static string SymmetricPhrase {
            get {
                return ResourceManager.GetString("SymmetricPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ten-Hertz.
        /// </summary>
        internal static string TenNoise {
            get {
                return ResourceManager.GetString("TenNoise", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tone.
        /// </summary>
        internal static string Tone {
            get {
                return ResourceManager.GetString("Tone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trough Shaped.
        /// </summary>
        internal static string TroughShapedHearingLossPhrase {
            get {
                return ResourceManager.GetString("TroughShapedHearingLossPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unaided.
        /// </summary>
        internal static string Unaided {
            get {
                return ResourceManager.GetString("Unaided", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uncomfortable.
        /// </summary>
        internal static string UncomfortableListening {
            get {
                return ResourceManager.GetString("UncomfortableListening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uncomfortable Loudness Level.
        /// </summary>
        internal static string UncomfortableLoudnessLevel {
            get {
                return ResourceManager.GetString("UncomfortableLoudnessLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undefined.
        /// </summary>
        internal static string Undefined {
            get {
                return ResourceManager.GetString("Undefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        internal static string UnknownPhrase {
            get {
                return ResourceManager.GetString("UnknownPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warble.
        /// </summary>
        internal static string WarbleTone {
            get {
                return ResourceManager.GetString("WarbleTone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to White Noise.
        /// </summary>
        internal static string WhiteNoise {
            get {
                return ResourceManager.GetString("WhiteNoise", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Within Accepted Limits.
        /// </summary>
        internal static string WithinPhrase {
            get {
                return ResourceManager.GetString("WithinPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Percentage.
        /// </summary>
        internal static string WordRecognitionScore {
            get {
                return ResourceManager.GetString("WordRecognitionScore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Percentage at Multi-Syllabic.
        /// </summary>
        internal static string WordRecognitionScoreMultiSyllabic {
            get {
                return ResourceManager.GetString("WordRecognitionScoreMultiSyllabic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Percentage at Single Syllabic.
        /// </summary>
        internal static string WordRecognitionScoreSingleSyllabic {
            get {
                return ResourceManager.GetString("WordRecognitionScoreSingleSyllabic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Words.
        /// </summary>
        internal static string Words {
            get {
                return ResourceManager.GetString("Words", resourceCulture);
            }
        }
    }
}
