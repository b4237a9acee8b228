/*
 * Loads the service settings from an XML file with XmlSerializer and writes them back. Load must
 * run before Save, because Load records the file path in a static field that Save writes to. The
 * format version is also static: deserializing sets it from the file's Version attribute, Load
 * checks it for 1.0 and then fills serial port values from the registry, and Save resets it to 1.1
 * before writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace ValbeLia.GalvoTor.Settings
{
    [Serializable]
    public class Configuration
    {
        private const string VersionMoniker = "1.1";
        private const string Version10Moniker = "1.0";
        private static string xmlPath;
        /// <summary>
        /// Static, so the Version setter called during deserialization changes it for every
        /// instance; a file without the attribute leaves the earlier value.
        /// </summary>
        private static string version = VersionMoniker;
        private bool autoUpdateDateTime;

        private bool enableIxtador61DataPort;
        private bool ixtador61ManualPortSetting;
        private string ixtador61LastComPort;
        private bool enableTympStarDataPort;
        private bool tympStarManualPortSetting;
        private string tympStarLastComPort;

        private static readonly string[] supportedCultures = { "en", "de", "es", "it", "pt", "ru", "tr", "th", "cs" };
        [XmlAttribute]
        public string Version 
        {
            get => version;
            set => version = value;
        }

        public bool AutoUpdateDateTime
        {
            get => autoUpdateDateTime;
            set => autoUpdateDateTime = value;
        }

        /// <summary>
        /// XmlIgnore keeps this and the other port properties out of the file; they hold only
        /// values set in memory.
        /// </summary>
        [XmlIgnore]
        public bool EnableIxtador61DataPort
        {
            get => enableIxtador61DataPort;
            set => enableIxtador61DataPort = value;
        }

        [XmlIgnore]
        public bool Ixtador61ManualPortSetting
        {
            get => ixtador61ManualPortSetting;
            set => ixtador61ManualPortSetting = value;
        }

        [XmlIgnore]
        public string Ixtador61LastComPort
        {
            get => ixtador61LastComPort;
            set => ixtador61LastComPort = value;
        }

        [XmlIgnore]
        public bool EnableTympStarDataPort
        {
            get => enableTympStarDataPort;
            set => enableTympStarDataPort = value;
        }

        [XmlIgnore]
        public bool TympStarManualPortSetting
        {
            get => tympStarManualPortSetting;
            set => tympStarManualPortSetting = value;
        }

        [XmlIgnore]
        public string TympStarLastComPort
        {
            get => tympStarLastComPort;
            set => tympStarLastComPort = value;
        }

        [XmlIgnore]
        public List<string> SupportedCultures
        {
            // ToList builds a new list on each call, so callers who change it leave the static
            // array unchanged.
            get { return supportedCultures.ToList(); }
        }

        public static Configuration Load(string path)
        {
            try
            {
                // The path is stored before the existence check, so a later Save creates the file
                // here even when none existed.
                xmlPath = path;
                if (!File.Exists(path))
                {
                    return new Configuration();
                }

                Configuration cfg;
                using (StreamReader reader = new StreamReader(path))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
                    cfg = (Configuration)serializer.Deserialize(reader);
                }
                // Deserialize has just set version from the file: Version="1.0" enters this
                // branch, and the call to Save rewrites the version as 1.1.
                if (version == Version10Moniker)
                {
                    cfg.Ixtador61ManualPortSetting =
                        ConfigurationConverter10To11.FindIfManualSetSerialPort();
                    cfg.Ixtador61LastComPort =
                        ConfigurationConverter10To11.FindLastSerialPortName();
                    cfg.Save();
                }
                return cfg;
            }
            catch (Exception)
            {
                // Any failure, such as a malformed file or a registry error in the converter,
                // yields default settings.
                return new Configuration();
            }
        }

        public void Save()
        {
            try
            {
                XmlDocument document = new XmlDocument();
                XPathNavigator navigator = document.CreateNavigator();
                // Set before serializing so the written Version attribute names the current
                // format.
                version = VersionMoniker;
                if (navigator != null)
                {
                    using (XmlWriter writer = navigator.AppendChild())
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
                        serializer.Serialize(writer,this);
                    }
                }
                // Errors here, including a null path when Load never ran, are swallowed by the
                // empty catch.
                document.Save(xmlPath);
            }
            catch (Exception)
            {
            }
        }

        public string DevicePdfSettingsFolder
        {
            get; set;
        } = string.Empty;

        public string Language
        {
            get;
            set;
        } = "en";
    }
}
