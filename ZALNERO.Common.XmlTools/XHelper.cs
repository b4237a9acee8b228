/*
 * Turns raw byte buffers into LINQ to XML documents and builds nested elements. ReadFromData drops
 * bytes before the first '<' and from the first zero byte onward, then parses the rest as UTF-8.
 * IsValidXml does only the '<' check, without parsing. CreateStructure and WriteValue build
 * elements.
 */
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ZALNERO.Common.CommonTools.CollectionTools;

namespace ZALNERO.Common.XmlTools
{
    public static class XHelper
    {
        public static XNamespace Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab";

        public static XDocument ReadFromData(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return new XDocument();
            }

            // A buffer with no '<' byte cannot hold markup, so it is rejected before any decoding.
            int index = data.IndexOf(b => b == '<');
            if (index < 0)
            {
                throw new System.ArgumentException("Not valid XML");
            }

            byte[] allData = (index == 0) ? data : data.Skip(index).ToArray(); // skip first null chars

            index = allData.IndexOf((byte)0);
            allData =  (index < 0) ? allData : allData.Take(index).ToArray(); // skip last nulls

            return XDocument.Parse(Encoding.UTF8.GetString(allData, 0, allData.Length));
        }

        public static XElement CreateStructure(params object[] elements)
        {
            object result = null;
            // Walking backwards, each string wraps everything after it. For example, ("A", "B", x)
            // gives <A><B>x</B></A>.
            foreach (object element in elements.Reverse())
            {
                if (element is string)
                {
                    result = new XElement(element.ToString(), result);
                }
                else
                {
                    result = element;
                }
            }
            return result as XElement;
        }

        public static XElement WriteValue(string name, object value)
        {
            // A null value yields no element, and LINQ to XML ignores null content when this
            // result is added to a parent.
            return (value != null) ? new XElement(name, value) : null;
        }

        public static bool IsValidXml(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }

            return data.IndexOf(b => b == '<') >= 0;
        }
    }
}
