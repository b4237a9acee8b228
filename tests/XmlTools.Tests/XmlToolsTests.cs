/*
 * Tests XmlHelper, XmlValidator and XHelper. XmlHelper builds documents in its own namespace and
 * reads or writes values by path, including absolute paths. XmlValidator checks files or
 * serialized objects against an XML Schema given as a file or a string. XHelper turns padded bytes
 * into an XDocument and builds nested XElements.
 */
using System.IO;
using System.Text;
using System.Xml.Linq;
using Xunit;
using ZALNERO.Common.XmlTools;
using ZALNERO.Common.XmlTools.Extentions;

namespace XmlTools.Tests
{
    public class XmlHelperTests
    {
        [Fact]
        public void CreateDocument_PutsElementsInTheSpiritNamespace_AndSelectFindsThem()
        {
            var doc = XmlHelper.CreateDocument("Session");
            var data = XmlHelper.AddElement(doc.DocumentElement, "TestDataSet");
            XmlHelper.AddElement(data, "WbTympDataSet", "42");

            Assert.Equal(XmlHelper.XmlNamespace, doc.DocumentElement.NamespaceURI);
            // SelectSingleNode resolves the unprefixed path in XmlHelper.XmlNamespace, and a path
            // that does not exist gives null.
            Assert.Equal("42", XmlHelper.SelectSingleNode(doc.DocumentElement, "TestDataSet/WbTympDataSet").InnerText);
            Assert.Null(XmlHelper.SelectSingleNode(doc.DocumentElement, "TestDataSet/Missing"));
            // Without the namespace manager a plain path never matches in the Spirit namespace.
            Assert.Null(doc.SelectSingleNode("Session/TestDataSet/WbTympDataSet"));
        }

        [Fact]
        public void SaveAndLoadFile_RoundTripsTheDocument()
        {
            var doc = XmlHelper.CreateDocument("Configuration");
            XmlHelper.WriteValue(doc.DocumentElement, "Folder", "pdf");
            // GetTempFileName creates an empty file, which Save overwrites.
            var file = Path.GetTempFileName();
            XmlHelper.Save(doc, file);

            var loaded = XmlHelper.Load(file);

            Assert.Equal("pdf", XmlHelper.ReadValue(loaded.DocumentElement, "Folder", ""));
            // When no element matches, ReadValue returns the supplied default, with the default's
            // type.
            Assert.Equal(7, XmlHelper.ReadValue(loaded.DocumentElement, "Missing", 7));
        }

        [Fact]
        public void SerializeToFile_WritesABareFileNameToTheCurrentFolder()
        {
            // A bare name is written relative to the current folder; the random Guid keeps it from
            // clashing with an existing file.
            var name = System.Guid.NewGuid() + ".xml";

            // Reuses the nested Device class of XmlValidatorTests as a small serializable object.
            new XmlValidatorTests.Device {Serial = 5}.SerializeToFile(name);

            Assert.Contains("<Serial>5</Serial>", File.ReadAllText(name));
            File.Delete(name);
        }

        [Fact]
        public void WrittenValues_ReadBack_ForAnAbsolutePath_AnAttribute_AndADoubleWithDigits()
        {
            var doc = XmlHelper.CreateDocument("Session");
            XmlHelper.WriteValue(doc.DocumentElement, "/Session/Visit/Date", "d1");
            var element = new XElement("Test");
            // The "@" prefix makes ReadValue and WriteValue use an attribute rather than a child
            // element.
            element.WriteValue("@Level", 20);
            // With 3 digits, 3.14159 is written rounded to 3.142.
            element.WriteDouble("Pi", 3.14159, 3);

            Assert.Equal("d1", XmlHelper.ReadValue(doc.DocumentElement, "/Session/Visit/Date", ""));
            // A relative Session path from the root finds nothing, so the leading /Session of the
            // absolute path named the root itself and no nested Session was made.
            Assert.Null(XmlHelper.SelectSingleNode(doc.DocumentElement, "Session"));
            Assert.Equal(20, element.ReadValue("@Level", 0));
            Assert.Equal("3.142", element.Element("Pi").Value);
        }
    }

    public class XmlValidatorTests
    {
        /// <summary>
        /// The schema requires a Device root with one int child named Serial.
        /// </summary>
        private const string Schema =
            "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'>" +
            "<xs:element name='Device'><xs:complexType><xs:sequence>" +
            "<xs:element name='Serial' type='xs:int'/></xs:sequence></xs:complexType></xs:element></xs:schema>";

        /// <summary>
        /// The three cases are a valid int, a Serial that is not an int, and a wrong child element.
        /// </summary>
        [Theory]
        [InlineData("<Device><Serial>12</Serial></Device>", true)]
        [InlineData("<Device><Serial>abc</Serial></Device>", false)]
        [InlineData("<Device><Name>x</Name></Device>", false)]
        public void Validate_ChecksAFileAgainstASchemaString(string xml, bool valid)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, xml);

            Assert.Equal(valid, XmlValidator.Validate(file, Schema));
        }

        public class Device
        {
            public int Serial;
        }

        [Fact]
        public void AValidationResult_IsThisCallsOwn_AndAnUnreadableSchemaFails()
        {
            var schemaFile = Path.GetTempFileName();
            File.WriteAllText(schemaFile, Schema);
            var validFile = Path.GetTempFileName();
            File.WriteAllText(validFile, "<Device><Serial>12</Serial></Device>");
            var invalidFile = Path.GetTempFileName();
            File.WriteAllText(invalidFile, "<Device><Serial>abc</Serial></Device>");
            // This validator is created before another instance fails on the invalid file and is
            // run after it; it still returns true, so one instance's failure does not carry over
            // to another.
            var validator = new XmlValidator(validFile, schemaFile);
            Assert.False(new XmlValidator(invalidFile, schemaFile).Validate());

            Assert.True(validator.Validate());
            // The schema file is overwritten with text that is not a schema; both fragment checks
            // then return false rather than throwing.
            File.WriteAllText(schemaFile, "not a schema");
            Assert.False(XmlValidator.ValidateFragment(new Device {Serial = 12}, schemaFile));
            Assert.False(XmlValidator.ValidateFragmentWithSchemaString(new Device {Serial = 12}, "not a schema"));
        }
    }

    public class XHelperTests
    {
        [Fact]
        public void ReadFromData_SkipsLeadingAndTrailingPadding()
        {
            // The XML is padded with two leading and three trailing NUL characters.
            var bytes = Encoding.UTF8.GetBytes("\0\0<Session><Id>3</Id></Session>\0\0\0");

            var doc = XHelper.ReadFromData(bytes);

            Assert.Equal("3", doc.Root.Element("Id").Value);
            // Empty input gives a document with no nodes, while bytes holding no XML throw
            // ArgumentException.
            Assert.Empty(XHelper.ReadFromData(new byte[0]).Nodes());
            Assert.Throws<System.ArgumentException>(() => XHelper.ReadFromData(Encoding.UTF8.GetBytes("no xml")));
        }

        [Fact]
        public void CreateStructure_NestsOutermostFirst_AndWriteValueSkipsNull()
        {
            // Names are given outermost first, and the last argument is the innermost content.
            var element = XHelper.CreateStructure("A", "B", XHelper.WriteValue("C", 5));

            Assert.Equal("<A><B><C>5</C></B></A>", element.ToString(SaveOptions.DisableFormatting));
            // A null value gives a null element, which adds nothing when passed as XElement
            // content.
            Assert.Null(XHelper.WriteValue("C", null));
        }
    }
}
