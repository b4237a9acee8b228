using System;
using System.Globalization;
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
        // Maps one CSV row the way the device service's CreatePatientDemographics does: a short
        // row keeps the fields read before it ran out.
        private static PatientDemographics FromCsvRow(string row)
        {
            var fields = row.Split(',');
            var e = new PatientDemographics { EntityId = Guid.TryParse(fields[0], out var v) ? v : default };
            try
            {
                e.Identifier = new ShortText(fields[1]);
                e.FirstName = new ShortText(fields[2]);
                e.LastName = new ShortText(fields[3]);
                e.MiddleName = new ShortText(fields[4]);
                if (int.TryParse(fields[5], out var g))
                {
                    e.Gender = g == 1 ? Gender.Male : g == 2 ? Gender.Female : e.Gender;
                }
                else
                {
                    e.Gender = Enumeration<Gender>.Convert(fields[5]);
                }
                DateTime.TryParse(fields[6], CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d);
                e.Birthdate = d;
                e.Address1 = fields[7];
                e.Address2 = fields[8];
                e.ZipCode = fields[11];
                e.City = fields[14];
                e.State = fields[17];
                e.Country = fields[19];
                e.PhoneNumber = fields[19];
                e.Email = fields[22];
            }
            catch (IndexOutOfRangeException)
            {
            }
            return e;
        }

        [Fact]
        public void CsvRows_MakeAValidList_EvenWithAShortRow()
        {
            var list = new XmlPatientList();
            list.AddPatient(FromCsvRow("0f8fad5b-d9cb-469f-a165-70867728950e,P1,Ann,Lee,M,2,1980-02-03,Main St 1,,,,1234,,,Town,,,ST,,DK,,,ann@example.org"));
            list.AddPatient(FromCsvRow("not-a-guid,P2,Bob,Ray,,Male,not a date,,,,,,,,,,,,,,,,"));
            list.AddPatient(FromCsvRow("7c9e6679-7425-40de-944b-e07fc1f90ae7,P3,Cy"));

            var doc = list.Serialize();

            Assert.Null(XmlPatientList.ValidatePatientList(doc));
            var patients = doc.DocumentElement.ChildNodes.Cast<XmlElement>().ToList();
            Assert.Equal(3, patients.Count);
            Assert.Equal("Female", patients[0]["Gender"].InnerText);
            Assert.Equal("1980-02-03", patients[0]["Birthdate"].InnerText);
            Assert.Equal("ann@example.org", patients[0]["Email"].InnerText);
            Assert.Equal(Guid.Empty.ToString(), patients[1]["EntityId"].InnerText);
            Assert.Equal("Male", patients[1]["Gender"].InnerText);
            Assert.Equal("Cy", patients[2]["FirstName"].InnerText);
            Assert.Null(patients[2]["LastName"]);
        }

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
