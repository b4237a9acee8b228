using System;
using System.Xml;
using System.Linq;
using System.IO;
using System.Text;
using System.Security;
using System.Globalization;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using System.Threading;
using ZALNERO.Common.Logic.Tools.IO;

namespace ZALNERO.Common.XmlTools
{
    /// <summary>
    /// XmlDocument helpers that place every element in XmlNamespace and hide the "ns:" prefix that
    /// XPath needs in that namespace.
    /// </summary>
    public static class XmlHelper
    {
        public const string XmlNamespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab";

        public static readonly XmlNamespaceManager NsManager = new XmlNamespaceManager(new NameTable());

        #region member variables and properties

        static readonly char[] HexToChar = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        /// <summary>
        /// Indexed by character minus '0': slots 0 to 9 hold the digits, 17 to 22 hold 'A' to 'F',
        /// and the punctuation between them maps to 0. Lowercase hex falls outside the table.
        /// </summary>
        static readonly byte[] CharToHex = new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0, 0, 0, 0, 0, 0, 0, 10, 11, 12, 13, 14, 15 };
        private static readonly bool isWindowsCe = (Environment.OSVersion.Platform == PlatformID.WinCE);
        private static readonly char[] PathChars = {'[', '/'};
        private const int MaxRetries = 5;
        /// <summary>
        /// Assigned in the static constructor.
        /// </summary>
        private static readonly XmlReaderSettings XmlSettings;

        #endregion member variables and properties

        static XmlHelper()
        {
            XmlSettings = new XmlReaderSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment,
                IgnoreWhitespace = true,
                IgnoreComments = true,
                ValidationType = ValidationType.None
            };
            // ConvertXPath prefixes names with "ns:", so this mapping must exist before any select
            // call.
            NsManager.AddNamespace("ns", XmlNamespace);
        }

        #region Manipulate XML Documents

        public static XmlDocument CreateDocument(string rootName)
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("", rootName, XmlNamespace);
            doc.AppendChild(root);

            return doc;
        }

        public static XmlDocument CreateDocument(string rootName, string schemaLocation, string version)
        {
            var doc = new XmlDocument();
            // The name, version and schema location are concatenated into the markup without
            // escaping. A quote or '<' in them makes LoadXml throw.
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                        "<" + rootName +
                        " Version=\"" + version + "\"" +
                        " xsi:schemaLocation=\"" + XmlNamespace + " " + schemaLocation + "\"" +
                        " xmlns=\"" + XmlNamespace + "\"" +
                        " " + "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"" +
                        ">" +
                        "</" + rootName + ">");
            return doc;
        }

        /// <summary>
        /// Saves the document in UTF-8 without BOM. The encoding used is the same parameter use for creating the document.
        /// </summary>
        /// <param name="document">The XML document to save</param>
        /// <param name="stream">The stream to use to save the document in</param>
        public static void Save(XmlDocument document, Stream stream)
        {
            // The writer is not disposed or flushed here, so the caller's stream stays open.
            // Save(XmlWriter) flushes what it writes.
            var writer = new StreamWriter(stream, new UTF8Encoding(false));
            document.Save(writer);
        }

        /// <summary>
        /// Saves the document in UTF-8 without BOM. The encoding used is the same parameter use for creating the document.
        /// </summary>
        /// <param name="document">The XML document to save.</param>
        /// <returns>stream with the xml saved.</returns>
        public static byte[] Save(XmlDocument document)
        {
            using (var stream = new MemoryStream())
            {
                Save(document, stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Saves the document in UTF-8 without BOM. The encoding used is the same parameter use for creating the document.
        /// </summary>
        /// <param name="document">The XML document to save</param>
        /// <param name="fileName">The file name to save the XML document to</param>
        public static void Save(XmlDocument document, string fileName)
        {
            using (var stream = new MemoryStream())
            {
                Save(document, stream);
                using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    // GetBuffer can be longer than the data, so only Length bytes are written.
                    file.Write(stream.GetBuffer(), 0, (int)stream.Length);
                }
            }
        }

        public static XmlElement AddElementFirst(XmlElement parent, string name)
        {
            // An empty prefix together with the namespace makes the new element inherit the
            // default namespace instead of getting xmlns="".
            var element = parent.OwnerDocument.CreateElement("", name, XmlNamespace);
            parent.PrependChild(element);
            return element;
        }

        public static XmlElement AddElement(XmlElement parent, string name)
        {
            var element = parent.OwnerDocument.CreateElement("", name, XmlNamespace);
            parent.AppendChild(element);
            return element;
        }

        public static XmlElement AddElement(XmlElement parent, string name, string value)
        {
            var element = parent.OwnerDocument.CreateElement("", name, XmlNamespace);
            element.InnerText = value;
            parent.AppendChild(element);
            return element;
        }

        public static XmlElement AddElementAfter(XmlElement parent, string name, XmlElement insertAfter)
        {
            var element = parent.OwnerDocument.CreateElement("", name, XmlNamespace);
            parent.InsertAfter(element, insertAfter);
            return element;
        }

        public static XmlAttribute AddAttribute(XmlElement element, string name, string value)
        {
            // Created without a namespace, so the attribute is unqualified.
            var attr = element.OwnerDocument.CreateAttribute(name);
            attr.Value = value;
            element.Attributes.Append(attr);
            return attr;
        }

        /// <summary>
        /// Walks a plain slash path and creates each missing step, so "A/B/C" always returns an
        /// element. A leading '/' starts from the document root.
        /// </summary>
        public static XmlElement AutoGetElement(XmlElement parent, string xpath)
        {
            if (string.IsNullOrEmpty(xpath))
            {
                return parent;
            }

            if (xpath.IndexOf("[", StringComparison.Ordinal) != -1)
            {
                // Predicates cannot be turned into element names that can be created.
                throw new NotSupportedException("'[]' searches are not supported");
            }

            var names = xpath.Split('/');
            if (xpath.StartsWith("/"))
            {
                // Index 2 skips the empty segment before the leading '/' and the document element's own name.
                return AutoGetElementHelper(parent.OwnerDocument.DocumentElement, names, 2);
            }
            return AutoGetElementHelper(parent, names, 0);
        }

        /// <summary>
        /// Selects an element using Xpath.
        /// This method is equivalent to SelectSingleNode except that it looks for elements only
        /// Thus, for attributes it returns null
        /// </summary>
        /// <param name="element"></param>
        /// <param name="xpath"></param>
        /// <returns>the first element that matches the xpath</returns>
        public static XmlElement SelectSingleNode(XmlElement element, string xpath)
        {
            if (element == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(xpath))
            {
                return element;
            }

            // On the WinCE the performance of the XmlNode.SelectSingleNode and SelectNodes methods is horrible!
            // Optimize it for the common case of selecting with only one node name

            if (!isWindowsCe)
            {
                return element.SelectSingleNode(ConvertXPath(xpath), NsManager) as XmlElement;
            }

            // Paths with steps or predicates still go through XPath. Only single names take the
            // loop below.
            if (xpath.IndexOfAny(PathChars) != -1)
            {
                return element.SelectSingleNode(ConvertXPath(xpath), NsManager) as XmlElement;
            }

            // node.Name includes any prefix, so a prefixed child will not match here and falls
            // through to the XPath query below.
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == xpath)
                {
                    return node as XmlElement;
                }
            }
            return element.SelectSingleNode(ConvertXPath(xpath), NsManager) as XmlElement;
        }

        /// <summary>
        /// Same as SelectSingleNode except that attributes within a node may be acsessesed, if xpath starts with @.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static XmlNode SelectSingleNodeAsNode(XmlElement element, string xpath)
        {
            if (element == null)
            {
                return null;
            }

            // Throws on a null xpath, unlike SelectSingleNode.
            if (xpath.StartsWith("@"))
            {
                // A single "@name" is read directly. No XPath conversion is applied.
                return element.GetAttributeNode(xpath.TrimStart('@'));
            }

            // On the WinCE the performance of the XmlNode.SelectSingleNode and SelectNodes methods is horrible!
            // Optimize it for the common case of selecting with only one node name

            if (!isWindowsCe)
            {
                return element.SelectSingleNode(ConvertXPath(xpath), NsManager);
            }

            if (xpath.IndexOfAny(PathChars) != -1)
            {
                return element.SelectSingleNode(ConvertXPath(xpath), NsManager);
            }

            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == xpath)
                {
                    return node;
                }
            }
            return element.SelectSingleNode(ConvertXPath(xpath), NsManager);
        }

        /// <summary>
        /// Thin wrapper for the method in the .net library that makes it possible to not specify namespace in the xpath.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static XmlNodeList SelectNodes(XmlElement element, string xpath)
        {
            return element.SelectNodes(ConvertXPath(xpath), NsManager);
        }

        public static IEnumerable<XmlElement> SelectElements(XmlElement element, string xpath)
        {
            if (element == null)
            {
                yield break;
            }

            foreach (var e in element.SelectNodes(ConvertXPath(xpath), NsManager))
            {
                // A matched node that is not an element, such as an attribute, is yielded as null.
                yield return e as XmlElement;
            }
        }

        public static void Remove(XmlElement element)
        {
            if (element != null && element.ParentNode != null)
            {
                element.ParentNode.RemoveChild(element);
            }
        }

        public static string ConvertXPath(string strXPath)
        {
            if (strXPath.Length == 0)
            {
                return strXPath;
            }

            if (char.IsLetter(strXPath[0]))
            {
                strXPath = "ns:" + strXPath;
            }

            return System.Text.RegularExpressions.Regex.Replace(strXPath, @"/\w*?\b", "/ns:");
        }

        #endregion Manipulate XML Documents

        #region Text-binary conversion routines

        /// <summary>
        /// Convert HEX binary form to a byte array.
        /// </summary>
        /// <param name="element">The element to be converted to binary.</param>
        /// <returns>The HEX binary encoded as a byte array.</returns>
        public static byte[] ToHexBinary(XmlElement element)
        {
            return (element != null) ? ToHexBinary(element.InnerText) : new byte[0];
        }

        /// <summary>
        /// Convert HEX binary form to a byte array.
        /// </summary>
        /// <param name="innerText">The string to be converted to binary.</param>
        /// <returns>The HEX binary encoded as a byte array.</returns>
        public static byte[] ToHexBinary(string innerText)
        {
            var inChars = innerText.ToCharArray();
            // An odd trailing character is ignored. "ABC" gives one byte, 0xAB.
            var outBytes = new byte[inChars.Length / 2];
            var k = 0;
            for (var i = 0; i < outBytes.Length; i++)
            {
                // Characters below '0' or above 'F' index outside the table and throw
                // IndexOutOfRangeException.
                var b = (byte)(CharToHex[inChars[k++] - 0x30] << 4);
                b |= CharToHex[inChars[k++] - 0x30];
                outBytes[i] = b;
            }

            return outBytes;
        }

        /// <summary>
        /// Convert binary form to string.
        /// </summary>
        /// <param name="data">The data to be stringified.</param>
        /// <returns>The string in hex form.</returns>
        public static string ToStringFromHexBinary(byte[] data)
        {
            // Two uppercase hex digits per byte. For example, { 0x0A, 0xFF } gives "0AFF".
            var outChars = new char[data.Length * 2];

            var k = 0;
            foreach (var b in data)
            {
                outChars[k++] = HexToChar[b >> 4];
                outChars[k++] = HexToChar[b & 0x0f];
            }

            return new string(outChars);
        }

        /// <summary>
        /// Convert a part of binary form to string.
        /// </summary>
        /// <param name="data">The data to be stringified.</param>
        /// <param name="length">Length of data to be translated into string.</param>
        /// <returns>The string in hex form.</returns>
        public static string ToStringFromHexBinary(byte[] data, int length)
        {
            var outChars = new char[length * 2];

            var k = 0;
            // length must not be greater than data.Length.
            for (var i = 0; i < length; i++)
            {
                var b = data[i];
                outChars[k++] = HexToChar[b >> 4];
                outChars[k++] = HexToChar[b & 0x0f];
            }

            return new string(outChars);
        }

        /// <summary>
        /// Base64 encodes the specified string.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static string base64Encode(string data)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Base64 decodes a string.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static string Base64Decode(string data)
        {
            // The decoder is used once over the whole array, so no partial sequences are kept
            // between calls.
            var decoder = new UTF8Encoding().GetDecoder();
            var todecodebyte = Convert.FromBase64String(data);
            var charCount = decoder.GetCharCount(todecodebyte, 0, todecodebyte.Length);
            var decoded_char = new char[charCount];
            decoder.GetChars(todecodebyte, 0, todecodebyte.Length, decoded_char, 0);
            return new string(decoded_char);
        }

        #endregion Text-binary conversion routines

        #region private helpers

        private static XmlElement AutoGetElementHelper(XmlElement currentElement, string[] names, int currentIndex)
        {
            if (currentIndex == names.Length)
            {
                return currentElement;
            }

            // Each name passes through SelectSingleNode, so a name is matched in XmlNamespace
            // through ConvertXPath.
            var element = SelectSingleNode(currentElement, names[currentIndex]);
            if (element == null)
            {
                // The missing step is appended as the last child. Later steps descend into it.
                element = AddElement(currentElement, names[currentIndex]);
            }

            // Go deeper
            return AutoGetElementHelper(element, names, ++currentIndex);
        }
        
        #endregion private helpers

        #region Reading & writing

        public static string ReadValue(XmlElement parent, string xpath, string defaultValue)
        {
            var node = string.IsNullOrEmpty(xpath) ? parent : SelectSingleNodeAsNode(parent, xpath);
            return (node == null) ? defaultValue : node.InnerText;
        }

        public static T ReadValue<T>(XmlElement parent, string xpath, T defaultValue)
        {
            var node = string.IsNullOrEmpty(xpath) ? parent : SelectSingleNodeAsNode(parent, xpath);
            return (node != null) ? ReadValue(node.InnerText, defaultValue) : defaultValue;
        }

        public static object ReadValue(XmlElement parent, string xpath, Type type, object defaultValue)
        {
            var node = string.IsNullOrEmpty(xpath) ? parent : SelectSingleNodeAsNode(parent, xpath);
            return (node != null) ? ReadValue(type, node.InnerText, defaultValue) : defaultValue;
        }
        
        public static T ReadAttribute<T>(XmlElement element, string name, T defaultValue)
        {
            return (element != null && !string.IsNullOrEmpty(name))
                       ? ReadValue(element.GetAttribute(name), defaultValue)
                       : defaultValue;
        }

        public static T ReadValue<T>(string innerText)
        {
            return ReadValue(innerText, default(T));
        }

        /// <summary>
        /// Read a value. Supported types are
        ///  - all primitive types (defined in Schema), except base64Binary and hexBinary (they can be implemented in the future)
        ///  - Enums
        ///  - Nullables
        ///  - Guid
        ///  - TimeSpan
        ///  - Arrays (only those that can be written with WriteValue)
        /// Any custom serialization can be handled by calling ReadValue twice, like
        ///  - string hexBinary = ReadValue(these-rights-element, "SomeData/Image", "");
        ///  - Image img = hexBinary.ToImage();
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static T ReadValue<T>(string innerText, T defaultValue)
        {
            return (T)ReadValue(typeof(T), innerText, defaultValue);
        }

        private static object ReadValue(Type type, string innerText, object defaultValue)
        {
            // Enums are checked before the empty-text test because ReadEnum handles empty text
            // itself.
            if (type.IsEnum)
            {
                return ReadEnum(innerText, defaultValue, type);
            }

            // Empty text returns defaultValue for every type, including string.
            if (string.IsNullOrEmpty(innerText))
            {
                return defaultValue;
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    // Lowercased because XmlConvert accepts only "true", "false", "1" or "0".
                    return XmlConvert.ToBoolean(innerText.ToLower());
                case TypeCode.Byte:
                    return XmlConvert.ToByte(innerText);
                case TypeCode.Char:
                    return XmlConvert.ToChar(innerText);
                case TypeCode.DateTime:
                    // The value is converted to local time, which pairs with the Unspecified mode
                    // used by WriteValue.
                    return XmlConvert.ToDateTime(innerText, XmlDateTimeSerializationMode.Local);
                case TypeCode.Decimal:
                    return XmlConvert.ToDecimal(innerText);
                case TypeCode.Double:
                    return XmlConvert.ToDouble(innerText);
                case TypeCode.Int16:
                    return XmlConvert.ToInt16(innerText);
                case TypeCode.Int32:
                    return XmlConvert.ToInt32(innerText);
                case TypeCode.Int64:
                    return XmlConvert.ToInt64(innerText);
                case TypeCode.SByte:
                    return XmlConvert.ToSByte(innerText);
                case TypeCode.Single:
                    return XmlConvert.ToSingle(innerText);
                case TypeCode.String:
                    return innerText;
                case TypeCode.UInt16:
                    return XmlConvert.ToUInt16(innerText);
                case TypeCode.UInt32:
                    return XmlConvert.ToUInt32(innerText);
                case TypeCode.UInt64:
                    return XmlConvert.ToUInt64(innerText);
                // Nullable<T> reports TypeCode.Object, so it arrives here and recurses with the
                // underlying type.
                default:
                    if (type == typeof(Guid))
                    {
                        return new Guid(innerText);
                    }
                    if (type == typeof(TimeSpan))
                    {
                        return XmlConvert.ToTimeSpan(innerText);
                    }
                    if (type == typeof(byte[]))
                    {
                        // Hex text, matching the byte[] branch of WriteValue.
                        return ToHexBinary(innerText);
                    }
                    var underlyingType = Nullable.GetUnderlyingType(type);
                    if (underlyingType != null)
                    {
                        return ReadValue(underlyingType, innerText, defaultValue);
                    }
                    throw new NotSupportedException("ReadValue<T> error, type not supported: " + type.FullName);
            }
        }

        /// <summary>
        /// Tries to read an enum from the text. If that fails, the default value will be returned.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="text"></param>
        /// <param name="defaultValue"></param>
        /// <param name="type"></param>
        public static T ReadEnum<T>(string text, T defaultValue, Type type)
        {
            if (string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }

            try
            {
                // The name must match exactly because of Contains, so the ignoreCase flag on Parse
                // has no effect. Numeric text returns defaultValue.
                return Enum.GetNames(type).Contains(text) 
                    ? (T) Enum.Parse(type, text, true) 
                    : defaultValue;
            }
            catch(ArgumentException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Get the attribute <c>name</c> from the XML element <c>parent</c>. The attribute will be converted to the type returned.
        /// If the attribute doesn't exist, the value of <c>defaultValue</c> will be returned.
        /// </summary>
        /// <param name="parent">Parent XML element that contains the attribute to read</param>
        /// <param name="name">Name of the attribute to read</param>
        /// <param name="defaultValue">The default value if attribute doesn't exist</param>
        public static T GetAttribute<T>(XmlElement parent, string name, T defaultValue)
        {
            return parent == null ? defaultValue : ReadValue(parent.GetAttribute(name), defaultValue);
        }

        /// <summary>
        /// Writes a value into the element at the xpath, creating the elements on the way if needed.
        /// </summary>
        public static void WriteValue(XmlElement parent, string xpath, object value)
        {
            // A null value reaches value.GetType() inside WriteValue(object) and throws
            // NullReferenceException. Use WriteValueIfNotNull for optional values.
            AutoGetElement(parent, xpath).InnerText = WriteValue(value);
        }

        /// <summary>
        /// Write a double value with a specific format. The format takes in account globalization.
        /// </summary>
        public static void WriteValue(XmlElement parent, string xpath, double value, string format)
        {
            AutoGetElement(parent, xpath).InnerText = value.ToString(format, NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Writes a value only if it s not null.
        /// </summary>
        public static void WriteValueIfNotNull(XmlElement parent, string xpath, object value)
        {
            if (value == null)
            {
                return;
            }

            WriteValue(parent, xpath, value);
        }

        /// <summary>
        /// Writes an attribute with the value converted to text.
        /// </summary>
        public static void WriteAttribute(XmlElement root, string attributeName, object value)
        {
            root.SetAttribute(attributeName, WriteValue(value));
        }

        /// <summary>
        /// The value written in the XML will have globalization, so it will be interpretable in any other country.
        /// Supported types are
        ///  - all primitive types (defined in Schema), except base64Binary and hexBinary (they can be implemented in the future)
        ///  - Enums
        ///  - Nullables
        ///  - Guid
        ///  - TimeSpan
        ///  - Arrays (only those that can be read with ReadValue)
        /// Any custom serialization can be handled by calling WriteValue twice, like
        ///  - var img = new Bitmap("image.jpg"); // img is a Bitmap
        ///  - WriteValue(these-rights-element, "SomeData/Image", img.ToHexBinary());
        /// </summary>
        public static string WriteValue(object value)
        {
            // Nullable values arrive boxed as their underlying type, or as null.
            var type = value.GetType();

            if (type.IsEnum)
            {
                return value.ToString();
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return XmlConvert.ToString((bool)value);
                case TypeCode.Byte:
                    return XmlConvert.ToString((byte)value);
                case TypeCode.Char:
                    return XmlConvert.ToString((char)value);
                case TypeCode.DateTime:
                    // Unspecified writes no time zone offset, so the reader interprets the value
                    // as local time.
                    return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Unspecified);
                case TypeCode.Decimal:
                    return XmlConvert.ToString((decimal)value);
                case TypeCode.Double:
                    return XmlConvert.ToString((double)value);
                case TypeCode.Int16:
                    return XmlConvert.ToString((short)value);
                case TypeCode.Int32:
                    return XmlConvert.ToString((int)value);
                case TypeCode.Int64:
                    return XmlConvert.ToString((long)value);
                case TypeCode.SByte:
                    return XmlConvert.ToString((sbyte)value);
                case TypeCode.Single:
                    return XmlConvert.ToString((float)value);
                case TypeCode.String:
                    return (string)value;
                case TypeCode.UInt16:
                    return XmlConvert.ToString((ushort)value);
                case TypeCode.UInt32:
                    return XmlConvert.ToString((uint)value);
                case TypeCode.UInt64:
                    return XmlConvert.ToString((ulong)value);
                case TypeCode.Object:
                    if (type == typeof(Guid))
                    {
                        // Guid "D" format, which the Guid(string) constructor in ReadValue
                        // accepts.
                        return ((Guid)value).ToString();
                    }
                    if (type == typeof(TimeSpan))
                    {
                        return XmlConvert.ToString((TimeSpan)value);
                    }
                    if (type == typeof(byte[]))
                    {
                        return ToStringFromHexBinary((byte[])value);
                    }
                    // Other object types fall through to the throw below.
                    break;
            }
            throw new NotSupportedException("WriteValue error, type not supported: " + type.FullName);
        }

        public static string WriteValue<T>(T? value, string defaultValue)
            where T : struct
        {
            return value != null ? WriteValue(value.Value) : defaultValue;
        }
        
        #endregion

        /// <summary>
        /// Adds a comment as the last child of the
        /// root node.
        /// </summary>
        /// <param name="root">Node to insert comment into.</param>
        /// <param name="comment">The actual comment.</param>
        public static void AddComment(XmlElement root, string comment)
        {
            // The comment is added only when the element belongs to a document.
            if (root.OwnerDocument != null)
            {
                root.AppendChild(root.OwnerDocument.CreateComment(comment));
            }
        }

        /// <summary>
        /// This method handles decivices unable to create complex sub-types
        /// Currently copy a dete right complex sub-type
        /// </summary>
        /// <param name="source">the source to copy</param>
        /// <param name="destination">the destination for the copy</param>
        public static void Copy(XmlElement source, XmlElement destination)
        {
            // First copy the content
            destination.InnerXml = source.InnerXml;


            // attributes are basicly casted to string
            foreach (XmlAttribute attribute in source.Attributes)
            {
                // Attributes are copied by qualified name as plain strings, without their
                // namespace.
                destination.SetAttribute(attribute.Name, attribute.Value);
            }

            //InnerXml attach a default namespace to the XML elements
            //we will strip it at this point
            StripDefaultNamespace(destination);
        }


        /// <summary>
        /// Only removes xmlns attribute nodes. The elements keep the namespace URI they were
        /// created with.
        /// </summary>
        public static void StripDefaultNamespace(XmlElement element)
        {
            //Removing all default namespaces from the XmlElement
            element.RemoveAttribute("xmlns");

            foreach(XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                StripDefaultNamespace(child);
            }
        }

        public static XmlDocument Load(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return Load(stream);
            }
        }

        public static XmlDocument Load(Stream stream)
        {
            // stream.Length throws on streams that cannot seek.
            if (stream == null||stream.Length == 0)
            {
                return null;
            }

            // Loads through this method and the WinCE file branch are serialized on LoadLock. The
            // lock is public, so callers can join the same serialization.
            lock (LoadLock)
            {
                var document = new XmlDocument();
                document.Load(stream);
                return document;
            }
        }

        /// <summary>
        /// Declared after the static constructor runs, but as a field initializer it is still set
        /// before any method is called.
        /// </summary>
        public static readonly object LoadLock = new object();

        public static XmlDocument Load(string filename)
        {
            if (!File.Exists(filename))
            {
                return null;
            }

            //reading the ddf from cf-card on wince 328 seem to fail sometimes... a hack to force the reading...
            if (isWindowsCe)
            {
                var tryCounter = 0;
                // The file is read up to MaxRetries times with a cache flush after each failure.
                // The last exception is rethrown.
                while (tryCounter < MaxRetries)
                {
                    try
                    {
                        using (var stream = new MemoryStream(StreamTools.ReadFile(filename)))
                        {
                            // The lock is taken again inside Load(Stream). A Monitor lock can be
                            // re-entered by the same thread.
                            lock (LoadLock)
                            {
                                return Load(stream);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        ClearFileCache();
                        tryCounter++;
                        if (tryCounter >= MaxRetries)
                        {
                            throw;
                        }
                    }
                }
                // Never reached: the loop either returns or rethrows.
                return null;
            }

            var d = new XmlDocument();
            d.Load(filename);
            return d;
        }

        private static void ClearFileCache()
        {
            // Waits one second, then reads a 1 MB file on the storage card so that other data
            // replaces the cached sectors.
            Thread.Sleep(1000);
            try
            {
                var directory = new DirectoryInfo(@"\Storage Card");
                if (directory.Exists == false)
                {
                    return;
                }

                var fileInfo = new FileInfo(@"\Storage Card\CahceClearer.bin");
                if (fileInfo.Exists == false)
                {
                    // Created once, filled with random bytes. Later calls only read it.
                    var bytes = new byte[1048576];
                    new Random(Environment.TickCount).NextBytes(bytes);
                    StreamTools.WriteFile(fileInfo.FullName, bytes);
                }

                StreamTools.ReadFile(fileInfo.FullName);
            }
// ReSharper disable EmptyGeneralCatchClause
            catch { }
// ReSharper restore EmptyGeneralCatchClause
        }

        public static XmlDocument LoadXml(string xml)
        {
            return Load(Encoding.UTF8.GetBytes(xml));
        }

        /// <summary>
        /// Deserializes a xml-string into an object.
        /// </summary>
        /// <typeparam name="T">Type of object to deserialize the xml in.</typeparam>
        /// <param name="objectData">The xml.</param>
        /// <returns>Deserialized object.</returns>
        public static T XmlDeserializeFromString<T>(this string objectData)
        {
            return (T)XmlDeserializeFromString(objectData, typeof(T));
        }

        /// <summary>
        /// Deserializes a xml-string into an object of specified type.
        /// </summary>
        /// <param name="objectData">The xml.</param>
        /// <param name="type">Type of object to deserialize the xml in.</param>
        /// <returns>Deserialized object.</returns>
        public static object XmlDeserializeFromString(this string objectData, Type type)
        {
            var serializer = new XmlSerializer(type);
            object result;

            using (TextReader reader = new StringReader(objectData))
            {
                result = serializer.Deserialize(reader);
            }

            return result;
        }

        public static void AutoReadProperties<T>(XmlElement parent, T obj)
        {
            foreach (var element in parent.ChildNodes.OfType<XmlElement>())
            {
                var name = element.Name;
                // Throws NullReferenceException if a child element has no matching public
                // property.
                var propertyInfo = typeof(T).GetProperty(name);
                var oldValue = propertyInfo.GetValue(obj, null);
                // Text is converted to the property's type. Empty text keeps the current value.
                var newValue = XmlHelper.ReadValue(propertyInfo.PropertyType, element.InnerText, oldValue);
                propertyInfo.SetValue(obj, newValue, null);
            }
        }

        public static void AutoReadProperties<T>(XmlElement parent, T obj, params string[] propertyNames)
        {
            foreach (var name in propertyNames)
            {
                var propertyInfo = typeof(T).GetProperty(name);
                var oldValue = propertyInfo.GetValue(obj, null);
                var newValue = XmlHelper.ReadValue(parent, name, propertyInfo.PropertyType, oldValue);
                // Writes only values that changed, which avoids setter side effects when nothing
                // changed.
                if (!Equals(oldValue, newValue))
                {
                    propertyInfo.SetValue(obj, newValue, null);
                }
            }
        }

        public static void AutoWriteProperties<T>(XmlElement parent, T obj)
        {
            var properties = typeof(T).GetProperties()
                    .Where(propertyInfo => propertyInfo.CanRead && propertyInfo.CanWrite);

            foreach (var propertyInfo in properties)
            {
                var value = propertyInfo.GetValue(obj, null);
                // A null property value throws inside WriteValue.
                WriteValue(parent, propertyInfo.Name, value);
            }
        }

        public static void AutoWriteProperties<T>(XmlElement parent, T obj, params string[] propertyNames)
        {
            foreach (var name in propertyNames)
            {
                var propertyInfo = typeof(T).GetProperty(name);
                var value = propertyInfo.GetValue(obj, null);
                WriteValue(parent, name, value);
            }
        }

        public static void SerializeToFile<T>(this T obj, string filePath)
        {
            var dir = Path.GetDirectoryName(filePath);
            // A bare file name with no directory part is written to the current directory.
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }

            var xs = new XmlSerializer(typeof(T));
            using (var fs = new XmlTextWriter(filePath, Encoding.UTF8))
            {
                xs.Serialize(fs, obj);
            }
        }
    }
}
