/*
 * Wraps a CommandQueue built from the XSD, event aggregator, device manager and string-data flag.
 * XML commands are forwarded to it, and Stop clears pending commands, disposes the queue and
 * returns the cleared count.
 */
using Prism.Events;
using System.Xml.Linq;
using IXTADOR.RemoteAudFramework.RemoteCommands;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;

namespace IXTADOR.RemoteAudFramework
{
  public class RemoteAudiometryFacade : IRemoteAudiometryFacade
  {
    private CommandQueue commandQueue;

    public RemoteAudiometryFacade(string xsd, IEventAggregator eventAggregator, IDeviceManager deviceMgr, bool isStringData = false)
    {
      commandQueue = new CommandQueue(xsd, eventAggregator, isStringData, deviceMgr);
    }

    public int  Stop()
    {
      // Repeated Stop calls are harmless because the null-conditional chain returns 0 once the
      // queue has been released.
      int cleared = commandQueue?.ClearPendingCommands() ?? 0;
      commandQueue?.Dispose();
      commandQueue = null;
      return cleared;
    }


    public void QueueCommand(string command)
    {
    }

    public int  QueueCommand(XDocument command)
    {
      return commandQueue.QueueCommand(command);
    }

  }
}
