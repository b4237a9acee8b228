/*
 * Concrete curve manager for plain speech audiogram items; it creates a
 * BasicSpeechAudiogramCurveItem for each new measurement-condition GUID.
 */
using EvnoVik;

namespace EvnoVik.TestData.Speech
{
	public class SpeechAudiogramCurveManager : GenericCurveManager<BasicSpeechAudiogramCurveItem, SpeechAudiogramDataItem>
	{
		protected override BasicSpeechAudiogramCurveItem CreateCurveItem(SpeechAudiogramDataItem speechItem)
		{
			return new BasicSpeechAudiogramCurveItem(speechItem);
		}
	}
}
