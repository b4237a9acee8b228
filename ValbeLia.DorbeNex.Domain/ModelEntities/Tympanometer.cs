/*
 * Defines an abstract base for tympanometer devices: subclasses supply the read-only device facts
 * (enabled state, test battery, type, serial number, description, firmware version), while the
 * base holds two settable options, two events and a dispose flag. Subclasses report I/O activity
 * and instrument errors through the protected raise helpers, which do nothing when no handler is
 * attached.
 */
using System;
using ValbeLia.DorbeNex.Domain.Model;
using ValbeLia.ObdeVo.Framework.Property;
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Domain.ModelProperties;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.DorbeNex.Domain.ModelEntities
{
    public abstract class Tympanometer : NotifyPropertyChanged, ITympanometer<Tympanometry>
    {
        #region Fields

        public static readonly string IsEnabledPropertyName = TypeUtil.GetPropertyName<Tympanometer>(x => x.IsEnabled);
        /// <summary>
        /// The names come from property lambdas passed to TypeUtil, and this one refers to
        /// TympanometryTestBattery rather than to a property called TestBattery.
        /// </summary>
        public static readonly string TestBatteryPropertyName = TypeUtil.GetPropertyName<Tympanometer>(x => x.TympanometryTestBattery);
        public static readonly string SerialNumberPropertyName = TypeUtil.GetPropertyName<Tympanometer>(x => x.SerialNumber);
        public static readonly string DescriptionPropertyName = TypeUtil.GetPropertyName<Tympanometer>(x => x.Description);

        #endregion Fields

        #region Properties

        public abstract bool IsEnabled { get; }
        public abstract ITestBattery TympanometryTestBattery { get; }
        public abstract TympanometerTypes TympanometerType { get; }
        public abstract ShortText SerialNumber { get; }
        public abstract ShortText Description { get; }
        public abstract Version FirmwareVersion { get; }

        public ReadDataType ReadDataType { get; set; }
        public bool TestDataPort { get; set; }

        #endregion Properties

        #region Constructor

        protected Tympanometer() { }

        #endregion Constructor

        #region Events, Dispose stuff

        public event Action<object, EventArgs> IoActivityEvent;
        /// <summary>
        /// Handlers get the error as an integer message code, not as text.
        /// </summary>
        public event Action<int, EventArgs> InstrumentErrorMessage;

        /// <summary>
        /// Set by Dispose(bool) so that repeated Dispose calls return early; the base releases
        /// nothing itself, so overrides must do the cleanup.
        /// </summary>
        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed after explicit disposal, though this class declares no
            // finalizer itself.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
        }

        protected void RaiseIoActivityEvent(object sender, EventArgs e)
        {
            IoActivityEvent?.Invoke(sender, e);
        }

        protected void PostInstrumentError(int message, EventArgs e)
        {
            InstrumentErrorMessage?.Invoke(message, e);
        }

        #endregion Events, Dispose stuff
    }
}
