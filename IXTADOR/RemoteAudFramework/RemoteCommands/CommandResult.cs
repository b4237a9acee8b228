using Prism.Events;

namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
  /// <summary>
  /// The outcome of one queued command: its id, its status (a CommandError value) and the data
  /// it returned, or null.
  /// </summary>
  public class CommandResult
  {
    public int Id { get; set; }
    public int Status { get; set; }
    public string Data { get; set; }
  }

  public class CommandResultEvent : PubSubEvent<CommandResult>
  {
  }
}
