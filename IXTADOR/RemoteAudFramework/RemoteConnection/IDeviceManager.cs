using System.Xml.Linq;

namespace IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection
{
  /// <summary>
  /// The instrument side of the command queue: runs one command and returns its data, or null
  /// when the command returns none. A command that fails throws.
  /// </summary>
  public interface IDeviceManager
  {
    string RunCommand(XDocument command);
  }
}
