/*
 * Declares a class whose only member is an empty constructor.
 */
namespace ValbeLia.Source.ValbeLia.GalvoTor.AutomatedAudiometry
{
	class AutomatedAudiometryCallbacks
	{
		public AutomatedAudiometryCallbacks()
		{
		}
	}
}
