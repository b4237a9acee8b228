/*
 * Writes an XDocument as compact XML with no declaration or indentation, either as UTF-8 bytes
 * without a byte order mark or as a string. The parameterless byte form passes only the root to
 * XElementExtentions.SaveRaw, so nodes outside the root are not written.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ZALNERO.Common.XmlTools.Extentions
{
    public static class XDocumentExtentions
    {
        public static byte[] SaveRaw(this XDocument document)
        {
            return document.Root.SaveRaw();
        }

        public static byte[] SaveRaw(this XDocument document, int size)
        {
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Indent = false,
                NewLineHandling = NewLineHandling.None,
                Encoding = new UTF8Encoding(false)
            };

            // The stream wraps this fixed array and cannot grow, so longer output throws
            // NotSupportedException, and for example size 100 with 40 bytes of XML leaves 60
            // trailing zero bytes.
            var raw = new Byte[size];
            using (XmlWriter writer = XmlWriter.Create(new MemoryStream(raw), settings))
            {
                document.Save(writer);
            }

            return raw;
        }

        public static string SaveString(this XDocument document)
        {
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Indent = false,
                NewLineHandling = NewLineHandling.None
            };

            var builder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder, settings))
            {
                document.Save(writer);
            }

            return builder.ToString();
        }
    }
}
