/*
 * Defines named error kinds; None is first, so it equals zero, the enum's default value.
 */
namespace ValbeLia.Instruments.Common
{
    public enum SpirtInstrumentErrorTypes
    {
        None,
        UnableToConnect,
        Busy,
        NotSupported,
        InstrumentError,
        DataFormatError
    }
}
