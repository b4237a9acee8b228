using System.Drawing;
using System.Xml;
using EvnoVik;
using EvnoVik.Speech;
using Xunit;
using ZALNERO.Common.XmlTools;

namespace Libraries.Tests
{
    public class ChartTests
    {
        [Fact]
        public void IsSamePosition_ComparesOnlyXAndY_AndWeberGoesOnTheAxis()
        {
            // This is the seven-argument form with extra values. IsSamePosition ignores those
            // values and the label, and compares only X and Y.
            var point = new DataPosition(250, 40, 0, "Left AC", 5, 5, null);

            Assert.True(point.IsSamePosition(new DataPosition(250, 40, "Right BC", null)));
            Assert.False(point.IsSamePosition(new DataPosition(250, 45, "Left AC", null)));
            // A Weber label does not keep its given Y: 40 becomes 125, which places the point on
            // the axis.
            Assert.Equal(125, new DataPosition(500, 40, "Weber 1", null).Y);
        }

        [Fact]
        public void BuildClusterTag_ReplacesTheTag()
        {
            var point = new DataPosition(250, 40, "Left AC", null);

            // The tag is built from the coordinates and the count, and it is also stored as Tag.
            Assert.Equal("(250, 40) count 3", point.BuildClusterTag(3));
            Assert.Equal("(250, 40) count 3", point.Tag);
        }

        [Fact]
        public void LinePosition_Tag_PrefersBilateralOverBlackSF()
        {
            // Both the bilateral and the BlackSF flags are true, yet the tag names only Bilateral.
            var line = new LinePosition(EarSide.Left, new DataPosition(1, 2, "a", null), new DataPosition(3, 4, "b", null), "AC", true, true, Color.Red);

            Assert.Equal("Left Bilateral_Left AC_(1, 2)_(3, 4)", line.Tag);
            // SetTag with its first flag true and its second false gives the BlackSF tag, and it
            // returns the new tag.
            Assert.Equal("Left BlackSF_Left AC_(1, 2)_(3, 4)", line.SetTag(true, false, "AC"));
        }

        [Fact]
        public void ConductionFamilies_AidedFreeFieldIsNotUnaided()
        {
            // FFCI counts as free field but not as unaided free field.
            Assert.True(SymbolConductionTypes.FFCI.IsFFConduction());
            Assert.False(SymbolConductionTypes.FFCI.IsUnaidedFFConduction());
            // An insert phone counts as air conduction, while UnDefined belongs to no family.
            Assert.True(SymbolConductionTypes.InsertPhone.IsACConduction());
            Assert.False(SymbolConductionTypes.UnDefined.IsBCConduction());
        }

        [Fact]
        public void SpeechPoint_SaveToXml_WritesTheExportedElements()
        {
            var doc = XmlHelper.CreateDocument("Session");
            // Only some values are set. The export writes defaults for the rest, such as
            // int.MinValue for Intensity1 and Undefined for Status1.
            var point = new SpiritISpeechPoint { Score = 80, CorrectCount = 20, ISF440ListName = "L1", WordList = "W" };
            point.SpeechWords.Add(new SpiritISpeechWord { WordList = "W", Word = "cat", Score = 1 });

            point.SaveToXml(doc.DocumentElement);

            // SaveToXml appends one SpeechPoint child to the given element. Its namespace is read
            // back from the element rather than assumed.
            var saved = (XmlElement)doc.DocumentElement.FirstChild;
            var ns = saved.NamespaceURI;
            Assert.Equal("SpeechPoint", saved.LocalName);
            // CorrectCount is exported under the name WordsRepeatedCorrect.
            Assert.Equal("20", saved["WordsRepeatedCorrect", ns].InnerText);
            Assert.Equal(int.MinValue.ToString(), saved["Intensity1", ns].InnerText);
            Assert.Equal("Undefined", saved["Status1", ns].InnerText);
            Assert.Equal("L1", saved["ISF440ListName", ns].InnerText);
            // Each word is nested as a SpeechWord element inside the point.
            Assert.Equal("cat", saved["SpeechWord", ns]["Word", ns].InnerText);
        }
    }
}
