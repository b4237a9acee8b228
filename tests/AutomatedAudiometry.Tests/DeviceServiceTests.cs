/*
 * Runs the audiometry operations through DeviceService as duplex WCF clients over a named pipe,
 * with one audiometer plugged at product 0x4008 before the service starts. The constructor
 * requires the host to open, and Dispose stops it and removes the folders. Clients poll
 * RequestConnect until it returns 0, since the audiometer is picked up after the service starts.
 */
using System;
using System.ServiceModel;
using CylaRo;
using SyveVan;
using Xunit;

namespace AutomatedAudiometry.Tests
{
  /// <summary>
  /// IRemoteAutomatedAudiometry through DeviceService, started as Program starts it, with duplex clients.
  /// </summary>
  public class DeviceServiceTests : IDisposable
  {
    readonly DeviceService service = new DeviceService();
    readonly Guid clientA = Guid.NewGuid(), clientB = Guid.NewGuid();

    public DeviceServiceTests()
    {
      Instruments.Plug(0x4008, "ProductName=AudioStarPro2\nSerialNumber=A123\nFirmwareVersion=2.1.0.5\nCalibrationDate=2026-03-01", "Left 1000=30");
      service.Start();
      Assert.True(service.OpenSucceeded);
    }

    public void Dispose()
    {
      service.Stop();
      Instruments.UnplugAll();
    }

    /// <summary>
    /// Each client wraps its own callbacks in an InstanceContext, so a recorder only sees calls
    /// made on its own channel.
    /// </summary>
    static IRemoteAutomatedAudiometry Client(RecordingCallbacks callbacks) =>
      new DuplexChannelFactory<IRemoteAutomatedAudiometry>(new InstanceContext(callbacks), new NetNamedPipeBinding(),
        "net.pipe://localhost/CylaRo/Service").CreateChannel();

    [Fact]
    public void AClientRunsAnAudiometerThroughTheService()
    {
      var callbacks = new RecordingCallbacks();
      var client = Client(callbacks);
      Instruments.WaitUntil(() => client.RequestConnect(clientA) == 0);

      // GetAmtasDevice gives the lent instrument's number: 4 while connected and -1 after
      // disconnect.
      Assert.Equal(4, client.GetAmtasDevice());
      Assert.StartsWith("AudioStarPro2,A123,2.1.0.5,", client.GetVersionInfo());
      Assert.Contains("name=\"PresentTone\"", client.GetCommandSchema());
      Assert.Contains("name=\"SessionData\"", client.GetDataSchema());
      var session = client.GetSessionId();

      var tone = client.ExecuteCommand("<PresentTone Ear='Left' Frequency='1000' Level='40' />");
      Assert.Equal($"response {session} Heard", callbacks.Next());
      Assert.Equal($"notification {tone} 0", callbacks.Next());
      var status = client.ExecuteCommand("<GetStatus />");
      // StartsWith, because the ear, frequency and level attributes follow.
      Assert.StartsWith($"data {status} 0 <Status Presentations=\"1\" Responses=\"1\"", callbacks.Next());
      // A tone without attributes is refused with -1.
      Assert.Equal(-1, client.ExecuteCommand("<PresentTone />"));

      Assert.Equal(0, client.UpdateSessionData("<SessionData><Threshold Ear='Left' Frequency='1000' Level='30' /></SessionData>"));
      client.ClearSession();
      Assert.NotEqual(session, client.GetSessionId());
      Assert.Equal(0, client.RequestDisconnect(clientA));
      Assert.Equal(-1, client.GetAmtasDevice());
    }

    [Fact]
    public void ARefusedClientDoesNotTakeOverTheSessionsNotifications()
    {
      RecordingCallbacks callbacksA = new RecordingCallbacks(), callbacksB = new RecordingCallbacks();
      var a = Client(callbacksA);
      var b = Client(callbacksB);
      Instruments.WaitUntil(() => a.RequestConnect(clientA) == 0);

      // Both refused connects must leave the session's callbacks bound to a.
      Assert.NotEqual(0, b.RequestConnect(clientB));
      Assert.NotEqual(0, b.RequestConnectEx(clientB, 4));
      var tone = a.ExecuteCommand("<PresentTone Ear='Left' Frequency='1000' Level='10' />");

      Assert.Equal($"notification {tone} 0", callbacksA.Next());
      // B gets nothing within 300 ms while a received the notification.
      Assert.False(callbacksB.Lines.TryTake(out _, 300));
    }
  }
}
