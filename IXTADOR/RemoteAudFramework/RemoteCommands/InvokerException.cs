/*
 * Exception carrying a CommandError code in ErrorNo, which only the constructor sets.
 */
using System;

namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
  class InvokerException : Exception
  {
    public InvokerException(CommandError err)
    {
      ErrorNo = err;
    }

    public CommandError ErrorNo { get; private set; }
  }
}
