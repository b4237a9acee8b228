/*
 * Public constants, so every assembly compiling against them gets the same text; because const
 * values are copied into callers at compile time, changing one needs those callers rebuilt to
 * agree again.
 */
namespace SyveVan {
    public static class SharedStrings {
        /// <summary>
        /// Uses the WCF named-pipe scheme, which only accepts connections from the same machine.
        /// </summary>
        public const string BaseAddress                     = "net.pipe://localhost";
        public const string ServiceEndpoint                 = "CylaRo/Service";
        public const string AcuityAudServiceEndpoint        = "CylaRo/AcuityAudService";
        public const string AcuityImpServiceEndpoint        = "CylaRo/AcuityImpService";
        public const string DeviceManagerEndpoint           = "IxtadorDeviceManagerService/DeviceManagerService";
        public const string AcuityAudEndpoint               = "IxtadorAcuityAudService/AA745420-46D6-4E99-8418-BE916C7F123C";
        public const string AcuityImpEndpoint               = "IxtadorAcuityImpService/A3CE025E-CEB3-495D-AC5D-10568D14054D";

        /// <summary>
        /// When used as Windows kernel object names, the Global\ prefix makes them visible across
        /// all user sessions.
        /// </summary>
        public const string AcuityAudDiscoveryConnectId     = "Global\\38C8FAB3-3C79-4150-8DCE-6FAF6D7A04A5";
        public const string AcuityImpDiscoveryConnectId     = "Global\\FBFBC572-E54D-4DBC-9803-FF0B031E6B83";
        public const string AcuityLauncherId                = "Global\\85F06F29-5592-4F5F-AC2D-A72BA7EC2D0D";
        public const string AcuityAudLaunchedEvent          = "Global\\098F25FF-4E57-4C01-A1A4-61DCADC0C09C";
        public const string AcuityImpLaunchedEvent          = "Global\\4B722194-DA44-47D0-9742-999DECB66CC0";
    }
}
