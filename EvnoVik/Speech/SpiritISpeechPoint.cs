/*
 * Holds one scored speech point with its intensities, counts, status and word results, and writes
 * it as a SpeechPoint XML element: the scalar values come first, then one SpeechWord child per
 * entry in SpeechWords.
 */
using ZALNERO.Common.XmlTools;
using System.Collections.Generic;
using System.Xml;

namespace EvnoVik.Speech
{
    public class SpiritISpeechPoint
    {
        public string ISF440ListName { get; set; }
        /// <summary>
        /// The default is int.MinValue widened to double, so a point whose intensity is never
        /// assigned writes that large negative value rather than 0.
        /// </summary>
        public double Intensity { get; set; } = int.MinValue;
        public double IntensityMasked { get; set; } = int.MinValue;

        public string WordList { get; set; }
        public int Score { get; set; }
        public string Comment { get; set; } = string.Empty;

        public int CorrectCount { get; set; }
        public int WordCount { get; set; }
        public int WordCountDelta { get; set; }
        public bool HasMaskedThreshold { get; set; }

        public ThresholdStatus Status { get; set; } = ThresholdStatus.Undefined;

        public IList<SpiritISpeechWord> SpeechWords { get; set; } = new List<SpiritISpeechWord>();

        public void SaveToXml(XmlElement parent)
        {
            var root = XmlHelper.AddElement(parent, "SpeechPoint");

            XmlHelper.AddElement(root, "Score", Score.ToString());
            XmlHelper.AddElement(root, "WordsRepeatedCorrect", CorrectCount.ToString());
            // double.ToString() uses the current culture, so the decimal separator in the XML
            // follows the thread's culture.
            XmlHelper.AddElement(root, "Intensity1", Intensity.ToString());
            XmlHelper.AddElement(root, "Intensity1Masked", IntensityMasked.ToString());
            XmlHelper.AddElement(root, "Status1", Status.ToString());
            XmlHelper.AddElement(root, "Comment", Comment);
            XmlHelper.AddElement(root, "ISF440ListName", ISF440ListName);
            XmlHelper.AddElement(root, "Wordlist", WordList);

            // Words are added in list order under the same SpeechPoint element, after all scalar
            // children.
            foreach (var item in SpeechWords)
            {
                item.SaveToXml(root);
            }

        }
    }
}
