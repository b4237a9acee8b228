/*
 * Describes an audiometer device: it raises I/O activity events, error events carrying an int, and
 * property-change notifications, and exposes its test battery and type.
 */
using ValbeLia.ObdeVo.Domain.Model;
using System;
using System.ComponentModel;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public interface IAudiometer : IDevice, INotifyPropertyChanged
    {
        event Action<object, EventArgs> IoActivityEvent;
        event Action<int, EventArgs> InstrumentErrorMessage;
        ITestBattery TestBattery { get; }
        AudiometerType AudiometerType { get; }
    }
}
