// Stand-in for a Spirit USB audiometer run by a PC (automated audiometry). The patient is simulated by the file
// Thresholds.txt in the instrument's folder, with lines "<Ear> <Frequency>=<Level>", e.g. "Left 1000=35": a tone
// is heard when its level reaches the threshold for its ear and frequency. The calibration date is the line
// CalibrationDate=yyyy-MM-dd of Device.txt.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CommonInterfaceDefs.SpiritII;

namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection
{
    public partial class SpiritDevice : IRemoteAudiometer
    {
        public const string ThresholdsFile = "Thresholds.txt";

        private XElement _audiometerStatus = new XElement("Status", new XAttribute("Presentations", 0), new XAttribute("Responses", 0));

        public DateTime CalibrationDate =>
            Info.TryGetValue("CalibrationDate", out var text) &&
            DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                ? date
                : DateTime.MinValue;

        public bool PresentTone(string ear, int frequency, int level)
        {
            if (!_source.IsEnabled || !_source.LinkOpen)
            {
                throw new InvalidOperationException("The instrument is not connected.");
            }

            var path = Path.Combine(Folder, ThresholdsFile);
            var threshold = File.Exists(path)
                ? ReadPairs(path).Where(p => p.Key == $"{ear} {frequency}").Select(p => (int?)int.Parse(p.Value)).FirstOrDefault()
                : null;
            var heard = level >= threshold;

            lock (_audiometerStatus)
            {
                _audiometerStatus.SetAttributeValue("Ear", ear);
                _audiometerStatus.SetAttributeValue("Frequency", frequency);
                _audiometerStatus.SetAttributeValue("Level", level);
                _audiometerStatus.SetAttributeValue("Presentations", (int)_audiometerStatus.Attribute("Presentations") + 1);
                _audiometerStatus.SetAttributeValue("Responses", (int)_audiometerStatus.Attribute("Responses") + (heard ? 1 : 0));
            }

            return heard;
        }

        public string GetStatus()
        {
            lock (_audiometerStatus)
            {
                return _audiometerStatus.ToString(SaveOptions.DisableFormatting);
            }
        }
    }
}
