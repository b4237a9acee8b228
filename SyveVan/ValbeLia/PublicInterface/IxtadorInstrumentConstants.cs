namespace ValbeLia.PublicInterface {
    /// <summary>
    /// Instrument ids as passed in the contracts, with their names.
    /// </summary>
    public static class IxtadorInstrumentConstants {
        public enum Id {
            AudioStarPro = 1,
            TympStarPro = 2,
            Pello = 3,
            AudioStarPro2 = 4,
            TympStarPro2 = 5,
            Pello2 = 6,
            AcuityAud = 7,
            AcuityImp = 8,
            AcuityPello = 9,
            AcuityRs8 = 10,
            AcuityRs16 = 11,
            /// <summary>
            /// The Acuity PC audiometers, under their AudioStar names.
            /// </summary>
            AudioStarProEs = AcuityAud,
            AudioStarPro2Es = AcuityRs8
        }

        /// <summary>
        /// Destination of a remote print request.
        /// </summary>
        public enum RemotePrintMode {
            DefaultPrinter,
            SaveToPdf,
            PrintPreview
        }

        /// <summary>
        /// Non-zero replies to PcSessionTransferResponse; 0 lets the transfer go on.
        /// </summary>
        public enum EPcSessionTransferStatus {
            NoSessionFound = 1,
            Busy = 2
        }

        public static string ToInstrumentString(Id id) {
            switch (id) {
                case Id.AudioStarPro: return "AudioStarPro";
                case Id.TympStarPro: return "TympStarPro";
                case Id.Pello: return "Pello";
                case Id.AudioStarPro2: return "AudioStarPro2";
                case Id.TympStarPro2: return "TympStarPro2";
                case Id.Pello2: return "Pello2";
                case Id.AcuityAud: return "AcuityAud";
                case Id.AcuityImp: return "AcuityImp";
                case Id.AcuityPello: return "AcuityPello";
                case Id.AcuityRs8: return "AcuityRs8";
                case Id.AcuityRs16: return "AcuityRs16";
                default: return $"Unknown instrument {(int)id}";
            }
        }

        public static string ToInstrumentString(this int id) => ToInstrumentString((Id)id);
    }
}
