namespace EvnoVik
{
    /// <summary>
    /// How the signal reaches the ear: air (phones), bone, or free field.
    /// </summary>
    public enum SymbolConductionTypes
    {
        UnDefined,
        Phone,
        HFPhone,
        InsertPhone,
        BC,
        BCForehead,
        FF,
        FFAided,
        FFAided2,
        FFCI,
        FFCI2,
        FFBA,
        FFBA2
    }
}
