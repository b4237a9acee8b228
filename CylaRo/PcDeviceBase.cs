/*
 * Implements the device-side WCF contracts that PC device services share: remote print, session
 * transfer, patient list delivery and shutdown notice. Each request takes the calling device's
 * callback channel from the current operation context, does its file work and answers through that
 * channel, usually ending with a completion call. Printed PDFs are moved from a directory the
 * device names into the configured PDF settings folder, under a subfolder chosen by DeviceId.
 * Session XML is read from a directory the device names and handed to the instrument service
 * callback. Subclasses supply host start and stop, the hosting address and the session calls, and
 * Dispose stops the host.
 */
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Domain.ModelEntities;
using ValbeLia.ObdeVo.Domain.ModelProperties;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Xml;
using ValbeLia.PublicInterface;
using SyveVan;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace CylaRo
{
    /// <summary>
    /// One instance serves every call, and calls may overlap, so the per-request methods keep their
    /// working state in locals.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.Single)]
    [CallbackBehavior(IncludeExceptionDetailInFaults = true, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public abstract class PcDeviceBase : IIxtadorPublicDeviceSource, IIxtadorPcRemotePrint, IIxtadorPcDataTransfer, IIxtadorRemoteOperations, IDisposable
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set and replaced by the subclass's StartServiceHost and cleared by StopServiceHost; null
        /// before the first start and after a clean stop.
        /// </summary>
        protected ServiceHost ServiceHost;

        /// <summary>
        /// Status codes that DeviceRequestRemotePrintStatus sends: 0 lets printing go ahead, 1
        /// means the destination is out of range, 2 means no PDF settings folder is configured.
        /// </summary>
        private const int RemotePrintStatusOk = 0;
        private const int RemotePrintStatusInvalidOption = 1;
        private const int RemotePrintStatusInvalidDevicePdfSettingsFolder = 2;
        /// <summary>
        /// This class's own copies of the binding and the remote address, used here only by
        /// OnServerShuttingDown.
        /// </summary>
        private readonly NetNamedPipeBinding binding = new NetNamedPipeBinding("BindingSettings");
        private readonly string endpointAddress = "net.pipe://localhost/IxtadorAcuityAudService/AA745420-46D6-4E99-8418-BE916C7F123C";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="deviceId"></param>
        /// <param name="serialNumber"></param>
        /// <param name="deviceDescription"></param>
        /// <param name="deviceVersion"></param>
        /// <param name="deviceType"></param>
        /// <param name="instanceId"></param>
        private protected PcDeviceBase(Guid clientId, int deviceId, string serialNumber, string deviceDescription, Version deviceVersion, int deviceType, Guid instanceId)
        {
            ClientId = clientId;
            DeviceId = deviceId;
            SerialNumber = serialNumber;
            DeviceDescription = deviceDescription;
            DeviceVersion = deviceVersion;
            DeviceType = deviceType;
        }

        /// <summary>
        /// Opens the device service and starts listening for data
        /// </summary>
        public abstract void StartServiceHost();
        public abstract void StopServiceHost();

        protected abstract string ServiceUri { get; }

        public abstract string GetSession();
        public abstract void ClearSession();

        #region Service Properties
        Guid ClientId { get; }

        internal int DeviceId { get; }

        string SerialNumber { get; }

        string DeviceDescription { get; }

        Version DeviceVersion { get; }

        protected int DeviceType { get; }

        /// <summary>
        /// Subfolder name for this device's PDFs, chosen by DeviceId. Five instrument ids map to
        /// their instrument strings, and every other id, such as a Pello device, yields 'Unknown
        /// device', which still becomes a folder name.
        /// </summary>
        string AcuityFolder
        {
            get
            {
                switch (DeviceId)
                {
                    case (int)IxtadorInstrumentConstants.Id.AudioStarPro:
                        return IxtadorInstrumentConstants.ToInstrumentString(IxtadorInstrumentConstants.Id.AudioStarPro);

                    case (int)IxtadorInstrumentConstants.Id.AudioStarPro2:
                        return IxtadorInstrumentConstants.ToInstrumentString(IxtadorInstrumentConstants.Id.AudioStarPro2);

                    case (int)IxtadorInstrumentConstants.Id.TympStarPro:
                        return IxtadorInstrumentConstants.ToInstrumentString(IxtadorInstrumentConstants.Id.TympStarPro);

                    case (int)IxtadorInstrumentConstants.Id.AudioStarProEs:
                        return IxtadorInstrumentConstants.ToInstrumentString(IxtadorInstrumentConstants.Id.AudioStarProEs);

                    case (int)IxtadorInstrumentConstants.Id.AudioStarPro2Es:
                        return IxtadorInstrumentConstants.ToInstrumentString(IxtadorInstrumentConstants.Id.AudioStarPro2Es);
                    default: return "Unknown device";
                }
            }
        }
        #endregion Service Properties

        /// <summary>
        /// DeviceVersion must be non-null, or ToString throws here; the other fields are copied as
        /// stored.
        /// </summary>
        public virtual DeviceDetails GetDeviceDetails()
        {
            Log.Info("PcDeviceBase: GetDeviceDetails entry.");
            return new DeviceDetails
            {
                ClientId = ClientId,
                Version = DeviceVersion.ToString(),
                Instrument = DeviceId,
                ProductName = DeviceDescription,
                SerialNumber = SerialNumber,
            };
        }

        /// <summary>
        /// Returns null when no PDF settings folder is configured, and otherwise '&lt;settings
        /// folder&gt;\&lt;AcuityFolder&gt;'.
        /// </summary>
        public virtual string GetPrintToFolderPath()
        {
            return string.IsNullOrEmpty(DeviceService.Configuration.DevicePdfSettingsFolder)
                ? null
                : Path.Combine(DeviceService.Configuration.DevicePdfSettingsFolder, AcuityFolder);
        }

        /// <summary>
        /// Answers a remote print status request through the remote-print callback with one of the
        /// three status codes. Nothing is sent when there is no callback channel, or when anything
        /// throws, because the exception is swallowed.
        /// </summary>
        public virtual void DeviceRequestRemotePrintStatus(int destination)
        {
            try
            {
                Log.Info("Method entry: OnDeviceRequestRemotePrintStatus");
                var ixtadorRemotePrint = GetCallbackChannel<IIxtadorPcRemotePrintCallbacks>();
                // Accepts only destinations whose numeric value lies between DefaultPrinter and
                // PrintPreview inclusive; any other value gets status 1.
                if (destination < (int)IxtadorInstrumentConstants.RemotePrintMode.DefaultPrinter ||destination > (int)IxtadorInstrumentConstants.RemotePrintMode.PrintPreview)
                {
                    ixtadorRemotePrint?.PcRemotePrintResponseStatus(RemotePrintStatusInvalidOption);
                    return;
                }
                // A valid destination with no configured PDF folder gets status 2, because
                // DeviceRequestRemotePrint saves into that folder.
                if (string.IsNullOrEmpty(DeviceService.Configuration.DevicePdfSettingsFolder))
                {
                    ixtadorRemotePrint?.PcRemotePrintResponseStatus(RemotePrintStatusInvalidDevicePdfSettingsFolder);
                    return;
                }

                ixtadorRemotePrint?.PcRemotePrintResponseStatus(RemotePrintStatusOk);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Handles one remote print job. HandleRemotePrint moves the device's PDF and then prints,
        /// previews or saves it, and any error code it sets or throws becomes result. The device is
        /// then told the outcome and that the job is complete, keyed by guid.
        /// </summary>
        public virtual void DeviceRequestRemotePrint(string guid, string name, int destination)
        {
            // Stays 0 on success; the local function sets it to a Win32 native error code or to an
            // exception HResult.
            var result = 0;
            var callback = GetCallbackChannel<IIxtadorPcRemotePrintCallbacks>();

            void HandleRemotePrint()
            {
                Log.Info("Method entry: HandleRemotePrint");
                var folder = Path.Combine(DeviceService.Configuration.DevicePdfSettingsFolder, AcuityFolder);
                // The directory that holds the device's rendered PDF comes from the device itself,
                // through the callback.
                var dirInfo = new DirectoryInfo(callback.GetRemotePrintDirectory());
                // Takes the first PDF in the callback's directory; an empty directory throws here,
                // which is logged and reported with the exception's HResult.
                var remotePath = dirInfo.GetFiles("*.pdf").ToArray()[0].FullName;
                // Colons are not allowed in Windows file names, so a name such as 'Report 10:30'
                // becomes 'Report 10-30' before it is used.
                name = name.Replace(':', '-');
                switch (destination)
                {
                    case (int)IxtadorInstrumentConstants.RemotePrintMode.DefaultPrinter:
                    case (int)IxtadorInstrumentConstants.RemotePrintMode.PrintPreview:
                        // Moves the PDF into the device folder under the job name; a null or empty
                        // path means the save failed before the path was built, and the job ends
                        // with result still 0.
                        var localPath = SaveRemotePdfFile(remotePath, name);
                        if (string.IsNullOrEmpty(localPath))
                        {
                            return;
                        }

                        try
                        {
                            // PCM2-165 - Workaround SumatraPDF for Windows 11 after using a Static print file
                            var tempPrintFile = CombineInFolder(Path.GetTempPath(), name + ".pdf");
                            // The saved file is copied to the temp folder and the saved copy
                            // deleted, so print and preview both work from the temp copy and the
                            // device folder does not keep the file.
                            File.Copy(localPath, tempPrintFile, true);
                            if (File.Exists(localPath))
                            {
                                File.Delete(localPath);
                            }
                            // PCM2-165.

                            var execPath = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location) + "\\SumatraPDF-3.4.6-64.exe";
                            // Preview starts the temp PDF path itself with Process.Start; printing
                            // runs the viewer executable expected beside the entry assembly.
                            if (destination.Equals((int)IxtadorInstrumentConstants.RemotePrintMode.PrintPreview))
                            {
                                Process.Start(tempPrintFile);
                            }
                            else
                            {
                                using (var proc = new Process())
                                {
                                    // The arguments ask for silent printing to the default
                                    // printer, and the quoted path stays one argument even when it
                                    // contains spaces. The Process object is disposed after Start,
                                    // without waiting for the print to finish.
                                    proc.StartInfo = new ProcessStartInfo(execPath, " -print-to-default -silent " + "\"" + tempPrintFile + "\"") { UseShellExecute = false };

                                    proc.Start();
                                }
                            }
                        }
                        catch (Win32Exception ex)
                        {
                            // A Win32Exception, for example when the executable cannot be started,
                            // reports its native error code instead of the HResult.
                            Log.Error(ex);
                            result = ex.NativeErrorCode;
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                            result = ex.HResult;
                        }
                        // Leaves HandleRemotePrint with result holding any error from the print or
                        // preview step.
                        return;

                    case (int)IxtadorInstrumentConstants.RemotePrintMode.SaveToPdf:
                        // Save-to-PDF stores the file under the guid rather than the job name. The
                        // guid-named XML path is built with CombineInFolder, which throws if the
                        // guid would lead outside the folder.
                        var savedPdfPath = SaveRemotePdfFile(remotePath, guid);
                        var metaDataPath = CombineInFolder(folder, guid + ".xml");

                        var queuedFiles = new List<string>
                            {
                                metaDataPath,
                                savedPdfPath
                            };

                        break;

                    default:
                        // Any other destination only saves the PDF under the job name: no print,
                        // no preview and no metadata path.
                        SaveRemotePdfFile(remotePath, name);
                        break;
                }
            }

            // Exceptions from HandleRemotePrint are logged and turned into result through their
            // HResult. Examples are an empty PDF directory and a file name that was rejected.
            try
            {
                HandleRemotePrint();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                result = ex.HResult;
            }

            // The device's reply replaces the local result; a nonzero reply is only logged, and
            // PcRemotePrintComplete is still sent afterwards.
            result = callback.PcRemotePrintResponse(result, guid);

            if (result != 0)
            {
                Log.Error("ixtadorRemotePrint.PcRemotePrintResponse returns an exception response");
            }

            //This is important so that we know we are done.
            callback.PcRemotePrintComplete(guid);
        }

        /// <summary>
        /// Moves the remote PDF to '&lt;settings folder&gt;\&lt;device folder&gt;\&lt;name&gt;.pdf'
        /// and creates the folder when needed. Errors are logged and swallowed. The return is null
        /// if the failure came before the path was built, and otherwise the intended path, whether
        /// or not the move succeeded.
        /// </summary>
        private string SaveRemotePdfFile(string remotePath, string name)
        {
            string localPath = null;

            try
            {
                Log.Info("Method entry: SaveRemotePdfFile");
                var folder = Path.Combine(DeviceService.Configuration.DevicePdfSettingsFolder, AcuityFolder);

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                //Save the cached remote print file to the device PDF settings folder
                localPath = CombineInFolder(folder, name + ".pdf");
                // An existing file of the same name is deleted first, because File.Move throws
                // when the destination already exists; the move also removes the file from the
                // device's directory.
                if (File.Exists(localPath))
                {
                    File.Delete(localPath);
                }

                File.Move(remotePath, localPath);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return localPath;
        }

        /// <summary>
        /// Builds a full path for fileName inside folder and throws ArgumentException when the
        /// result would lie outside it; an empty folder means the current directory.
        /// </summary>
        private static string CombineInFolder(string folder, string fileName)
        {
            // The folder is normalized to a full path that ends in exactly one separator, so a
            // sibling path such as 'C:\PdfOld\x.pdf' cannot pass as being inside 'C:\Pdf'.
            var baseFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            // Example: folder 'C:\Pdf' and name '..\x.pdf' resolve to 'C:\x.pdf', which does not
            // start with 'C:\Pdf\', so this throws. A rooted name replaces the folder in
            // Path.Combine and passes only if it already points inside the folder. Case is
            // ignored, as it is in Windows paths.
            if (!fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("File name must stay inside its folder: " + fileName);
            }
            return fullPath;
        }

        /// <summary>
        /// Sends one session to the instrument service. The device is first told whether any client
        /// is registered for this device (0 yes, 1 no), and the transfer goes on only if the device
        /// replies 0. The session file '&lt;guid&gt;.xml' is then read from the directory the
        /// device names and passed on with DeviceId, and PcTransferComplete closes the exchange.
        /// </summary>
        public virtual void DeviceRequestSessionTransfer(string guid)
        {
            // Logs the two refusal statuses it knows; any other nonzero reply ends the transfer
            // without a log line.
            void HandleTransferResponse(int i)
            {
                switch (i)
                {
                    case (int)IxtadorInstrumentConstants.EPcSessionTransferStatus.NoSessionFound:
                        Log.Warn("PcSessionTransferResponse: No session found with given session guid");
                        break;

                    case (int)IxtadorInstrumentConstants.EPcSessionTransferStatus.Busy:
                        Log.Warn("PcSessionTransferResponse: Device cannot send session due to being busy");
                        break;
                }
            }

            Log.Info("Method Entry: DeviceRequestSessionTransfer");
            int result;

            var callback = GetCallbackChannel<IIxtadorPcDataTransferCallbacks>();

            Log.Info("Method Call: PcSessionTransferResponse");
            result = callback.PcSessionTransferResponse(DeviceService.AnyRegisteredClientsForDevice(DeviceId) ? 0 : 1, guid);
            Log.Info("Method Return: PcSessionTransferResponse");
            // A nonzero reply returns without PcTransferComplete.
            if (result != 0)
            {
                HandleTransferResponse(result);
                return;
            }

            var path = callback.GetSessionTransferDirectory();

            // A missing transfer directory still sends PcTransferComplete but forwards no data.
            if (!Directory.Exists(path))
            {
                Log.Warn("Session transfer folder does not exist. " + path);
                callback.PcTransferComplete(guid);
                return;
            }

            Log.Info("File.ReadAllText Call");
            // An exception here, such as a missing session file or a guid that resolves outside
            // the directory, leaves the method before PcTransferComplete is sent.
            var data = File.ReadAllText(CombineInFolder(path, guid + ".xml"));
            Log.Info("File.ReadAllText Return");

            // With no instrument service callback, the data is dropped with a warning and the
            // transfer is still completed.
            if (DeviceService.InstrumentServiceCallback != null)
            {
                Log.Info("Method Call: OnNewDataEx");
                DeviceService.InstrumentServiceCallback.OnNewDataEx(data, DeviceId);
            }
            else
            {
                Log.Warn("Instrument Service tray application is not running.");
            }

            //This is important so that we know we are done.
            callback.PcTransferComplete(guid);
            Log.Info("Method Exit: DeviceRequestSessionTransfer");
        }

        /// <summary>
        /// Sends the device's patient list, preferring XML over CSV, and deletes the source file
        /// only after a successful send. Every failure before that sends an empty string.
        /// </summary>
        public virtual void GetPatientList(int deviceId)
        {
            Console.WriteLine($"{nameof(GetPatientList)} called for device {deviceId}");
            Log.Info($"{nameof(GetPatientList)} called for device {deviceId}");

            var callback = GetCallbackChannel<IIxtadorRemoteOperationCallbacks>();
            var listSent = false;

            try
            {
                var xml = new XmlDocument();
                // Patient lists are read from a fixed folder under the machine's common
                // application data; the trailing separator lets the full-path comparisons below
                // match the enumerated names.
                var patientFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "IXTADOR Instrument Service", "PatientList") + Path.DirectorySeparatorChar;
                var deviceString = string.Empty;
                // The deviceId argument chooses the base file name, and the Pro and Pro2 variants
                // share one name. Any other id is answered at once with an empty list.
                switch (deviceId)
                {
                    case (int)IxtadorInstrumentConstants.Id.AudioStarPro:
                    case (int)IxtadorInstrumentConstants.Id.AudioStarPro2:
                        deviceString = "AudioStarPatientList";
                        break;
                    case (int)IxtadorInstrumentConstants.Id.TympStarPro:
                    case (int)IxtadorInstrumentConstants.Id.TympStarPro2:
                        deviceString = "TympStarPatientList";
                        break;
                    case (int)IxtadorInstrumentConstants.Id.Pello:
                    case (int)IxtadorInstrumentConstants.Id.Pello2:
                        deviceString = "PelloPatientList";
                        break;
                    default:
                        Log.Error("No Patient List found.");
                        callback.SavePatientList(string.Empty);
                        return;
                }

                // specific deviceString filenames
                var xmlFile = deviceString + ".xml";
                var csvFile = deviceString + ".csv";

                // get all files with tag, e.g. 'PelloPatientList', then filter to only xml & csv extensions
                var selectedFiles = Directory.EnumerateFiles(patientFolder, deviceString + ".*").Where(s => s.EndsWith(".xml") || s.EndsWith(".csv")).ToList();

                // attempt to locate patient list xml
                if (selectedFiles.Contains(patientFolder + xmlFile, StringComparer.InvariantCultureIgnoreCase))
                {
                    // The XML list wins when both files exist; deviceString now holds the loaded
                    // file's full path, so the delete below removes that file.
                    deviceString = patientFolder + xmlFile;
                    xml.Load(deviceString);
                }
                // attempt to locate patient list csv, then convert to xml
                else if (selectedFiles.Contains(patientFolder + csvFile, StringComparer.InvariantCultureIgnoreCase))
                {
                    deviceString = patientFolder + csvFile;
                    // A CSV list is converted through CsvToXml, one patient per data row.
                    xml = CsvToXml(deviceString);
                }
                else
                {   // no file found
                    Log.Info($"Method Exit: GetPatientListFile(...)");
                    callback.SavePatientList(string.Empty);
                    return;
                }
                // validate xml

                var validationError = XmlPatientList.ValidatePatientList(xml);
                // A list that fails validation is answered with an empty string, and its file is
                // left in place.
                if (validationError != null)
                {
                    Log.Warn(validationError);
                    Log.Info($"Method Exit: GetPatientListFile(...)");
                    callback.SavePatientList(string.Empty);
                    return;
                }

                callback.SavePatientList(xml.InnerXml);
                // Set before the delete, so a failing delete does not send a second, empty list
                // after the real one.
                listSent = true;

                // The file is consumed once sent, so the next request gets an empty list unless a
                // new file has been written.
                File.Delete(deviceString);
            }
            catch (Exception ex)
            {
                Log.Error("Patient List Failed");
                Log.Error(ex);
                Log.Info($"Method Exit: GetPatientListFile(...)");
                // Any earlier failure, such as a missing patient folder, is answered with an empty
                // list.
                if (!listSent)
                {
                    callback?.SavePatientList(string.Empty);
                }
            }
        }

        /// <summary>
        /// Treats the first line as a header and turns each following line into one patient through
        /// a plain comma split; a file with only a header gives a list with no patients.
        /// </summary>
        private static XmlDocument CsvToXml(string filename)
        {
            Log.Info("Method Entry: CsvToXml(...)");

            var xml = new XmlPatientList();

            // skip header row, so start at 1
            var fileLines = File.ReadAllLines(filename);
            for (var i = 1; i < fileLines.Length; ++i)
            {
                xml.AddPatient(CreatePatientDemographics(fileLines[i].Split(',')));
            }
            var doc = xml.Serialize();

            Log.Info($"Method Exit: CsvToXml(...)");
            return doc;
        }

        /// <summary>
        /// Maps one CSV row by column position: 0 id, 1 identifier, 2 first name, 3 last name, 4
        /// middle name, 5 gender, 6 birthdate, 7 and 8 address lines, 11 zip, 14 city, 17 state, 19
        /// country, 20 phone, 22 email. All other columns are ignored.
        /// </summary>
        private static PatientDemographics CreatePatientDemographics(string[] fields)
        {
            Log.Info("Method Entry: CreatePatientDemographics(...)");

            // An id that is not a GUID becomes Guid.Empty; Split always returns at least one
            // element, so fields[0] exists.
            var patient = new PatientDemographics
            {
                EntityId = Guid.TryParse(fields[0], out var entityId) ? entityId : default
            };
            // A row with fewer than 23 fields throws at its first missing index, and the patient
            // keeps only the fields set so far. For example, a 10-field row fills through
            // Address2, fields[11] then throws, and the partial patient is still returned and
            // added.
            try
            {
                patient.Identifier = new ShortText(fields[1]);
                patient.FirstName = new ShortText(fields[2]);
                patient.LastName = new ShortText(fields[3]);
                patient.MiddleName = new ShortText(fields[4]);
                // Numeric gender: 1 is Male, 2 is Female, and any other number leaves Gender
                // unset; non-numeric text goes to Enumeration<Gender>.Convert.
                if (int.TryParse(fields[5], out var genderNumber))
                {
                    switch (genderNumber)
                    {
                        case 1:
                            patient.Gender = Gender.Male;
                            break;
                        case 2:
                            patient.Gender = Gender.Female;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    patient.Gender = Enumeration<Gender>.Convert(fields[5]);
                }
                // An unparsable date leaves birthdate at DateTime.MinValue, which is stored as it
                // is. The invariant culture makes the accepted format independent of the machine's
                // settings.
                DateTime.TryParse(fields[6], CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime birthdate);
                patient.Birthdate = birthdate;
                patient.Address1 = fields[7];
                patient.Address2 = fields[8];
                patient.ZipCode = fields[11];
                patient.City = fields[14];
                patient.State = fields[17];
                patient.Country = fields[19];
                patient.PhoneNumber = fields[20];
                patient.Email = fields[22];
            }
            catch (Exception ex)
            {
                Log.Error("Patient List, CSV to XML failed");
                Log.Error(ex);
            }

            Log.Info($"Method Exit: CreatePatientDemographics(...)");
            return patient;
        }

        /// <summary>
        /// Passes the shutdown notice on to the remote service through a one-call duplex channel,
        /// writes any failure to the console and closes the factory in all cases. The factory is
        /// built outside the try, so an error while building it reaches the caller.
        /// </summary>
        public void OnServerShuttingDown()
        {
            Console.WriteLine($"{nameof(OnServerShuttingDown)} called for device {DeviceId}");
            Log.Info($"{nameof(OnServerShuttingDown)} called for device {DeviceId}");
            DuplexChannelFactory<IAcuityAudInterface> factory = new DuplexChannelFactory<IAcuityAudInterface>(new InstanceContext(this), binding, endpointAddress);
            try
            {
                factory.Open();
                IAcuityAudInterface ixtadorAcuityAud = factory.CreateChannel();
                Console.WriteLine($"Calling the 'ClearSession' method on the '{nameof(IAcuityAudInterface)}' interface");
                Console.WriteLine();

                ixtadorAcuityAud.OnServerShuttingDown();
                ((ICommunicationObject)ixtadorAcuityAud).Close();
            }
            catch (FaultException<IxtadorServiceFault> faultEx)
            {
                Console.WriteLine(faultEx.Detail.Message);
            }
            catch (EndpointNotFoundException endpointNotFoundEx)
            {
                Console.WriteLine(endpointNotFoundEx);
            }
            catch (CommunicationObjectFaultedException commEx)
            {
                Console.WriteLine(commEx);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                factory?.Close();
            }
        }

        /// <summary>
        /// Returns the caller's callback channel as T, or default (null for interfaces) when there
        /// is none. This happens outside a service call, where OperationContext.Current is null, or
        /// when the channel does not implement T.
        /// </summary>
        static private T GetCallbackChannel<T>()
        {
            try
            {
                return OperationContext.Current.GetCallbackChannel<T>();
            }
            catch (Exception)
            {
                return default(T);
            }
        }
        /// <summary>
        /// Disposing stops the service host through the subclass's StopServiceHost.
        /// </summary>
        public virtual void Dispose() => StopServiceHost();
    }
}
