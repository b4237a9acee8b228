/*
 * Reads, writes and serializes values on XElement trees. Path lookups bind the prefix ns to the
 * element's own namespace and pass the path through XmlHelper.ConvertXPath. Typed values are
 * converted through XmlHelper.ReadValue and WriteValue. A name starting with @ sends ReadValue and
 * WriteValue to the attribute methods, and any other name is treated as an element path.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZALNERO.Common.XmlTools.Extentions
{
    public static class XElementExtentions
    {
        public static IEnumerable<XElement> SelectElements(this XElement element, string xpath)
        {
            if (element == null)
                return new XElement[0];

            // The binding is made again on each call, and it maps to the empty namespace when the
            // element has none.
            var namespaces = new XmlNamespaceManager(new NameTable());
            namespaces.AddNamespace("ns", element.Namespace());

            return element.XPathSelectElements(XmlHelper.ConvertXPath(xpath), namespaces);
        }

        public static XElement SelectElement(this XElement element, string xpath)
        {
            if (element == null)
                return null;

            var namespaces = new XmlNamespaceManager(new NameTable());
            namespaces.AddNamespace("ns", element.Namespace());

            return element.XPathSelectElement(XmlHelper.ConvertXPath(xpath), namespaces);
        }

        public static T ReadAttribute<T>(this XElement element, string name, T defaultValue)
        {
            if (element == null || string.IsNullOrEmpty(name))
                return defaultValue;

            // The lookup uses the plain name with no namespace, so a namespaced attribute with the
            // same local name is not found; a missing or empty attribute yields defaultValue.
            var attribute = element.Attribute(name);
            if (attribute == null)
                return defaultValue;

            var value = attribute.Value;

            return string.IsNullOrEmpty(value)
                ? defaultValue
                : XmlHelper.ReadValue(value, defaultValue);
        }

        public static void RemoveAttribute(this XElement element, string localName)
        {
            // Matches by local name in any namespace and removes only the first match; nothing
            // happens when there is no match.
            var attribute = element.Attributes()
                .FirstOrDefault(attr => attr.Name.LocalName == localName);
            attribute?.Remove();
        }

        public static void WriteAttribute<T>(this XElement element, string name, T value)
        {
            element.SetAttributeValue(name, XmlHelper.WriteValue(value));
        }

        public static T ReadValue<T>(this XElement element, string name, T defaultValue)
        {
            // TrimStart drops every leading @, so both "@id" and "@@id" read the id attribute.
            if (name.StartsWith("@"))
                return element.ReadAttribute(name.TrimStart('@'), defaultValue);

            if (element == null || string.IsNullOrEmpty(name))
                return defaultValue;

            var value = element.SelectElement(name);
            if (value == null)
                return defaultValue;

            var content = value.Value;

            return string.IsNullOrEmpty(content)
                ? defaultValue
                : XmlHelper.ReadValue(content, defaultValue);
        }

        public static void WriteValue<T>(this XElement element, string name, T value)
        {
            if (name.StartsWith("@"))
            {
                element.WriteAttribute(name.TrimStart('@'), value);
                return;
            }

            XElement node;
            if (element.SelectElement(name) != null)
            {
                node = element.SelectElement(name);
            }
            else
            {
                // With no match, name becomes the local name of a new child in the parent's
                // namespace, so it must be a plain element name; for example "Count" appends an
                // empty Count element and then sets its text.
                node = new XElement(XName.Get(name, element.Namespace()));
                element.Add(node);
            }

            node.Value = XmlHelper.WriteValue(value);
        }

        public static void WriteDouble(this XElement element, string name, double value, int digits)
        {
            // Writes digits decimals with invariant culture, for example 3.14159 with 3 becomes "3.142".
            element.WriteValue(name, value.ToString("F" + digits, CultureInfo.InvariantCulture));
        }

        public static string Namespace(this XElement element)
        {
            return element.Name.Namespace.NamespaceName;
        }

        public static void ApplyNamespace(this XElement element, XNamespace xNamespace)
        {
            // Children are renamed first, depth first, then the element itself; attribute names
            // are left unchanged.
            foreach (var elem in element.Elements())
            {
                elem.ApplyNamespace(xNamespace);
            }
            element.Name = xNamespace + element.Name.LocalName;
        }

        public static void ApplyIaNamespace(this XElement element)
        {
            foreach (var elem in element.Elements())
            {
                elem.ApplyIaNamespace();
            }
            element.Name = XHelper.Namespace + element.Name.LocalName;
        }

        public static void WriteToXmlElement(this XElement source, XmlElement destination)
        {
            using (XmlReader reader = source.CreateReader())
            {
                // Moves the reader onto the root element so that ReadInnerXml returns only its
                // children, which replace the destination's content.
                reader.MoveToContent();

                destination.InnerXml = reader.ReadInnerXml();
            }

            // Sets attributes by local name only, dropping their namespaces; destination
            // attributes that source lacks are kept.
            foreach (var attribute in source.Attributes())
                destination.SetAttribute(attribute.Name.LocalName, attribute.Value);

            XmlHelper.StripDefaultNamespace(destination);
        }

        public static byte[] SaveRaw(this XElement element)
        {
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Indent = false,
                NewLineHandling = NewLineHandling.None,
                Encoding = new UTF8Encoding(false)
            };

            using (var buffer = new MemoryStream())
            {
                // The writer is disposed before ToArray so that all of its buffered output reaches
                // the stream.
                using (var writer = XmlWriter.Create(buffer, settings))
                    element.Save(writer);
                return buffer.ToArray();
            }
        }
    }
}
