namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum Admittance {
        
        Y,
        
        B,
        
        G,
        
        BG,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    public enum EarSide {
        
        Both,
        
        Left,
        
        Right,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum Gender {
        
        Male,
        
        Female,
        
        Unknown,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    public enum Gradient {
        
        Off,
        
        Ratio,
        
        TympWidth,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum Label {
        
        P1,
        
        P2,
        
        P3,
        
        P4,
        
        Rise,
        
        Fall,
        
        Total,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum MeasurementType {
        
        None,
        
        Tympstar,
        
        Norris,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum ModuleModuleName {
        
        [System.Xml.Serialization.XmlEnumAttribute("TympStar Pro")]
        TympStarPro,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    public enum PressureRange {
        
        Normal,
        
        Wide,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    public enum ProbeToneFrequency {
        
        [System.Xml.Serialization.XmlEnumAttribute("226Hz")]
        Item226Hz,
        
        [System.Xml.Serialization.XmlEnumAttribute("678Hz")]
        Item678Hz,
        
        [System.Xml.Serialization.XmlEnumAttribute("1000Hz")]
        Item1000Hz,
        
        [System.Xml.Serialization.XmlEnumAttribute("0Hz")]
        Item0Hz,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum ReflexAdmittanceScaling {
        
        [System.Xml.Serialization.XmlEnumAttribute("-.16")]
        Item16,
        
        [System.Xml.Serialization.XmlEnumAttribute("-.32")]
        Item32,
        
        [System.Xml.Serialization.XmlEnumAttribute("-.48")]
        Item48,
        
        [System.Xml.Serialization.XmlEnumAttribute("-.64")]
        Item64,
        
        [System.Xml.Serialization.XmlEnumAttribute("-.80")]
        Item80,
        
        [System.Xml.Serialization.XmlEnumAttribute(".16")]
        Item161,
        
        [System.Xml.Serialization.XmlEnumAttribute(".32")]
        Item321,
        
        [System.Xml.Serialization.XmlEnumAttribute(".48")]
        Item481,
        
        [System.Xml.Serialization.XmlEnumAttribute(".64")]
        Item641,
        
        [System.Xml.Serialization.XmlEnumAttribute(".80")]
        Item801,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum ReflexResult {
        
        DNT,
        
        NS,
        
        NR,
        
        Yes,
        
        Error,
        
        CNTITH,
        
        CNTTNF,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum ReflexTimeScaling {
        
        [System.Xml.Serialization.XmlEnumAttribute("500ms")]
        Item500ms,
        
        [System.Xml.Serialization.XmlEnumAttribute("1000ms")]
        Item1000ms,
        
        [System.Xml.Serialization.XmlEnumAttribute("1500ms")]
        Item1500ms,
        
        [System.Xml.Serialization.XmlEnumAttribute("2000ms")]
        Item2000ms,
        
        [System.Xml.Serialization.XmlEnumAttribute("15s")]
        Item15s,
        
        [System.Xml.Serialization.XmlEnumAttribute("30s")]
        Item30s,
        
        [System.Xml.Serialization.XmlEnumAttribute("45s")]
        Item45s,
        
        [System.Xml.Serialization.XmlEnumAttribute("60s")]
        Item60s,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    public enum ReflexTiming {
        
        Auto,
        
        Manual,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    public enum ReflexType {
        
        Growth,
        
        Threshold,
        
        Decay,
        
        Latency,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum StimulusEar {
        
        Ipsi,
        
        Contra,
        
        None,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum StimulusType {
        
        None,
        
        Pulsed,
        
        Steady,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum TestDirection {
        
        PositiveToNegative,
        
        NegativeToPositive,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum TestErrorCode {
        
        NoError,
        
        UndefinedError,
        
        ReflexLevelNotFound,
        
        LevelTooHigh,
        
        ShoulderBoxNotConected,
        
        ProbeNotConnected,
        
        ProbeRemovedFromEarUnderTest,
        
        PressureCalibrationLevelOutOfRange,
        
        ProbeNotCalibrated,
        
        ProbeNotWbtCalibrated,
        
        PumpLeakingError,
        
        Blocking,
        
        BufferOverflow,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    public enum TestType {
        
        Undefined,
        
        Tympanometry,
        
        ReflexGrowth,
        
        ReflexDecay,
        
        ReflexLatency,
        
        EtfIntact,
        
        EtfPerforated,
        
        Etf3,
        
        SweptProbeTone,
        
        Pause,
        
        WideBandTympanometry,
        
        WideBandAbsorbance,
        
        WideBandReflex,
        
        WideBandPredictors,
        
        WideBandResearchMode,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    public enum TimeFromStimulus {
        
        On,
        
        Off,
    }
}
