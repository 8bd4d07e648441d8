/*
 * Checks that the three log resolvers pull one field from each line of a two-line log. A field is
 * found by a leading header, by a trailing terminator, or by line and character position, and is
 * read as text or as a number.
 */
using SCADA.LogAnalysis;
using Xunit;

namespace SCADA.Tests.CoreJobs
{
    public class LogAnalysisTests
    {
        static readonly string[] Log =
        {
            "2024-05-01 08:00:01 SN:AB12345 TEMP=21.5C RESULT OK",
            "2024-05-01 08:00:09 SN:AB12346 TEMP=-3C RESULT NG",
        };

        [Fact]
        public void ResolversTakeFieldsByHeaderTerminatorAndLocation()
        {
            Assert.Equal(new[] { "AB12345", "AB12346" }, new FixedHeaderResolver<string>("SN", "SN:", 7) { Body = Log }.Resolve());
            // With containHeader set, the header text stays in front of each value.
            Assert.Equal(new[] { "SN:AB12345", "SN:AB12346" }, new FixedHeaderResolver<string>("SN", "SN:", 7, containHeader: true) { Body = Log }.Resolve());
            Assert.Equal(new[] { 21.5, -3 }, new FixedHeaderResolver<double>("T", "TEMP=", 0, ResolverDataType.Numerical) { Body = Log }.Resolve());
            // Here each field ends where the terminator "C RESULT" begins, and the expected values
            // are again 21.5 and -3.
            Assert.Equal(new[] { 21.5, -3 }, new FixedTerminatorReslover<double>("T", "C RESULT", 0, ResolverDataType.Numerical) { Body = Log }.Resolve());
            Assert.Equal(new[] { "OK", "NG" }, new FixedTerminatorReslover<string>("R", "$", 2) { Body = Log }.Resolve());
            // line and start index pick the field; line -1 is the last line
            Assert.Equal(new[] { "08:00:01" }, new FixedLocationReslover<string>("Time", 8, 0, 11) { Body = Log }.Resolve());
            Assert.Equal(new[] { "08:00:09" }, new FixedLocationReslover<string>("Time", 8, startIndex: 11) { Body = Log }.Resolve());
        }
    }
}
