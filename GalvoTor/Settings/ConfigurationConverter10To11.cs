using Microsoft.Win32;
using System;

namespace ValbeLia.GalvoTor.Settings
{
    /// <summary>
    /// Converts from service configuration of version 1.0 to version 1.1
    /// </summary>
    class ConfigurationConverter10To11
    {
        /// <summary>
        /// Registry path for the service
        /// </summary>
        const string sellelioRegistryPath = "SOFTWARE\\ValbeLia\\GalvoTor";
        /// <summary>
        /// Name of the last set serial port value (Moniker)
        /// </summary>
        const string RegPortNameValueMoniker = "Ixtador61SerialPort";
        /// <summary>
        /// Name of the value telling if the port was set by the user (Moniker)
        /// </summary>
        const string RegManualSetSerialPortMoniker = "ManuallySetSerialPort";

        /// <summary>
        /// Determine if the port was set by the user
        /// </summary>
        /// <returns>true if set by user</returns>
        public static bool FindIfManualSetSerialPort()
        {
            // Opening the key may create it, so merely reading an old value can add a key under
            // the current user's hive.
            RegistryKey serviceRegKey = GetServiceRegisteryKey();
            try
            {
                var regKeyValue = serviceRegKey.GetValue(RegManualSetSerialPortMoniker);
                if(regKeyValue == null)
                {
                    return false;
                }

                bool setByUser;
                // The result of TryParse is ignored: a value that is not "True" or "False" leaves
                // setByUser false, so only a stored boolean string reads as a manual setting.
                bool.TryParse(regKeyValue.ToString(), out setByUser);
                return setByUser;
            }
            finally
            {
                // Closed in finally so the writable handle is released even if reading the value
                // throws.
                serviceRegKey.Close();
            }
        }

        /// <summary>
        /// Find last set serial port name from registry
        /// </summary>
        /// <returns>name of the port</returns>
        public static string FindLastSerialPortName()
        {
            RegistryKey serviceRegKey = GetServiceRegisteryKey();
            try
            {
                var regKeyValue = serviceRegKey.GetValue(RegPortNameValueMoniker);
                // A missing value gives an empty string, not null, so callers can store it
                // straight into the configuration.
                return regKeyValue == null ? string.Empty : regKeyValue.ToString();
            }
            finally
            {
                serviceRegKey.Close();
            }
        }

        /// <summary>
        /// Get Sellelio Service registry path - create it if not present
        /// </summary>
        /// <returns>Service registry key</returns>
        /// <exception cref="Exception">Thrown if cannot create key</exception>
        static RegistryKey GetServiceRegisteryKey()
        {
            // Opened writable so the same handle works whether the key existed or was just
            // created. Exceptions from opening or creating it reach the caller, and Load turns
            // them into a default configuration.
            RegistryKey serviceRegKey = Registry.CurrentUser.OpenSubKey(sellelioRegistryPath, true);
            if (serviceRegKey == null)
            {
                //create sellelio service registry key if not exists
                serviceRegKey = Registry.CurrentUser.CreateSubKey(sellelioRegistryPath);
                if (serviceRegKey == null)
                {
                    throw new Exception(string.Format("Unable to create registry key '{0}'.",
                        sellelioRegistryPath));
                }
            }
            return serviceRegKey;
        }
    }
}
