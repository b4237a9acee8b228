namespace ValbeLia.Instruments.Audiometers.Model
{
  /// <summary>
  /// Encapsulates instrument status codes.
  /// </summary>
  public enum ConnectionStatus
  {
    /// <summary>
    /// Device is disconnected from the PC.
    /// </summary>
    Disconnected = 0,

    /// <summary>
    /// Device is in the process of connecting at a given serial port.
    /// </summary>
    Connecting = 1,

    /// <summary>
    /// Device is connected to the specified serial port.
    /// </summary>
    Connected = 2
  }
}
