/*
 * Writes one scored word as a SpeechWord element with WordList, Word and Score children;
 * SpiritISpeechPoint calls it once per word, passing its own SpeechPoint element as the parent.
 */
using ZALNERO.Common.XmlTools;
using System.Xml;

namespace EvnoVik.Speech
{
    public class SpiritISpeechWord
    {
        public string WordList { get; set; }
        public string Word { get; set; }
        public int Score { get; set; }

        public void SaveToXml(XmlElement root)
        {
            var sw = XmlHelper.AddElement(root, "SpeechWord");
            XmlHelper.AddElement(sw, "WordList", WordList);
            XmlHelper.AddElement(sw, "Word", Word);
            XmlHelper.AddElement(sw, "Score", Score.ToString());
        }
    }
}
