namespace ValbeLia.Source.ValbeLia.AutomatedAudiometry {
    /// <summary>
    /// A patient's response, passed by the OnPatientResponse notification of automated audiometry.
    /// </summary>
    public enum PatientResponse {
        /// <summary>The patient responded to a presented tone (CylaRo's automated audiometry).</summary>
        Heard
    }
}
