/*
 * Declares a stop call and command queueing, taking commands as text or XML documents.
 */
using System.Xml.Linq;

namespace IXTADOR.RemoteAudFramework
{
  public interface IRemoteAudiometryFacade
  {
    int Stop();

    void QueueCommand(string command);

    int QueueCommand(XDocument command);
  }
}
