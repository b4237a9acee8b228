// Stand-in for the Spirit I downcast of EvnoVik (ToSpirit_I_ConverterHelper, Client.Deserialize,
// Spirit_I_DataWriter), which stays out of the build: it needs the whole audiogram data model.
// It carries the session's own content into the written document; it converts no test data.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace EvnoVik
{
    public static class ToSpirit_I_ConverterHelper
    {
        /// <summary>
        /// The date of the session's first element or attribute named *Created* that holds a date;
        /// DateTime.MinValue when there is none.
        /// </summary>
        public static DateTime GetSessionCreatedDateFromXmlString(string xml)
        {
            var root = XElement.Parse(xml);
            var attributes = root.DescendantsAndSelf().Attributes().Select(a => (a.Name.LocalName, a.Value));
            var leaves = root.DescendantsAndSelf().Where(e => !e.HasElements).Select(e => (e.Name.LocalName, e.Value));
            foreach (var (name, value) in attributes.Concat(leaves))
            {
                if (name.IndexOf("Created", StringComparison.OrdinalIgnoreCase) >= 0 &&
                    DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date))
                    return date;
            }

            return DateTime.MinValue;
        }
    }

    /// <summary>The session as read from its XML.</summary>
    public class Client
    {
        public XElement Session { get; private set; }

        public static Client Deserialize(string xml) => new Client { Session = XElement.Parse(xml) };
    }

    /// <summary>Writes the client's session into a Spirit I document.</summary>
    public class Spirit_I_DataWriter
    {
        public XmlDocument XmlDoc { get; } = new XmlDocument();

        public Spirit_I_DataWriter(Client client, DateTime createdDate)
        {
            XmlDoc.Load(client.Session.CreateReader());
            if (createdDate != DateTime.MinValue)
                XmlDoc.DocumentElement.SetAttribute("Created", createdDate.ToString("s"));
        }
    }
}
