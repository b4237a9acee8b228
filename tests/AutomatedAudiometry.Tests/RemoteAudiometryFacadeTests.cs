/*
 * Tests RemoteAudiometryFacade's command queue. Commands are checked against an XSD, run one at a
 * time on an IDeviceManager, and their results published as CommandResultEvent through a Prism
 * EventAggregator. GatedDevice blocks each command on a semaphore so the test decides when the
 * device finishes, which makes queue order and the effect of Stop on pending commands observable.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using IXTADOR.RemoteAudFramework;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using IXTADOR.RemoteAudFramework.RemoteCommands;
using Prism.Events;
using Xunit;

namespace AutomatedAudiometry.Tests
{
  public class RemoteAudiometryFacadeTests
  {
    /// <summary>
    /// The schema allows only a Run element with an optional boolean Fail attribute, so any other
    /// root element is invalid.
    /// </summary>
    const string Xsd = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='Run'><xs:complexType>" +
                       "<xs:attribute name='Fail' type='xs:boolean' /></xs:complexType></xs:element></xs:schema>";

    /// <summary>Runs commands one at a time; a command waits until the test lets it go.</summary>
    class GatedDevice : IDeviceManager
    {
      public readonly SemaphoreSlim Gate = new SemaphoreSlim(0);
      public string RunCommand(XDocument command)
      {
        // Gives up after five seconds, so an unreleased gate slows a test rather than hanging it.
        Gate.Wait(5000);
        if ((bool?)command.Root.Attribute("Fail") == true)
          throw new InvalidOperationException("device refused");
        // Returns the command unformatted, which the first test expects back as its Data.
        return command.ToString(SaveOptions.DisableFormatting);
      }
    }

    static XDocument Run(bool fail = false) => new XDocument(new XElement("Run", new XAttribute("Fail", fail)));

    [Fact]
    public void QueuedCommandsRunInOrderAndPublishTheirResults()
    {
      var aggregator = new EventAggregator();
      var results = new BlockingCollection<CommandResult>();
      aggregator.GetEvent<CommandResultEvent>().Subscribe(results.Add);
      var device = new GatedDevice();
      // With isStringData the schema text itself is passed; the second test passes a file path
      // instead.
      var facade = new RemoteAudiometryFacade(Xsd, aggregator, device, isStringData: true);

      var first = facade.QueueCommand(Run());
      var second = facade.QueueCommand(Run(fail: true));
      // Two permits let both queued commands run, in order.
      device.Gate.Release(2);

      Assert.True(results.TryTake(out var r1, 5000));
      Assert.True(results.TryTake(out var r2, 5000));
      Assert.Equal(new[] { first, (int)CommandError.None }, new[] { r1.Id, r1.Status });
      Assert.Equal("<Run Fail=\"false\" />", r1.Data);
      // The failing command reports CommandFailed with null Data.
      Assert.Equal(new[] { second, (int)CommandError.CommandFailed }, new[] { r2.Id, r2.Status });
      Assert.Null(r2.Data);
      facade.Stop();
    }

    [Fact]
    public void CommandNotFollowingTheSchemaIsRejected()
    {
      var path = Path.GetTempFileName();
      File.WriteAllText(path, Xsd);
      var facade = new RemoteAudiometryFacade(path, new EventAggregator(), new GatedDevice());

      // The rejection happens synchronously in QueueCommand; the exception is matched by type name
      // and its ErrorNo read by reflection.
      var ex = Assert.ThrowsAny<Exception>(() => facade.QueueCommand(new XDocument(new XElement("Stop"))));
      Assert.Equal("InvokerException", ex.GetType().Name);
      Assert.Equal(CommandError.InvalidCommand, ex.GetType().GetProperty("ErrorNo").GetValue(ex));
      facade.Stop();
      File.Delete(path);
    }

    [Fact]
    public void StopDropsPendingCommandsAndPublishesNoMore()
    {
      var aggregator = new EventAggregator();
      var results = new BlockingCollection<CommandResult>();
      aggregator.GetEvent<CommandResultEvent>().Subscribe(results.Add);
      var device = new GatedDevice();
      var facade = new RemoteAudiometryFacade(Xsd, aggregator, device, isStringData: true);
      facade.QueueCommand(Run());
      facade.QueueCommand(Run());
      facade.QueueCommand(Run());
      Thread.Sleep(200); // the first command is running on the device

      // Stop returns how many pending commands it dropped: two, since the first is already
      // running. A second Stop finds none.
      Assert.Equal(2, facade.Stop());
      Assert.Equal(0, facade.Stop());
      // The released gate lets the running command finish, yet no result is published after Stop.
      device.Gate.Release(3);
      Assert.False(results.TryTake(out _, 300));
      // After Stop, QueueCommand throws NullReferenceException.
      Assert.Throws<NullReferenceException>(() => facade.QueueCommand(Run()));
    }
  }
}
