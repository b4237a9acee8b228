/*
 * Error categories for instrument operations; None is zero, the enum's default value.
 */
namespace ValbeLia.Instruments.Common
{
    public enum SpiritInstrumentErrorTypes
    {
        None,
        UnableToConnect,
        Busy,
        NotSupported,
        InstrumentError,
        DataFormatError
    }
}
