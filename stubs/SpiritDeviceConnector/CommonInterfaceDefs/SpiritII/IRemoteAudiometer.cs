// Stand-in for the Spirit II instrument interfaces (CommonInterfaceDefs.SpiritII): an audiometer
// run by a PC for automated audiometry.
using System;

namespace CommonInterfaceDefs.SpiritII
{
    public interface IRemoteAudiometer
    {
        DateTime CalibrationDate { get; }

        /// <summary>Presents a tone; true when the patient responds to it.</summary>
        bool PresentTone(string ear, int frequency, int level);

        /// <summary>The audiometer's status as XML: &lt;Status Ear Frequency Level Presentations Responses/&gt;.</summary>
        string GetStatus();
    }
}
