/*
 * Collects patients in the order they are added, and Serialize writes them all into a new
 * XmlDocument under one PatientList root. ValidatePatientList is static and checks any document
 * against the embedded schema. That schema is read and compiled once, on the first validation, and
 * then shared by every later call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using ValbeLia.ObdeVo.Domain.ModelEntities;

namespace ValbeLia.ObdeVo.Xml
{
    /// <summary>
    /// Builds the patient-list XML document and validates a list against the schema that ships
    /// in this assembly (PatientList.xsd).
    /// </summary>
    public class XmlPatientList
    {
        private const string SchemaResourceName = "ValbeLia.ObdeVo.Xml.PatientList.xsd";

        /// <summary>
        /// Lazy defers reading the resource until the first validation and, in its default
        /// thread-safe mode, runs LoadSchemas only once even when threads race.
        /// </summary>
        private static readonly Lazy<XmlSchemaSet> Schemas = new Lazy<XmlSchemaSet>(LoadSchemas);

        /// <summary>
        /// Duplicates are kept, and each entry becomes its own Patient element.
        /// </summary>
        private readonly List<PatientDemographics> patients = new List<PatientDemographics>();

        public void AddPatient(PatientDemographics patient)
        {
            patients.Add(patient);
        }

        /// <summary>
        /// Writes one Patient element per added patient, in the order added; fields left null are
        /// left out.
        /// </summary>
        public XmlDocument Serialize()
        {
            var doc = new XmlDocument();
            var root = doc.AppendChild(doc.CreateElement("PatientList"));

            foreach (var patient in patients)
            {
                var element = root.AppendChild(doc.CreateElement("Patient"));
                // EntityId and Birthdate are always written. The date uses a fixed invariant
                // format, so 5 March 1980 becomes "1980-03-05" whatever the thread culture is.
                AddElement(element, "EntityId", patient.EntityId.ToString());
                AddElement(element, "Identifier", patient.Identifier?.ToString());
                AddElement(element, "FirstName", patient.FirstName?.ToString());
                AddElement(element, "LastName", patient.LastName?.ToString());
                AddElement(element, "MiddleName", patient.MiddleName?.ToString());
                // Gender is written as its Moniker, and the element is absent when Gender is null.
                AddElement(element, "Gender", patient.Gender?.Moniker);
                AddElement(element, "Birthdate", patient.Birthdate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                // Only null strings are skipped, so an empty string still produces an empty
                // element.
                AddElement(element, "Address1", patient.Address1);
                AddElement(element, "Address2", patient.Address2);
                AddElement(element, "ZipCode", patient.ZipCode);
                AddElement(element, "City", patient.City);
                AddElement(element, "State", patient.State);
                AddElement(element, "Country", patient.Country);
                AddElement(element, "PhoneNumber", patient.PhoneNumber);
                AddElement(element, "Email", patient.Email);
            }

            return doc;
        }

        /// <summary>
        /// Returns null when the list matches the patient-list schema, else the first error.
        /// </summary>
        public static string ValidatePatientList(XmlDocument patientList)
        {
            string error = null;

            // Reading Schemas.Value here triggers the one-time schema load on the first call.
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, Schemas = Schemas.Value };
            settings.ValidationEventHandler += (sender, e) =>
            {
                // Warnings are ignored, and a later error never replaces the first one. With a
                // handler attached, validation errors are reported here instead of being thrown.
                if (error == null && e.Severity == XmlSeverityType.Error)
                {
                    error = e.Message;
                }
            };

            using (var reader = XmlReader.Create(new XmlNodeReader(patientList), settings))
            {
                // Reading to the end is what drives validation; the node content itself is not
                // used.
                while (reader.Read())
                {
                }
            }

            return error;
        }

        private static void AddElement(XmlNode parent, string name, string value)
        {
            if (value == null)
            {
                return;
            }

            // InnerText escapes markup characters, so "A & B" is stored as "A &amp; B".
            parent.AppendChild(parent.OwnerDocument.CreateElement(name)).InnerText = value;
        }

        private static XmlSchemaSet LoadSchemas()
        {
            var schemas = new XmlSchemaSet();
            using (var stream = typeof(XmlPatientList).Assembly.GetManifestResourceStream(SchemaResourceName))
            using (var reader = XmlReader.Create(stream))
            {
                // A null target namespace lets the namespace be taken from the schema file itself.
                schemas.Add(null, reader);
            }

            // Compiling here surfaces schema errors at load time and prepares the set before any
            // validation uses it.
            schemas.Compile();
            return schemas;
        }
    }
}
