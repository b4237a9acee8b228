/*
 * Exercises the device service end to end over its named-pipe client. Each test lays out
 * instrument folders through the fixture, starts the service, opens a duplex client and waits for
 * the connection before calling it. Moving a folder into the root connects an instrument, deleting
 * it disconnects it, and writing Session.xml inside it acts as the instrument sending a session.
 * Callback events are recorded as short strings, so assertions check prefixes such as "data 4".
 * The service reacts to file changes asynchronously, so every check that depends on them polls
 * with WaitFor instead of asserting at once.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using CommonInterfaceDefs.SpiritII;
using Xunit;

namespace CylaRo.Tests
{
    /// <summary>
    /// Each test gets a fresh fixture with its own root folder and service instance. Dispose stops
    /// the service and deletes that folder.
    /// </summary>
    public class DeviceServiceTests : ServiceFixture
    {
        [Fact]
        public void Inventory_and_state_of_the_connected_instruments()
        {
            // Folder 4008 becomes instrument 4 and 4009 becomes instrument 5, as the id assertions
            // below show. Both folders exist before the service starts.
            AddInstrument("4008", "AS2-17");
            AddInstrument("4009", "TS2-5");
            Start();
            var client = Client(new Callbacks());
            // Connections are picked up asynchronously, so the count is polled until both
            // instruments appear rather than read right after Start.
            WaitFor(() => client.GetConnectedInstrumentIds().Count == 2);

            // Known devices include ids with no instrument attached. OrderBy makes the comparison
            // independent of the order the service returns them in.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, client.GetKnownDevices().OrderBy(i => i));
            Assert.Equal(new[] { 4, 5 }, client.GetConnectedInstrumentIds().OrderBy(i => i));
            Assert.True(client.IsInstrumentConnected(4));
            Assert.True(client.IsInstrumentConnected(1));   // a Spirit I id answers for its Spirit II successor
            Assert.False(client.IsInstrumentConnected(6));
            var details = client.GetDeviceDetails(4);
            Assert.Equal(("AS2-17", "2.1.0.5", "P4008", 4), (details.SerialNumber, details.Version, details.ProductName, details.Instrument));
            Assert.Equal(new Version(2, 1, 0, 5), client.GetInstrumentFirmwareVersion(5));
            Assert.Equal("TS2-5", client.GetInstrumentSerialNumber(2));
            // Nothing in these tests changes the control mode, so a connected instrument reports
            // Detached.
            Assert.Equal((int)PcControlMode.Detached, client.GetDeviceState(4).PcControlMode);
        }

        [Fact]
        public void Registered_clients_are_told_of_connections_and_new_sessions()
        {
            // The service starts with no instruments, so both clients are registered before the
            // connection happens and each must see the connected callback.
            Start();
            Guid tray = Guid.NewGuid(), app = Guid.NewGuid();
            Callbacks trayCallbacks = new Callbacks(), appCallbacks = new Callbacks();
            var trayClient = Client(trayCallbacks);
            var appClient = Client(appCallbacks);
            // Only the tray client declares its guid as the instrument service guid. The app
            // registers with a fresh guid, and the two are treated differently when a session is
            // delivered.
            trayClient.SetInstrumentServiceGuid(tray);
            trayClient.Register(tray, 4);
            appClient.Register(app, 4);
            // The instrument is added after registration, so the connected event is pushed to both
            // registered clients.
            var folder = AddInstrument("4008", "AS2-17");
            WaitFor(() => appCallbacks.Has("connected 4 AS2-17") && trayCallbacks.Has("connected 4 AS2-17"));

            // A session the instrument sends goes to the registered app, not to the tray.
            File.WriteAllText(Path.Combine(folder, "Session.xml"), Session("first"));
            WaitFor(() => appCallbacks.Has("data 4"));
            // Single also asserts that exactly one session has reached the app so far.
            Assert.Contains("first", appCallbacks.Events.Single(e => e.StartsWith("data 4")));
            Assert.False(trayCallbacks.Has("data"));

            // Without the instrument, or without the client, no session reaches the app.
            appClient.UnRegisterInstrument(app, 4);
            // This session is written while the app is unregistered from instrument 4, so it must
            // not be delivered.
            File.WriteAllText(Path.Combine(folder, "Session.xml"), Session("second"));
            appClient.Register(app, 4);
            // Registering again and then unregistering the client as a whole checks that
            // UnRegister drops all of its instruments.
            appClient.UnRegister(app);
            File.WriteAllText(Path.Combine(folder, "Session.xml"), Session("third"));
            // There is no event to wait for when nothing should arrive, so the test sleeps a fixed
            // second before checking that only the first session was pushed.
            Thread.Sleep(1000);
            Assert.Single(appCallbacks.Events, e => e.StartsWith("data"));

            // Removing the folder is the instrument disconnecting. The tray, still registered,
            // receives the disconnected callback.
            Directory.Delete(folder, true);
            WaitFor(() => trayCallbacks.Has("disconnected 4"));
        }

        [Fact]
        public void GetData_returns_a_Spirit_II_session_as_it_is_and_downcasts_it_for_a_Spirit_I_id()
        {
            var folder = AddInstrument("4008", "AS2-17", Session("42"));
            Start();
            var client = Client(new Callbacks());
            WaitFor(() => client.IsInstrumentConnected(4));

            // For the Spirit II id 4, the stored session text comes back unchanged.
            Assert.Equal(Session("42"), client.GetData(4));

            var spirit1 = XElement.Parse(client.GetData(1));
            Assert.Equal("42", spirit1.Descendants(XName.Get("Peak", Ns)).Single().Value);
            Assert.Equal("2026-11-30T09:15:00", (string)spirit1.Attribute("Created"));
            Assert.False(File.Exists(Path.Combine(folder, "Session.xml")));   // taken from the instrument
        }

        [Fact]
        public void GetData_for_the_TympStar_Pro_drops_the_wideband_data_and_fills_the_date_of_birth()
        {
            AddInstrument("4009", "TS2-5", Session("3"));
            Start();
            var client = Client(new Callbacks());
            WaitFor(() => client.IsInstrumentConnected(5));

            var spirit1 = XElement.Parse(client.GetData(2));
            Assert.Empty(spirit1.Descendants(XName.Get("WbTympDataSet", Ns)));
            Assert.Equal("3", spirit1.Descendants(XName.Get("Peak", Ns)).Single().Value);
            Assert.Equal("0001-01-01", spirit1.Element(XName.Get("DateOfBirth", Ns)).Value);
            // The Spirit II form of the same instrument keeps its wideband data set.
            Assert.Single(XElement.Parse(client.GetData(5)).Descendants(XName.Get("WbTympDataSet", Ns)));
        }

        [Fact]
        public void RequestData_pushes_the_session_and_ClearSession_removes_it()
        {
            var folder = AddInstrument("4008", "AS2-17", Session("9"));
            Start();
            var callbacks = new Callbacks();
            var client = Client(callbacks);
            var app = Guid.NewGuid();
            // Registration comes first because RequestData returns -1 for an unregistered client.
            client.Register(app, 4);
            WaitFor(() => client.IsInstrumentConnected(4));

            // Zero means the request was accepted. The session itself arrives later through
            // OnNewDataEx.
            Assert.Equal(0, client.RequestData(app, 4));
            WaitFor(() => callbacks.Has("data 4"));
            // The text 9 between element brackets shows that the session's Peak value is in the
            // pushed xml.
            Assert.Contains(">9<", callbacks.Events.Single(e => e.StartsWith("data 4")));
            // ClearSession deletes the instrument's Session.xml from its folder.
            Assert.Equal(0, client.ClearSession(4));
            Assert.False(File.Exists(Path.Combine(folder, "Session.xml")));

            // No instrument connected for id 6
            Assert.Equal(1, client.RequestData(app, 6));
            Assert.Equal(1, client.ClearSession(6));
        }

        [Fact]
        public void Disconnect_closes_the_link_until_its_reconnect_or_Connect()
        {
            AddInstrument("4008", "AS2-17", Session("5"));
            AddInstrument("4009", "TS2-5", Session("6"));
            Start();
            var client = Client(new Callbacks());
            WaitFor(() => client.IsInstrumentConnected(4) && client.IsInstrumentConnected(5));

            // The first argument is a time in seconds before the link comes back on its own. The
            // waits below show this: 1 reconnects within the wait, 60 does not.
            client.Disconnect(1, 4);
            client.Disconnect(1, 5);
            // While the link is disconnected, GetData gives the empty string.
            Assert.Equal(string.Empty, client.GetData(4));
            WaitFor(() => client.GetData(4) == Session("5") && client.GetData(5) == Session("6"));   // both reconnected after 1 s

            client.Disconnect(60, 4);
            Assert.Equal(string.Empty, client.GetData(4));
            // Connect restores the link at once, without waiting out the 60 seconds.
            client.Connect(4);
            Assert.Equal(Session("5"), client.GetData(4));
        }

        [Fact]
        public void Secure_communication_is_negotiated_on_connect_and_carries_the_session()
        {
            // The extra text is appended as another key in Device.txt and turns on secure
            // communication for this instrument.
            AddInstrument("4008", "AS2-17", Session("11"), "SecureCommunication=true");
            Start();
            var client = Client(new Callbacks());
            WaitFor(() => client.IsInstrumentConnected(4));

            WaitFor(() => LogLines.Logs.Contains("Secure communications enabled id True"), 60000); // Mono makes the RSA key slowly under load.

            // Now the instrument answers only AES-encrypted requests and sends the session encrypted.
            Assert.Equal(Session("11"), client.GetData(4));
        }

        [Fact]
        public void Unknown_devices_and_clients_get_the_empty_answers()
        {
            Start();
            var client = Client(new Callbacks());
            var app = Guid.NewGuid();

            Assert.Null(client.GetDeviceDetails(99));
            Assert.False(client.IsInstrumentConnected(99));
            Assert.Equal(new Version(), client.GetInstrumentFirmwareVersion(99));
            Assert.Equal("0", client.GetInstrumentSerialNumber(99));
            Assert.Equal((int)PcControlMode.Detached, client.GetDeviceState(99).PcControlMode);
            Assert.Equal(string.Empty, client.GetData(99));
            Assert.Equal(-1, client.RequestData(app, 4));   // not registered
            client.Register(app, 4);
            // Registration alone is not enough: an unknown device id still gives -1.
            Assert.Equal(-1, client.RequestData(app, 99));
        }

        [Fact]
        public void A_cloud_print_the_instrument_raises_is_logged()
        {
            var folder = AddInstrument("4008", "AS2-17");
            Start();
            WaitFor(() => Client(new Callbacks()).IsInstrumentConnected(4));

            // CloudPrint.txt in the instrument folder raises a print. Its keys are one per line,
            // and FilePath may repeat.
            File.WriteAllText(Path.Combine(folder, "CloudPrint.txt"),
                "ApplicationNamespace=Audiometry\nSessionUniqueId=S-81\nFilePath=/prints/a.pdf\nFilePath=/prints/b.pdf\n");
            // The end line is waited for, and the detail lines are then checked without further
            // polling.
            WaitFor(() => LogLines.Logs.Contains("Cloud print task ended."));
            Assert.Contains("\tdeviceSerialNumber AS2-17", LogLines.Logs);
            Assert.Contains("\tsessionUniqueId S-81", LogLines.Logs);
            // Checking b.pdf shows that the second FilePath line is read, not only the first.
            Assert.Contains("\tfilePath /prints/b.pdf", LogLines.Logs);
        }

        [Fact]
        public void Settings_reach_the_instrument_and_Stop_saves_them_tells_the_clients_and_closes()
        {
            // The service saves its configuration under this shared application-data path. The
            // test therefore keeps any existing file and restores it at the end.
            var configFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "IXTADOR Instrument Service");
            var configFile = Path.Combine(configFolder, "Configuration.xml");
            Directory.CreateDirectory(configFolder);
            var saved = File.Exists(configFile) ? File.ReadAllText(configFile) : null;
            Start();
            var callbacks = new Callbacks();
            var client = Client(callbacks);
            client.Register(Guid.NewGuid(), 4);

            // Automatic date update is turned on before the instrument connects. Once it connects,
            // the instrument receives a Clock.txt in its Received folder.
            client.UpdateDateTime(1, true);
            var folder = AddInstrument("4008", "AS2-17");
            WaitFor(() => File.Exists(Path.Combine(folder, "Received", "Clock.txt")));
            // The PDF settings folder is kept in the configuration that Stop writes.
            client.UpdateDevicePdfSettingsFolder(4, "/srv/pdf settings");

            Service.Stop();
            // Setting Stopped keeps the fixture's Dispose from stopping the service a second time.
            Stopped = true;
            Assert.Equal("/srv/pdf settings", XElement.Load(configFile).Element("DevicePdfSettingsFolder").Value);
            Assert.Equal("true", XElement.Load(configFile).Element("AutoUpdateDateTime").Value);
            Assert.True(callbacks.Has("shutdown"));
            // After Stop the pipe endpoint is gone, so any call on the old channel throws.
            Assert.Throws<EndpointNotFoundException>(() => client.GetKnownDevices());
            // Puts the previous configuration file back, or removes the file when none existed
            // before the test.
            if (saved == null) File.Delete(configFile); else File.WriteAllText(configFile, saved);
        }
    }
}
