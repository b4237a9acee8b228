namespace ValbeLia.PublicInterface {
    /// <summary>
    /// Instrument of the older OnDeviceConnected notification of automated audiometry.
    /// </summary>
    public enum IxtadorInstruments {
    }

    /// <summary>
    /// Connection status passed with the device connected notifications of automated audiometry.
    /// </summary>
    public enum ConnectionError {
    }
}
