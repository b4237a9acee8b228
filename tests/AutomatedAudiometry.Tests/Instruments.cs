/*
 * Prepares instrument folders under a per-run temporary root that device sources scan, and records
 * audiometry callbacks as text lines for the tests. The static constructor points the sources'
 * root environment variable at Root on first use of Instruments. The assembly attribute keeps
 * tests that share this one root from running at once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SyveVan;
using ValbeLia.PublicInterface;
using ValbeLia.Source.ValbeLia.AutomatedAudiometry;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutomatedAudiometry.Tests
{
  /// <summary>
  /// The simulated instruments' folders, under a root of this test run.
  /// </summary>
  static class Instruments
  {
    /// <summary>
    /// The N-format guid makes the root unique per test run.
    /// </summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "AutomatedAudiometry.Tests." + Guid.NewGuid().ToString("N"));

    static Instruments()
    {
      // Takes effect on the first use of Instruments, e.g. the first Plug call.
      Environment.SetEnvironmentVariable(SpiritDeviceSource.RootEnvironmentVariable, Root);
    }

    /// <summary>Lays out an audiometer (or any instrument) folder for a product id; null lines leave the file out.</summary>
    public static void Plug(int productId, string deviceTxt, string thresholdsTxt = null)
    {
      // The folder name is the product id as four uppercase hex digits, e.g. 0x4008 becomes 4008,
      // the folder deleted to unplug it.
      var folder = Path.Combine(Root, productId.ToString("X4"));
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, SpiritDevice.InfoFile), deviceTxt);
      if (thresholdsTxt != null)
        File.WriteAllText(Path.Combine(folder, SpiritDevice.ThresholdsFile), thresholdsTxt);
    }

    public static void UnplugAll()
    {
      if (Directory.Exists(Root))
        Directory.Delete(Root, true);
    }

    public static void WaitUntil(Func<bool> condition)
    {
      var met = condition();
      // Checks at most 101 times, 50 ms apart, about five seconds, then fails the test if still
      // unmet.
      for (var i = 0; i < 100 && !met; i++)
      {
        Thread.Sleep(50);
        met = condition();
      }
      Assert.True(met);
    }
  }

  /// <summary>Writes each notification as a line, in the order they come.</summary>
  class RecordingCallbacks : IRemoteAutomatedAudiometryCallbacks
  {
    public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();

    public string Next()
    {
      // Waits up to five seconds and returns nothing instead of throwing, so a missing callback
      // shows up as an assertion mismatch.
      return Lines.TryTake(out var line, 5000) ? line : "nothing";
    }

    public void OnPatientResponse(Guid id, PatientResponse response) => Lines.Add($"response {id} {response}");
    public void OnCommandNotification(int id, int status) => Lines.Add($"notification {id} {status}");
    public void OnCommandNotificationDataReturn(int id, int status, string data) => Lines.Add($"data {id} {status} {data}");
    /// <summary>
    /// Both connect callbacks record the same line shape.
    /// </summary>
    public void OnDeviceConnected(IxtadorInstruments instrument, string serial, ConnectionError status) => Lines.Add($"connected {instrument}");
    public void OnDeviceConnectedEx(int instrument, string serial, ConnectionError connectionStatus) => Lines.Add($"connected {instrument}");
    public void OnDeviceDisconnected(Guid id, int instrument) => Lines.Add($"disconnected {id} {instrument}");
  }
}
