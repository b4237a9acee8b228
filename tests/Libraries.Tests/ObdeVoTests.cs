/*
 * Checks XmlPatientList and EmailUtil. One test serializes a two-patient list and expects it to
 * pass ValidatePatientList with the right element values. A theory gives three documents the
 * validator must reject, and the last test checks the argument check in SendAttachments.
 */
using System;
using System.Linq;
using System.Xml;
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Domain.ModelEntities;
using ValbeLia.ObdeVo.Domain.ModelProperties;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Source.ValbeLia.ObdeVo.Util;
using ValbeLia.ObdeVo.Xml;
using Xunit;

namespace Libraries.Tests
{
    public class PatientListTests
    {
        [Fact]
        public void Patients_MakeAValidList_AndEmptyFieldsAreLeftOut()
        {
            // The device service's CSV conversion (tested in Acuity.Tests) fills patients like these.
            var list = new XmlPatientList();
            list.AddPatient(new PatientDemographics
            {
                EntityId = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"),
                FirstName = new ShortText("Ann"),
                Gender = Gender.Female,
                Birthdate = new DateTime(1980, 2, 3),
                Email = "ann@example.org"
            });
            // This patient sets no EntityId, Birthdate or LastName and gets its Gender from text
            // through Enumeration<Gender>.Convert, so its output shows how unset fields are
            // written.
            list.AddPatient(new PatientDemographics { FirstName = new ShortText("Cy"), Gender = Enumeration<Gender>.Convert("Male") });

            var doc = list.Serialize();

            // ValidatePatientList returns null for a valid document and a non-null result
            // otherwise, which the theory below relies on.
            Assert.Null(XmlPatientList.ValidatePatientList(doc));
            var patients = doc.DocumentElement.ChildNodes.Cast<XmlElement>().ToList();
            Assert.Equal(2, patients.Count);
            Assert.Equal("Female", patients[0]["Gender"].InnerText);
            // Birthdate is written as a date alone, in zero-padded year-month-day form, with no
            // time part.
            Assert.Equal("1980-02-03", patients[0]["Birthdate"].InnerText);
            Assert.Equal("ann@example.org", patients[0]["Email"].InnerText);
            // An unset Guid is still written, as Guid.Empty, while an unset LastName gets no
            // element at all.
            Assert.Equal(Guid.Empty.ToString(), patients[1]["EntityId"].InnerText);
            Assert.Equal("Male", patients[1]["Gender"].InnerText);
            Assert.Null(patients[1]["LastName"]);
        }

        /// <summary>
        /// The first case lacks EntityId and Gender, the second has a Gender of X, which is outside
        /// the enumeration, and the third has another root element and no patients.
        /// </summary>
        [Theory]
        [InlineData("<PatientList><Patient><FirstName>Ann</FirstName></Patient></PatientList>")]
        [InlineData("<PatientList><Patient><EntityId>0f8fad5b-d9cb-469f-a165-70867728950e</EntityId><Gender>X</Gender></Patient></PatientList>")]
        [InlineData("<Patients />")]
        public void ValidatePatientList_ReportsAnInvalidList(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);

            Assert.NotNull(XmlPatientList.ValidatePatientList(doc));
        }
    }

    public class EmailUtilTests
    {
        [Fact]
        public void SendAttachments_WithANullFileArray_Throws()
        {
            Assert.Throws<ArgumentNullException>(() => EmailUtil.SendAttachments(null, "Logs", null));
        }
    }
}
