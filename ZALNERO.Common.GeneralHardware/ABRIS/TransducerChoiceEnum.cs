/*
 * Names transducer choices by numeric code; UNKNOWN is 0, and nothing maps to 4.
 */
namespace ZALNERO.Common.GeneralHardware.ABRIS
{
    public enum TransducerChoiceEnum { UNKNOWN, EARTONE3A = 2, TDH39 = 1, IOW = 3, EARMUFFIN = 5 };
}
