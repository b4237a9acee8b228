/*
 * Enumerates probe states, each nonzero member being its own single bit.
 */
namespace ZALNERO.Common.GeneralHardware.TEOAE
{
    public enum ProbesStatus
    {
        /// <summary>
        /// Error is zero, so no bit marks it; the other bits run from 0x1 to 0x4000.
        /// </summary>
        Error = 0x0000, Blocked = 0x1, InEar = 0x2, InEarAndSeal = 0x4, OutOfEar = 0x8, InEarLeaking = 0x10, EarWax = 0x20, TestEnd = 0x40, Testing = 0x0080, PostVerifyEar = 0x100, TooNoisy = 0x200, Overload = 0x400, Pause = 0x800, NotValid = 0x1000, NotCalibrated = 0x2000, NotConnected = 0x4000
    }
}
