using System;

namespace ValbeLia.Instruments.Audiometers.Model
{
  /// <summary>
  /// Delegate to fire an event when the status of an instrument changes
  /// </summary>
  /// <param name="connectionStatus">Instrument status</param>
  public delegate void InstrumentConnectionHandler( ConnectionStatus connectionStatus );
}
