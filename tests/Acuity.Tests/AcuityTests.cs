/*
 * Exercises the tray service's Acuity side through WCF clients built by the shared AcuityFixture.
 * It covers discovery registration and unregistration of per-device app endpoints, remote printing
 * into a per-device PDF folder, session file transfer into the tray, and patient list delivery.
 * Each test class registers one or more device ids in its constructor and then talks to the
 * endpoint opened for that id. The app side's callbacks are recorded in AppCallbacks.Events and
 * the tray side's in Tray. Because many assertions compare whole event sequences, they rely on
 * callbacks arriving in the order the calls were made.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using SyveVan;
using Xunit;

namespace Acuity.Tests
{
    public class DiscoveryTests : AcuityFixture
    {
        /// <summary>
        /// Runs for ids 7 and 8, whose peers are AudApp and ImpApp respectively, so the same
        /// register and unregister path is checked for both device endpoints.
        /// </summary>
        [Theory]
        [InlineData(7)]
        [InlineData(8)]
        public void ClientRegister_opens_the_app_endpoint_and_shows_the_app_as_a_device_until_ClientUnRegister(int id)
        {
            // Register returns the app's client guid, which ClientUnRegister needs further down to
            // remove exactly this registration.
            var app = Register(id, "AC-" + id);
            // EndpointOf gives the per-device address that registration opened; any call on it
            // proves the endpoint is listening.
            var print = Client<IIxtadorPcRemotePrint>(new AppCallbacks(), EndpointOf(id));
            Assert.Null(print.GetPrintToFolderPath());   // the endpoint answers
            Assert.Contains(id, TrayClient.GetKnownDevices());
            Assert.True(TrayClient.IsInstrumentConnected(id));
            // WaitFor polls, so this check tolerates the tray's connect entry showing up some time
            // after Register returns, unlike the direct queries above.
            WaitFor(() => Tray.Has($"connected {id} AC-{id}"));
            var details = TrayClient.GetDeviceDetails(id);
            // Tuples check serial, version and instrument in one assertion; the serial is the one
            // passed to Register, e.g. AC-7 for id 7.
            Assert.Equal(($"AC-{id}", "3.1.0.7", id), (details.SerialNumber, details.Version, details.Instrument));

            // The session comes from the app's own service, and ClearSession reaches it there.
            var peer = id == 7 ? AudApp : ImpApp;
            // A value unique to the id makes the GetData check fail if the tray answered with a
            // stale session or the other peer's.
            peer.Session = "<Session>" + id + "</Session>";
            Assert.Equal(peer.Session, TrayClient.GetData(id));
            // ClearSession answers 0 on success, and the peer recording clear shows the call was
            // forwarded to the app.
            Assert.Equal(0, TrayClient.ClearSession(id));
            Assert.True(peer.Has("clear"));

            // Unregistration goes through the shared discovery endpoint, not the per-device one,
            // with the same guid and id used to register.
            Client<IIxtadorWcfDiscovery>(new AppCallbacks(), SharedStrings.ServiceEndpoint).ClientUnRegister(app, id);
            // The per-device endpoint is closed by unregistering, so the proxy made earlier now
            // fails with EndpointNotFoundException.
            Assert.Throws<EndpointNotFoundException>(() => print.GetPrintToFolderPath());
            Assert.DoesNotContain(id, TrayClient.GetKnownDevices());
            Assert.False(TrayClient.IsInstrumentConnected(id));
            Assert.Null(TrayClient.GetDeviceDetails(id));
            // Asserted without WaitFor: the disconnect entry is expected as soon as
            // ClientUnRegister returns.
            Assert.True(Tray.Has($"disconnected {id}"));

            // Registering the same id again must succeed and reopen the address, showing
            // unregistration released it.
            Register(id);
            Assert.Null(Client<IIxtadorPcRemotePrint>(new AppCallbacks(), EndpointOf(id)).GetPrintToFolderPath());
        }

        [Fact]
        public void ClientUnRegister_keeps_the_device_id_while_another_client_is_registered_for_it()
        {
            // Two registrations share id 7: the app through Register and a second guid straight
            // through TrayClient.Register.
            var app = Register(7);
            var other = Guid.NewGuid();
            TrayClient.Register(other, 7);

            // Removing only the app's guid leaves the other registration, so id 7 stays connected
            // and known.
            Client<IIxtadorWcfDiscovery>(new AppCallbacks(), SharedStrings.ServiceEndpoint).ClientUnRegister(app, 7);
            Assert.True(TrayClient.IsInstrumentConnected(7));
            Assert.Contains(7, TrayClient.GetKnownDevices());
        }

        [Fact]
        public void OnServerShuttingDown_tells_the_app_and_drops_both_endpoints()
        {
            // Both ids are registered so the shutdown has two endpoints to tear down.
            Register(7);
            Register(8);

            // Shutdown is driven from the tray side, and AudApp (the id-7 peer) must receive it.
            TrayClient.OnServerShuttingDown();
            Assert.True(AudApp.Has("shutdown"));
            foreach (var id in new[] { 7, 8 })
            {
                // Each endpoint must be gone after the shutdown before it is registered again.
                Assert.Throws<EndpointNotFoundException>(() => Client<IIxtadorPcRemotePrint>(new AppCallbacks(), EndpointOf(id)).GetPrintToFolderPath());
                Register(id);   // the address is free again
                Assert.Null(Client<IIxtadorPcRemotePrint>(new AppCallbacks(), EndpointOf(id)).GetPrintToFolderPath());
            }
        }

        [Fact]
        public void A_service_configured_with_an_implementation_class_opens_its_endpoint_at_start()
        {
            // Reached by reflection on the assembly of CylaRo.DeviceService through the static
            // Default property; GetType returns null if the type name does not match.
            var settings = typeof(CylaRo.DeviceService).Assembly.GetType("CylaRo.Properties.Settings");
            var values = (System.Configuration.ApplicationSettingsBase)settings.GetProperty("Default").GetValue(null);
            // The constructor must capture this setting, since it is cleared again before Start;
            // clearing it keeps the shared settings at their default for other tests.
            values["ixtadorImplementationClass"] = "CylaRo.AcuityImp";
            var configured = new CylaRo.DeviceService();
            values["ixtadorImplementationClass"] = "";
            // The fixture's Service is stopped so that only the configured instance is running
            // while its endpoint is checked.
            Service.Stop();
            try
            {
                configured.Start();
                Assert.Null(Client<IIxtadorPcRemotePrint>(new AppCallbacks(), SharedStrings.AcuityImpServiceEndpoint).GetPrintToFolderPath());
            }
            finally
            {
                configured.Stop();
            }
            // After Stop the Imp endpoint no longer answers, showing it belonged to the configured
            // instance.
            Assert.Throws<EndpointNotFoundException>(() => Client<IIxtadorPcRemotePrint>(new AppCallbacks(), SharedStrings.AcuityImpServiceEndpoint).GetPrintToFolderPath());
            // The fixture's service is started again for later tests.
            Service.Start();
        }
    }

    /// <summary>
    /// Every test here speaks as the id-7 device through its remote print endpoint.
    /// </summary>
    public class RemotePrintTests : AcuityFixture
    {
        /// <summary>
        /// The duplex callbacks record the print service's events and supply PrintDirectory, the
        /// folder the app's PDF is taken from.
        /// </summary>
        private readonly AppCallbacks app = new AppCallbacks();
        private readonly IIxtadorPcRemotePrint print;
        private readonly string pdfRoot, remote;

        /// <summary>
        /// The remote folder must exist before tests write report.pdf into it. Nothing here creates
        /// pdfRoot or its device subfolder.
        /// </summary>
        public RemotePrintTests()
        {
            Register(7);
            print = Client<IIxtadorPcRemotePrint>(app, SharedStrings.AcuityAudServiceEndpoint);
            pdfRoot = Path.Combine(Root, "pdf");
            remote = app.PrintDirectory = Path.Combine(Root, "remote");
            Directory.CreateDirectory(remote);
        }

        [Fact]
        public void Status_answers_an_invalid_destination_then_a_missing_folder_then_ok()
        {
            // Calls in order: destination 3 is invalid and answers status 1, and destination 1
            // answers status 2 because no PDF folder is set yet.
            print.DeviceRequestRemotePrintStatus(3);
            print.DeviceRequestRemotePrintStatus(1);
            TrayClient.UpdateDevicePdfSettingsFolder(7, pdfRoot);
            // With the folder set, -1 is still an invalid destination (status 1), while 2 is valid
            // and answers 0.
            print.DeviceRequestRemotePrintStatus(-1);
            print.DeviceRequestRemotePrintStatus(2);
            // Each call adds exactly one status event, in call order.
            Assert.Equal(new[] { "status 1", "status 2", "status 1", "status 0" }, app.Events);
        }

        [Fact]
        public void GetPrintToFolderPath_is_the_device_folder_under_the_pdf_folder()
        {
            TrayClient.UpdateDevicePdfSettingsFolder(7, pdfRoot);
            // The folder is pdfRoot joined with the device's name, which for id 7 is the literal
            // asserted here.
            Assert.Equal(Path.Combine(pdfRoot, "AcuityAud"), print.GetPrintToFolderPath());
            // Id 8 yields the literal Unknown device subfolder rather than a name of its own.
            Register(8);
            Assert.Equal(Path.Combine(pdfRoot, "Unknown device"),
                Client<IIxtadorPcRemotePrint>(new AppCallbacks(), SharedStrings.AcuityImpServiceEndpoint).GetPrintToFolderPath());
        }

        [Fact]
        public void Save_to_pdf_moves_the_app_pdf_into_the_device_folder_under_the_session_guid()
        {
            TrayClient.UpdateDevicePdfSettingsFolder(7, pdfRoot);
            // The app's PDF is placed in PrintDirectory before the request is made.
            File.WriteAllText(Path.Combine(remote, "report.pdf"), "%PDF-1.4 a");
            var guid = Guid.NewGuid().ToString();

            // Destination 1 saves to PDF: the file is moved under the session guid, leaving the
            // remote folder empty.
            print.DeviceRequestRemotePrint(guid, "Report", 1);
            Assert.Equal("%PDF-1.4 a", File.ReadAllText(Path.Combine(pdfRoot, "AcuityAud", guid + ".pdf")));
            Assert.Empty(Directory.GetFiles(remote));
            // A successful save answers response 0 before printed, and both events carry the guid.
            Assert.Equal(new[] { $"response 0 {guid}", $"printed {guid}" }, app.Events);

            // With no PDF from the app the request still ends with a response, a failed one, and its completion.
            print.DeviceRequestRemotePrint(guid, "Report", 1);
            // The third event is the second request's response, which must not be a success
            // because the remote folder is now empty.
            Assert.NotEqual($"response 0 {guid}", app.Events.ElementAt(2));
            Assert.Equal($"printed {guid}", app.Events.Last());
        }

        /// <summary>
        /// Destinations 0 and 2 both copy the PDF to the temp folder instead of saving it under the
        /// device folder.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(2)]
        public void Print_and_preview_hand_a_temporary_copy_to_the_print_step(int destination)
        {
            TrayClient.UpdateDevicePdfSettingsFolder(7, pdfRoot);
            File.WriteAllText(Path.Combine(remote, "report.pdf"), "%PDF-1.4 b");
            var guid = Guid.NewGuid().ToString();
            // The expected temp name is the title with its colon replaced by a hyphen, since a
            // colon is not allowed in a Windows file name. For example, Report {guid} 10:30
            // becomes Report {guid} 10-30.pdf.
            var printFile = Path.Combine(Path.GetTempPath(), $"Report {guid} 10-30.pdf");
            try
            {
                print.DeviceRequestRemotePrint(guid, $"Report {guid} 10:30", destination);
                Assert.Equal("%PDF-1.4 b", File.ReadAllText(printFile));
                // Nothing is saved under the device folder for these destinations.
                Assert.Empty(Directory.GetFiles(Path.Combine(pdfRoot, "AcuityAud")));
                // There is exactly one response per request, whatever its code.
                Assert.Single(app.Events, e => e.StartsWith("response ") && e.EndsWith(guid));
                Assert.Equal($"printed {guid}", app.Events.Last());
                if (destination == 0)   // the bundled SumatraPDF is not here: its start error is the response
                    Assert.NotEqual($"response 0 {guid}", app.Events.First());
            }
            finally
            {
                // Deleted in finally so a failed assertion does not leave the temp copy behind.
                File.Delete(printFile);
            }
        }
    }

    public class SessionTransferTests : AcuityFixture
    {
        private readonly AppCallbacks app = new AppCallbacks();
        private readonly IIxtadorPcDataTransfer transfer;
        /// <summary>
        /// One guid per test instance names the session file and tags every transfer event.
        /// </summary>
        private readonly string guid = Guid.NewGuid().ToString();

        public SessionTransferTests()
        {
            Register(7);
            transfer = Client<IIxtadorPcDataTransfer>(app, SharedStrings.AcuityAudServiceEndpoint);
            // Only the path is set; each test decides whether the folder exists.
            app.TransferDirectory = Path.Combine(Root, "transfer");
        }

        [Fact]
        public void The_session_file_reaches_the_tray_then_the_transfer_completes_once()
        {
            Directory.CreateDirectory(app.TransferDirectory);
            // The app's session file is named after the guid, with .xml, inside its
            // TransferDirectory.
            File.WriteAllText(Path.Combine(app.TransferDirectory, guid + ".xml"), "<Session>t</Session>");

            transfer.DeviceRequestSessionTransfer(guid);
            // The file's XML reaches the tray as data for device 7.
            Assert.True(Tray.Has("data 7 <Session>t</Session>"));
            // The app's reply transfer 0 comes first, then a single completion.
            Assert.Equal(new[] { $"transfer 0 {guid}", $"complete {guid}" }, app.Events);
        }

        [Fact]
        public void A_busy_app_ends_the_transfer_and_a_missing_folder_completes_it_without_data()
        {
            // Reply 2 makes the app answer busy, which ends the request without a completion.
            app.TransferReply = 2;
            transfer.DeviceRequestSessionTransfer(guid);
            Assert.False(app.Has("complete"));

            app.TransferReply = 0;
            // With reply 0 but no transfer folder created, the request still completes, and no
            // data reaches the tray.
            transfer.DeviceRequestSessionTransfer(guid);
            Assert.Equal($"complete {guid}", app.Events.Last());
            Assert.False(Tray.Has("data"));
        }
    }

    public class PatientListTests : AcuityFixture
    {
        /// <summary>
        /// A fixed id lets the sent list be compared field by field.
        /// </summary>
        private const string Id = "0f8fad5b-d9cb-469f-a165-70867728950e";
        private readonly AppCallbacks app = new AppCallbacks();
        private readonly IIxtadorRemoteOperations operations;

        public PatientListTests()
        {
            // Id 8's endpoint is used throughout; the device id passed to GetPatientList selects
            // the list independently of it.
            Register(8);
            operations = Client<IIxtadorRemoteOperations>(app, SharedStrings.AcuityImpServiceEndpoint);
            // PatientFolder is emptied so files from earlier tests cannot be picked up.
            Directory.CreateDirectory(PatientFolder);
            foreach (var file in Directory.GetFiles(PatientFolder))
                File.Delete(file);
        }

        /// <summary>
        /// Single fails unless exactly one patients event arrived; the prefix is cut to leave the
        /// sent payload.
        /// </summary>
        private string Received => app.Events.Single().Substring("patients ".Length);

        /// <summary>
        /// Ids 1 and 4, 2 and 5, and 3 and 6 map to the same list file name.
        /// </summary>
        [Theory]
        [InlineData(1, "AudioStarPatientList")]
        [InlineData(4, "AudioStarPatientList")]
        [InlineData(2, "TympStarPatientList")]
        [InlineData(5, "TympStarPatientList")]
        [InlineData(3, "PelloPatientList")]
        [InlineData(6, "PelloPatientList")]
        public void The_xml_list_of_the_id_group_is_sent_then_removed(int deviceId, string name)
        {
            var xml = $"<PatientList><Patient><EntityId>{Id}</EntityId><FirstName>Ann</FirstName></Patient></PatientList>";
            var file = Path.Combine(PatientFolder, name + ".xml");
            File.WriteAllText(file, xml);
            // A CSV with the same name sits beside the XML file.
            File.WriteAllText(Path.Combine(PatientFolder, name + ".csv"), "header\n" + Guid.NewGuid());

            operations.GetPatientList(deviceId);
            Assert.Equal(xml, Received);   // the XML file goes before the CSV
            // The sent XML file is deleted.
            Assert.False(File.Exists(file));
        }

        [Theory]
        [InlineData(1, "AudioStarPatientList")]
        [InlineData(5, "TympStarPatientList")]
        [InlineData(3, "PelloPatientList")]
        public void The_csv_list_is_converted_to_a_patient_list(int deviceId, string name)
        {
            var file = Path.Combine(PatientFolder, name + ".csv");
            // Builds a 23-column row c0 to c22, then overrides column 0 with the id, column 5 with
            // gender code 2 and column 6 with the birth date.
            var fields = Enumerable.Range(0, 23).Select(i => "c" + i).ToArray();
            fields[0] = Id;
            fields[5] = "2";
            fields[6] = "1950-04-03";
            // The first line is a header. The third row has only seven fields and an id that is
            // not a guid.
            File.WriteAllLines(file, new[] { "header", string.Join(",", fields), "not-a-guid,P2,Bo,Berg,,Male,x" });

            operations.GetPatientList(deviceId);
            var patients = XElement.Parse(Received).Elements("Patient").ToList();
            Assert.Equal(2, patients.Count);
            var first = patients[0];
            string Field(string element) => (string)first.Element(element);
            // Columns 0 to 6 give id, identifier, first, last and middle name, gender and
            // birthdate; code 2 is written as Female.
            Assert.Equal(new[] { Id, "c1", "c2", "c3", "c4", "Female", "1950-04-03" },
                new[] { "EntityId", "Identifier", "FirstName", "LastName", "MiddleName", "Gender", "Birthdate" }.Select(Field));
            // Address fields come from columns 7, 8, 11, 14, 17, 19, 20 and 22.
            Assert.Equal(new[] { "c7", "c8", "c11", "c14", "c17", "c19", "c20", "c22" },
                new[] { "Address1", "Address2", "ZipCode", "City", "State", "Country", "PhoneNumber", "Email" }.Select(Field));
            // A short row keeps the fields read before it ended; a bad id becomes the empty guid.
            Assert.Equal(new[] { Guid.Empty.ToString(), "Berg", "Male", "0001-01-01" },
                new[] { "EntityId", "LastName", "Gender", "Birthdate" }.Select(e => (string)patients[1].Element(e)));
            // The short row ends before column 7, so it has no Address1. Its text Male in column 5
            // passes through, and the unparsable x becomes the default date 0001-01-01.
            Assert.Null(patients[1].Element("Address1"));
            // The CSV is also deleted once it has been sent.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void No_folder_no_file_an_unreadable_or_invalid_list_and_an_unknown_id_send_an_empty_list()
        {
            // Five requests, each failing differently: no folder, an empty folder, malformed XML
            // for id 4, a patient without EntityId for id 6, and id 7, which has no list name.
            Directory.Delete(PatientFolder);
            operations.GetPatientList(1);
            Directory.CreateDirectory(PatientFolder);
            operations.GetPatientList(2);
            var unreadable = Path.Combine(PatientFolder, "AudioStarPatientList.xml");
            File.WriteAllText(unreadable, "<PatientList>");
            operations.GetPatientList(4);
            var file = Path.Combine(PatientFolder, "PelloPatientList.xml");
            File.WriteAllText(file, "<PatientList><Patient><FirstName>Ann</FirstName></Patient></PatientList>");
            operations.GetPatientList(6);
            operations.GetPatientList(7);

            // Every failure still sends one patients event with an empty payload.
            Assert.Equal(Enumerable.Repeat("patients ", 5), app.Events);
            Assert.True(File.Exists(file));   // kept for a later request
            File.Delete(file);
            File.Delete(unreadable);
        }
    }
}
