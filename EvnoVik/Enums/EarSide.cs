namespace EvnoVik
{
    /// <summary>
    /// The ear a line or point belongs to.
    /// </summary>
    public enum EarSide
    {
        Left,
        Right
    }
}
