using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    /// Session-level reference data: four speech norm curves, split by transducer (headphone or
    /// free field) and word length, plus the fixed pure-tone average frequency sets for air and
    /// bone conduction.
    /// </summary>
    public interface IAudiometrySessionInfo : ISessionInfo, INotifyPropertyChanged, ISerializable, IChanged, IKind, IDisposable
    {
        /// <summary>
        /// Phonetically-balanced single syllabic words presented via headphone.
        /// </summary>
        IEnumerable<SpeechCurvePoint> PhoneSingleSyllabicNormCurve { get; }

        /// <summary>
        /// phonetically-balanced double syllabic words presented via headphone.
        /// </summary>
        IEnumerable<SpeechCurvePoint> PhoneMultiSyllabicNormCurve { get; }

        /// <summary>
        /// Phonetically-balanced single syllabic words presented via free field speaker.
        /// </summary>
        IEnumerable<SpeechCurvePoint> FreeFieldSingleSyllabicNormCurve { get; }

        /// <summary>
        /// phonetically-balanced double syllabic words presented via free field speaker.
        /// </summary>
        IEnumerable<SpeechCurvePoint> FreeFieldMultiSyllabicNormCurve { get; }

        /// <summary>
        /// Read-only, immutable set of frequencies representing
        /// the pure-tone average used by air conduction tone tests.
        /// </summary>
        IEnumerable<Frequency> PtaFrequenciesAc { get; }

        /// <summary>
        /// Read-only, immutable set of frequencies representing
        /// the pure-tone average used in bone conduction tone tests.
        /// </summary>
        IEnumerable<Frequency> PtaFrequenciesBc { get; }
    }
}
