/*
 * Unit tests of the enumeration classes' Convert and text lookup, and of the screening value types
 * that parse text and accept only listed values. Enumeration Convert maps a moniker to a shared
 * instance, so results are compared with Assert.Same. Screening values are checked against plain
 * integers, and they throw FrameworkException for text that does not parse or for values outside
 * their list.
 */
using ValbeLia.DorbeNex.Domain.Model;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using ValbeLia.ObdeVo.Domain.Model.AutomatedAudiometry;
using ValbeLia.ObdeVo.Framework;
using Xunit;

namespace Libraries.Tests
{
    public class EnumerationTests
    {
        [Fact]
        public void Convert_FindsAKnownMoniker_BeforeTheTypeIsTouched()
        {
            // The moniker differs from the member it maps to. The lookup works on the first use of
            // the type.
            var converted = Enumeration<MeasurementType>.Convert("HearingLevelBoundRouting");

            Assert.Same(MeasurementType.HearingLevelBilateral, converted);
        }

        [Fact]
        public void Convert_GivesTheDefaultForAnUnknownMoniker()
        {
            // Unknown text gives the type's default member instead of throwing.
            Assert.Same(AmtasSiteOfLesion.None, AmtasSiteOfLesion.Convert("Unknown"));
        }

        [Fact]
        public void DorbeNexEnumerations_ReadTheirTextFromResources()
        {
            // ToString gives the display text, unit included.
            Assert.Equal("678 Hz", ProbeTone.Hz678.ToString());
            Assert.Same(MultiHzProbeTone.Hz500, MultiHzProbeTone.Convert("Hz500"));
            // ReflexFound is true for a detected reflex and false for NR.
            Assert.True(ReflexTestResults.RefexDetected.ReflexFound());
            Assert.False(ReflexTestResults.NR.ReflexFound());
        }
    }

    public class ScreeningValueTests
    {
        [Fact]
        public void Convert_ParsesText_AndBlankGivesTheDefault()
        {
            // The criterion text carries a >= prefix, and Convert strips it to give 3.
            Assert.Equal(3, ScreeningPassCriteria.Convert(">=3"));
            Assert.Equal(1000, ScreeningDataFrequency.Convert("1000"));
            Assert.Equal(75, ScreeningResultPercent.Convert("75"));
            // Blank or null text gives each type's default: 25 for the level and 500 for the
            // frequency.
            Assert.Equal(25, ScreeningLevel.Convert(" "));
            Assert.Equal(500, ScreeningDataFrequency.Convert(null));
        }

        [Fact]
        public void Convert_RejectsUnparsableText()
        {
            // Text that is not a number throws rather than giving the default.
            Assert.Throws<FrameworkException>(() => ScreeningResultTotal.Convert("abc"));
            Assert.Throws<FrameworkException>(() => ScreeningLevel.Convert("abc"));
        }

        [Fact]
        public void Values_OutsideTheAllowedLists_AreRejected()
        {
            // Values are checked against fixed lists both in the constructors and in Convert. A
            // level of 22, a frequency of 3000, a criterion of 5, a percent of 30 and a total of 5
            // are all rejected.
            Assert.Throws<FrameworkException>(() => new ScreeningLevel(22));
            Assert.Throws<FrameworkException>(() => new ScreeningDataFrequency(3000));
            Assert.Throws<FrameworkException>(() => ScreeningPassCriteria.Convert(">=5"));
            Assert.Throws<FrameworkException>(() => new ScreeningResultPercent(30));
            Assert.Throws<FrameworkException>(() => new ScreeningResultTotal(5));
        }

        [Fact]
        public void Format_AppendsTheUnitFromResources()
        {
            // Format adds a space and the unit, and a null value gives the empty string.
            Assert.Equal("20 dB", ScreeningLevel.Format(new ScreeningLevel(20)));
            Assert.Equal("2000 Hz", ScreeningDataFrequency.Format(new ScreeningDataFrequency(2000)));
            Assert.Equal(string.Empty, ScreeningDataFrequency.Format(null));
        }
    }
}
