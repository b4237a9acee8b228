namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
  /// <summary>
  /// The status of a command as published in its CommandResult; None means it succeeded.
  /// </summary>
  public enum CommandError
  {
    None = 0,
    InvalidCommand = 1,
    CommandFailed = 2
  }
}
