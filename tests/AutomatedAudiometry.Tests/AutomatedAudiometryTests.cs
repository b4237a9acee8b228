/*
 * Drives the automated audiometry engine directly against instrument folders laid out by
 * Instruments, with RecordingCallbacks capturing what the engine reports. Start plugs the given
 * product ids, starts all three device sources and waits until exactly that many are enabled.
 * Dispose stops the sources and removes the folders, so each test begins with nothing plugged. The
 * tests walk the engine's connect, command, session and disconnect rules and expect callbacks in a
 * strict order, taken one at a time through Next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValbeLia.Source.ValbeLia.AutomatedAudiometry;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using Xunit;
using Engine = CylaRo.AutomatedAudiometry.AutomatedAudiometry;
using AudiometerVersion = ValbeLia.Source.ValbeLia.GalvoTor.AutomatedAudiometry.Version;

namespace AutomatedAudiometry.Tests
{
  public class AutomatedAudiometryTests : IDisposable
  {
    /// <summary>
    /// Sources differ by product id and by their third argument, the instrument number used by
    /// RequestConnectEx and disconnect callbacks, e.g. 4 for product 0x4008.
    /// </summary>
    const int Vid = 0x0EEA;
    readonly List<SpiritDeviceSource> devices = new List<SpiritDeviceSource>
    {
      new SpiritDeviceSource(Vid, 0x4001, 1), // AudioStarPro
      new SpiritDeviceSource(Vid, 0x4002, 2), // TympStarPro
      new SpiritDeviceSource(Vid, 0x4008, 4)  // AudioStarPro2
    };
    readonly RecordingCallbacks callbacks = new RecordingCallbacks();
    readonly Guid clientA = Guid.NewGuid(), clientB = Guid.NewGuid();

    void Start(params int[] pluggedProductIds)
    {
      // Every plugged product gets the same info and thresholds, so the lent audiometer reports
      // serial A123. At 1000 the left ear hears from level 30 and the right from 50.
      foreach (var productId in pluggedProductIds)
        Instruments.Plug(productId, "ProductName=AudioStarPro2\nSerialNumber=A123\nFirmwareVersion=2.1.0.5\nCalibrationDate=2026-03-01", "Left 1000=30\nRight 1000=50");
      devices.ForEach(d => d.Start());
      // Waits on the enabled count instead of a fixed delay; with two ids plugged it waits for two
      // enabled sources.
      Instruments.WaitUntil(() => devices.Count(d => d.IsEnabled) == pluggedProductIds.Length);
    }

    public void Dispose()
    {
      devices.ForEach(d => d.Stop());
      Instruments.UnplugAll();
    }

    [Fact]
    public void OneClientRunsToneCommandsAndGetsTheirResults()
    {
      // A tympanometer and one audiometer are plugged, so RequestConnect has exactly one
      // audiometer to lend.
      Start(0x4002, 0x4008);
      var engine = new Engine(devices, callbacks);

      // The first client takes the engine. A second client is Busy by either connect call and
      // cannot disconnect a session it does not own.
      Assert.Equal(Engine.NoError, engine.RequestConnect(clientA));
      Assert.Equal(Engine.Busy, engine.RequestConnect(clientB));
      Assert.Equal(Engine.Busy, engine.RequestConnectEx(clientB, 4));
      Assert.Equal(Engine.NotConnected, engine.RequestDisconnect(clientB));
      var session = engine.GetSessionId();
      Assert.NotEqual(Guid.Empty, session);
      IVersion version = new AudiometerVersion { Model = "AudioStarPro2", SerialNumber = "A123", CalDate = new DateTime(2026, 3, 1) };
      version.Version = "2.1.0.5";
      Assert.Equal(version.ToString(), engine.GetVersionInfo());

      // Left 30 meets the threshold of 30, so the Heard response comes first, tagged with the
      // session guid, followed by the notification with status 0.
      var heard = engine.ExecuteCommand("<PresentTone Ear='Left' Frequency='1000' Level='30' />");
      Assert.Equal($"response {session} Heard", callbacks.Next());
      Assert.Equal($"notification {heard} 0", callbacks.Next());
      // Right 45 is below the threshold of 50, so only the notification arrives.
      var unheard = engine.ExecuteCommand("<PresentTone Ear='Right' Frequency='1000' Level='45' />");
      Assert.Equal($"notification {unheard} 0", callbacks.Next());
      var status = engine.ExecuteCommand("<GetStatus />");
      // The status counts two presentations and one response, and echoes the last tone.
      Assert.Equal($"data {status} 0 <Status Presentations=\"2\" Responses=\"1\" Ear=\"Right\" Frequency=\"1000\" Level=\"45\" />", callbacks.Next());
      // Command ids rise by one per accepted command.
      Assert.True(heard > 0 && unheard == heard + 1 && status == unheard + 1);

      // An unknown ear, or a string that is not XML, is refused with -1.
      Assert.Equal(-1, engine.ExecuteCommand("<PresentTone Ear='Up' Frequency='1000' Level='45' />"));
      Assert.Equal(-1, engine.ExecuteCommand("PresentTone"));

      // A threshold needs a level; without one the data is InvalidData.
      Assert.Equal(Engine.NoError, engine.UpdateSessionData("<SessionData><Threshold Ear='Left' Frequency='1000' Level='30' /></SessionData>"));
      Assert.Equal(Engine.InvalidData, engine.UpdateSessionData("<SessionData><Threshold Ear='Left' Frequency='1000' /></SessionData>"));
      // ClearSession starts a new session id.
      engine.ClearSession();
      Assert.NotEqual(session, engine.GetSessionId());

      Assert.Equal(Engine.NoError, engine.RequestDisconnect(clientA));
      // After disconnect the session id is Guid.Empty and commands return -1 until a client
      // connects again.
      Assert.Equal(Guid.Empty, engine.GetSessionId());
      Assert.Equal(-1, engine.ExecuteCommand("<GetStatus />"));
      Assert.Equal(Engine.NoError, engine.RequestConnect(clientB));
      engine.Dispose();
      // Dispose released the connection, so the second client is no longer connected.
      Assert.Equal(Engine.NotConnected, engine.RequestDisconnect(clientB));
      // Waits briefly to show that no callback arrived beyond those taken by Next.
      Assert.Equal("nothing", callbacks.Lines.TryTake(out var extra, 200) ? extra : "nothing");
    }

    [Fact]
    public void OnlyAnEnabledAudiometerIsLent()
    {
      Start(0x4002);
      var engine = new Engine(devices, callbacks);

      // With no audiometer plugged, every connect is NoAudiometer and session data is refused as
      // NotConnected.
      Assert.Equal(Engine.NoAudiometer, engine.RequestConnect(clientA));
      Assert.Equal(Engine.NoAudiometer, engine.RequestConnectEx(clientA, 2)); // a tympanometer
      Assert.Equal(Engine.NoAudiometer, engine.RequestConnectEx(clientA, 1)); // not connected
      Assert.Equal(Engine.NotConnected, engine.UpdateSessionData("<SessionData />"));

      // Start plugs all three products and starts the sources again; instrument 4 is then asked
      // for explicitly.
      Start(0x4002, 0x4001, 0x4008);
      Assert.Equal(Engine.NoError, engine.RequestConnectEx(clientA, 4));
      // The version is model, serial, firmware and calibration date joined by commas, with the
      // date in the default DateTime format.
      Assert.Equal("AudioStarPro2,A123,2.1.0.5," + new DateTime(2026, 3, 1), engine.GetVersionInfo());

      // Unplugged, the audiometer ends the session and the engine is free again.
      var session = engine.GetSessionId();
      // Deleting the 4008 folder unplugs the lent audiometer, which the engine reports as a
      // disconnect of this session for instrument 4.
      Directory.Delete(Path.Combine(Instruments.Root, "4008"), true);
      Assert.Equal($"disconnected {session} 4", callbacks.Next());
      Assert.Equal(Engine.NoError, engine.RequestConnect(clientB));
      engine.Close();
    }
  }
}
