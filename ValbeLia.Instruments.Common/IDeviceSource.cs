using System.ComponentModel;
using System.Xml.Linq;

namespace ValbeLia.Instruments.Common
{
    /// <summary>
    /// Implementers raise PropertyChanged from INotifyPropertyChanged; MostRecentSession changes
    /// only through RefreshMostRecentSession, and IsEnabled, SerialNumber and FirmwareVersion are
    /// read as properties by callers.
    /// </summary>
    public interface IDeviceSource : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the most recent session since the last call to
        /// RefreshMostRecentSession, or null if the data was not
        /// available.
        /// </summary>
        /// <remarks> "Most Recent Session" is actually from the most recently occurring call to RefreshMostRecentSession even if the incarnation of that call is obsolete and a new Session has since been required. </remarks>
        /// <remarks> This property returns "stale" data; it reads no data from the instrument and performs no configuration of the instrument. It is simply a retrieval of data from memory.  </remarks>
        XElement MostRecentSession { get; }

        /// <summary>
        /// false if the source data is faulty, such as a Waveform having
        /// no signal/EOS.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// The 'serial number' that corresponds to the capabilities available 
        /// based on what modules are connected.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>The version of the firmware presently running on the instrument</summary>
        System.Version FirmwareVersion { get; }

        /// <summary>
        /// The ID number of the instrument that producted this Session with arbitrary scope/context.
        /// </summary>
        int Instrument { get; }

        /// <summary>
        /// Read the most recent session from the instrument.
        /// </summary>
        /// <remarks> "Most Recent Session" is actually from the most recently occurring call to RefreshMostRecentSession even if the incarnation of that call is obsolete and a new Session has since been required. </remarks>
        void RefreshMostRecentSession();

        /// <summary>
        /// Get the xml text of the active session 
        /// </summary>
        /// <returns>The xml text of the active session</returns>
        string GetCurrentXmlSession();

        /// <summary>
        /// Convert the most recent session to XElement (xml) and then perform src (generic XML) to Spirit1 emulation XML conversion.
        /// </summary>
        /// <returns>An XElement with the data to return to request</returns>
        XElement ConvertMostRecentSessionToSpirit1Format();
    }

    /// <summary>
    /// Delegate for Spirit InstrumentConnectionHandler - the method 
    /// to handle connection changes
    /// </summary>
    /// <param name="connectionStatus">The connection status of the Instrument</param>
    public delegate void InstrumentConnectionHandler(ConnectionStatus connectionStatus);
}
