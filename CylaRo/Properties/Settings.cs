using System.Configuration;

namespace CylaRo.Properties
	{
	/// <summary>
	/// The service's application settings, read from CylaRo.exe.config (App.config).
	/// </summary>
	sealed class Settings : ApplicationSettingsBase
		{
		public static Settings Default { get; } = (Settings)Synchronized(new Settings());

		/// <summary>
		/// Type name of the PC device driver DeviceService creates, starts and stops with the service;
		/// empty for none.
		/// </summary>
		[ApplicationScopedSetting]
		[DefaultSettingValue("")]
		public string ixtadorImplementationClass => (string)this[nameof(ixtadorImplementationClass)];
		}
	}
