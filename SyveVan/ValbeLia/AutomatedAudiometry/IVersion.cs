namespace ValbeLia.Source.ValbeLia.AutomatedAudiometry {
    /// <summary>
    /// Version text of an automated audiometry instrument.
    /// </summary>
    public interface IVersion {
        string Version { get; set; }
    }
}
