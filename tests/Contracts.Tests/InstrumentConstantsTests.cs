/*
 * Checks that each instrument id from 1 to 11 maps to its name through both the int extension
 * ToInstrumentString and the static method on the Id enum. An unmapped id such as 12 falls back to
 * a numbered Unknown instrument text.
 */
using ValbeLia.PublicInterface;
using Xunit;

namespace Contracts.Tests
{
    public class InstrumentConstantsTests
    {
        [Theory]
        [InlineData(1, "AudioStarPro")]
        [InlineData(2, "TympStarPro")]
        [InlineData(3, "Pello")]
        [InlineData(4, "AudioStarPro2")]
        [InlineData(5, "TympStarPro2")]
        [InlineData(6, "Pello2")]
        [InlineData(7, "AcuityAud")]
        [InlineData(8, "AcuityImp")]
        [InlineData(9, "AcuityPello")]
        [InlineData(10, "AcuityRs8")]
        [InlineData(11, "AcuityRs16")]
        [InlineData(12, "Unknown instrument 12")]
        public void ToInstrumentString_NamesEachInstrumentId(int id, string name)
        {
            Assert.Equal(name, id.ToInstrumentString());
            Assert.Equal(name, IxtadorInstrumentConstants.ToInstrumentString((IxtadorInstrumentConstants.Id)id));
        }
    }
}
