using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Prism.Events;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;

namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
  /// <summary>
  /// Validates each command against the command schema and runs the queued commands one at a
  /// time, in order, on the device manager. Each result is published as a CommandResultEvent.
  /// </summary>
  class CommandQueue : IDisposable
  {
    private readonly XmlSchemaSet schemas = new XmlSchemaSet();
    private readonly IEventAggregator eventAggregator;
    private readonly IDeviceManager deviceManager;
    private readonly BlockingCollection<Tuple<int, XDocument>> pending = new BlockingCollection<Tuple<int, XDocument>>();
    private readonly CancellationTokenSource stopping = new CancellationTokenSource();
    private int lastId;

    /// <param name="xsd">The command schema: its text when isStringData is true, else its file path.</param>
    public CommandQueue(string xsd, IEventAggregator eventAggregator, bool isStringData, IDeviceManager deviceManager)
    {
      if (isStringData)
        schemas.Add(null, XmlReader.Create(new StringReader(xsd)));
      else
        schemas.Add(null, xsd);
      this.eventAggregator = eventAggregator;
      this.deviceManager = deviceManager;
      new Thread(Run) { IsBackground = true, Name = "CommandQueue" }.Start();
    }

    /// <summary>
    /// Returns the id of the queued command; a command that does not follow the schema is not queued.
    /// </summary>
    public int QueueCommand(XDocument command)
    {
      var valid = true;
      command.Validate(schemas, (sender, e) => valid = false);
      if (!valid)
        throw new InvokerException(CommandError.InvalidCommand);

      var id = Interlocked.Increment(ref lastId);
      pending.Add(Tuple.Create(id, command));
      return id;
    }

    public int ClearPendingCommands()
    {
      var cleared = 0;
      while (pending.TryTake(out _))
        cleared++;
      return cleared;
    }

    public void Dispose()
    {
      stopping.Cancel();
    }

    private void Run()
    {
      try
      {
        foreach (var command in pending.GetConsumingEnumerable(stopping.Token))
        {
          var result = new CommandResult { Id = command.Item1 };
          try
          {
            result.Data = deviceManager.RunCommand(command.Item2);
          }
          catch (Exception)
          {
            result.Status = (int)CommandError.CommandFailed;
          }
          if (!stopping.IsCancellationRequested)
            eventAggregator.GetEvent<CommandResultEvent>().Publish(result);
        }
      }
      catch (OperationCanceledException)
      {
      }
    }
  }
}
