namespace EvnoVik
{
    /// <summary>
    /// Kind of audiometry test; a chart tag starting with a test type's name belongs to that test.
    /// </summary>
    public enum AudTestType
    {
        Weber
    }
}
