using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZALNERO.Common.XmlTools
{
    public class XmlValidator
    {
        /// <summary>
        /// Shared by every instance and every static method, so errors from earlier calls stay here
        /// until ValidateFragment or ValidateFragmentWithSchemaString clears them.
        /// </summary>
        private static readonly ArrayList errors=new ArrayList();

        private readonly string fileName;
        private readonly string schemaPath;
        /// <summary>
        /// Static, so the constructor and the static Validate overload reset the same flag used by
        /// ValidationCallBack.
        /// </summary>
        private static bool isValid;

        public XmlValidator(string fileName, string schemaFileName)
        {
            this.fileName = fileName;
            schemaPath = schemaFileName;
            isValid = true;
        }

        /// <summary>
        /// Returns the shared list itself, not a copy, so callers see later additions and clearing.
        /// </summary>
        public ArrayList GetErrors()
        {
            return errors;
        }

        public bool Validate()
        {
            isValid = true;
            try
            {
                //Create the reader settings.
                var sc = new XmlReaderSettings {ValidationType = ValidationType.Schema};

                //Add the schema to the collection.
                sc.Schemas.Add(null, schemaPath);

                //Create the XmlReader object.
                using (var reader = XmlReader.Create(fileName, sc))
                {
                    //Create the XmlDocument.
                    var doc = new XmlDocument();

                    // The reading settings validate while loading; errors found here come through
                    // the callback only if one is attached to the settings, otherwise they are
                    // thrown and land in the catch.
                    doc.Load(reader);

                    //Validate the document against the loaded schema.
                    ValidationEventHandler eventHandler = ValidationCallBack;
                    // Validates the loaded tree again against the schemas of the reader, reporting
                    // each problem through ValidationCallBack instead of throwing.
                    doc.Validate(eventHandler);
                }
            }
            catch (Exception ex)
            {
                //Record the validation error.
                isValid = false;
                errors.Add(ex.Message);
            }

            // Reports only what the callback and the catch recorded during this call, since
            // isValid was set to true at its start.
            return isValid;
        }

        public static bool Validate(string xmlFilePath, string schemaString)
        {
            // Resets the shared flag before validating, so a failure from an earlier call does not
            // carry over.
            isValid = true;
            try
            {
                //Create the reader settings.
                var sc = new XmlReaderSettings {ValidationType = ValidationType.Schema};

                //Add the schema to the collection.
                var s = new StringReader(schemaString);
                // The schema text is parsed directly; a malformed schema throws and is recorded as
                // a single error.
                sc.Schemas.Add(XmlSchema.Read(s, null));

                //Create the XmlReader object.
                using (var reader = XmlReader.Create(xmlFilePath, sc))
                {
                    //Create the XmlDocument.
                    var doc = new XmlDocument();

                    doc.Load(reader);

                    //Validate the document against the loaded schema.
                    ValidationEventHandler eventHandler = ValidationCallBack;
                    doc.Validate(eventHandler);
                }
            }
            catch (Exception ex)
            {
                //Record the validation error.
                isValid = false;
                errors.Add(ex.Message);
            }

            return isValid;
        }

        [Obsolete("Use ValidateFragment")]
        public static bool Validate(object o, string schemapath)
        {
            // Captured by the handler below, which sets it to false on the first schema error.
            var valid = true;
            if (o == null)
                return false;

            if (!File.Exists(schemapath))
                return false;

            // The XML being checked is whatever XmlSerializer produces for the runtime type of the
            // object, not a file on disk.
            var serializer = new XmlSerializer(o.GetType());

            using (var m = new MemoryStream())
            {
                serializer.Serialize(m, o);
                m.Flush();
                // Rewinds the stream after serializing; without this the reader would start at the
                // end and see no content.
                m.Position = 0;

                //Create the reader settings.
                var sc = new XmlReaderSettings {ValidationType = ValidationType.Schema};

                //Add the schema to the collection.
                sc.Schemas.Add(null, schemapath);

                //Set the validation settings.
                sc.ValidationEventHandler += delegate(object sender, ValidationEventArgs e)
                {
                    valid = false;
                    return;
                };

                //Create the XmlReader object.
                using (var reader = XmlReader.Create(new XmlTextReader(m), sc))
                {
                    // Reading through to the end is what drives validation; each problem raises
                    // the handler instead of an exception.
                    while (reader.Read())
                    {
                    }
                }
            }

            return valid;
        }

        public static bool ValidateFragment(object o, string schemapath)
        {
            var valid = true;
            if (o == null)
                return false;

            if (!File.Exists(schemapath))
                return false;
            // Clears the shared list so GetErrors holds only the messages of this call.
            errors.Clear();

            try
            {
                var serializer = new XmlSerializer(o.GetType());

                using (var m = new MemoryStream())
                {
                    serializer.Serialize(m, o);
                    m.Flush();
                    m.Position = 0;

                    //Create the reader settings.
                    var sc = new XmlReaderSettings {ValidationType = ValidationType.Schema};

                    //Add the schema to the collection.
                    sc.Schemas.Add(null, schemapath);

                    //Set the validation settings.
                    sc.ValidationEventHandler += delegate(object sender, ValidationEventArgs e)
                    {
                        valid = false;
                        errors.Add(e.Message);
                        Trace.WriteLine("XmlValidator (Error): " + e.Message);
                    };
                    // An empty default namespace and no name table, so the serialized output is
                    // parsed with its own namespace declarations only.
                    var context = new XmlParserContext(null, null, "", XmlSpace.None);

                    //Create the XmlReader object.
                    var reader = XmlReader.Create(m, sc, context);
                    // Any exception thrown here is traced and makes the result false.
                    while (reader.Read())
                    {
                    }
                }
            }
            catch (XmlException ex)
            {
                valid = false;
                Trace.WriteLine("ValidateFragment: XmlException: " + ex.Message);
            }
            catch (XmlSchemaException ex)
            {
                valid = false;
                Trace.WriteLine("ValidateFragment: XmlSchemaException: " + ex.Message);
            }
            catch (Exception ex)
            {
                valid = false;
                Trace.WriteLine("ValidateFragment: GeneralException: " + ex.Message);
            }

            // False when the object is null, the schema file is missing or unreadable, or at least
            // one validation event was raised.
            return valid;
        }

        public static bool ValidateFragmentWithSchemaString(object o, string schemaString)
        {
            var valid = true;
            if (o == null)
                return false;

            errors.Clear();

            try
            {
                var serializer = new XmlSerializer(o.GetType());

                using (var m = new MemoryStream())
                {
                    serializer.Serialize(m, o);
                    m.Flush();
                    m.Position = 0;

                    //Create the reader settings.
                    var sc = new XmlReaderSettings {ValidationType = ValidationType.Schema};

                    //Add the schema to the collection.
                    var s = new StringReader(schemaString);
                    // Unlike ValidateFragment, there is no check for a missing schema; an
                    // unreadable schema string is traced and makes the result false.
                    sc.Schemas.Add(XmlSchema.Read(s, null));


                    //Set the validation settings.
                    sc.ValidationEventHandler += delegate(object sender, ValidationEventArgs e)
                    {
                        valid = false;
                        errors.Add(e.Message);
                        Trace.WriteLine("XmlValidator (Error): " + e.Message);
                    };

                    var context = new XmlParserContext(null, null, "", XmlSpace.None);

                    //Create the XmlReader object.
                    var reader = XmlReader.Create(m, sc, context);
                    while (reader.Read())
                    {
                    }
                }
            }
            catch (XmlException ex)
            {
                valid = false;
                Trace.WriteLine("ValidateFragment: XmlException: " + ex.Message);
            }
            catch (XmlSchemaException ex)
            {
                valid = false;
                Trace.WriteLine("ValidateFragment: XmlSchemaException: " + ex.Message);
            }
            catch (Exception ex)
            {
                valid = false;
                Trace.WriteLine("ValidateFragment: GeneralException: " + ex.Message);
            }

            return valid;
        }

        /// <summary>
        /// Shared by both Validate overloads; it records every message and leaves the earlier ones
        /// in place.
        /// </summary>
        private static void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            isValid = false;
            errors.Add(args.Message);
        }
    }
}
