// Stand-in for the Spirit II instrument interfaces (CommonInterfaceDefs.SpiritII): PC control of an instrument.
namespace CommonInterfaceDefs.SpiritII
{
    public enum PcControlMode
    {
        Detached,
        Attached
    }

    public interface IPcControlMode
    {
        PcControlMode PcControlMode { get; set; }
    }
}
