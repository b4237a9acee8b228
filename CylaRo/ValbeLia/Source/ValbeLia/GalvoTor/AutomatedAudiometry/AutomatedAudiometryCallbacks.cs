/*
 * Declares an internal class whose only member is an empty public constructor.
 */
namespace ValbeLia.Source.ValbeLia.GalvoTor.AutomatedAudiometry
{
    class AutomatedAudiometryCallbacks
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AutomatedAudiometryCallbacks()
        {

        }
    }
}
