namespace EvnoVik
{
    /// <summary>
    /// Status of a measured threshold.
    /// </summary>
    public enum ThresholdStatus
    {
        Undefined
    }
}
