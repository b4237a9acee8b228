namespace ValbeLia.Instruments.Common
{
    /// <summary>
    /// Enumerated list of Instrument states.
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>
        /// Disconnected is 0, so a fresh or default ConnectionStatus reads as Disconnected until a
        /// state is set.
        /// </summary>
        Disconnected,
        Connecting,
        Connected
    }
}
