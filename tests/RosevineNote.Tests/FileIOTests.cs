/*
 * Tests the private .rvn line parser through one reflection helper, checking that fields are found
 * by marker rather than by position and that a non-numeric index fails.
 */
using RosevineNote.Models;
using System;
using System.Reflection;
using Xunit;

namespace RosevineNote.Tests
{
    /// <summary>
    /// The .rvn reader, reached by reflection: the public load and save methods of FileIO also name
    /// WPF dialogs, which cannot load outside Windows.
    /// </summary>
    public class FileIOTests
    {
        private static AbbreviationEntry ParseLine(string line)
        {
            // If the parser is renamed or stops being private static, this lookup yields null and
            // both tests fail.
            MethodInfo parseLine = typeof(FileIO).GetMethod("ParseLine", BindingFlags.NonPublic | BindingFlags.Static);
            return (AbbreviationEntry)parseLine.Invoke(null, new object[] { line });
        }

        [Fact]
        public void ParseLine_ReadsEveryFieldWhateverTheMarkerOrderAndKeepsBrackets()
        {
            // The verbatim input keeps \r\n as literal backslash text, while the expected
            // description holds a real line break, so the parser unescapes it.
            AbbreviationEntry entry = ParseLine(
                @"[$NV_RVN_Tag5$]e[$NV_RVN_DES$]see [RFC 9110]\r\nfor details[$NV_RVN_ABBREVIATION$]CPU[$NV_RVN_Tag1$]a" +
                @"[$NV_RVN_INDEX$]7[$NV_RVN_Tag2$]b[$NV_RVN_FULLNAME$]Central Processing Unit[$NV_RVN_Tag3$][$NV_RVN_Tag4$]d");

            Assert.Equal(7, entry.Index);
            Assert.Equal("CPU", entry.Abbreviation);
            Assert.Equal("Central Processing Unit", entry.FullName);
            Assert.Equal("see [RFC 9110]\r\nfor details", entry.Description);
            // Tags follow marker number, not position: Tag5 leads the line yet "e" comes last, and
            // the empty Tag3 gives "".
            Assert.Equal(new[] { "a", "b", "", "d", "e" }, entry.Tags);
        }

        [Fact]
        public void ParseLine_ThrowsWhenIndexIsNotANumber()
        {
            var ex = Assert.Throws<TargetInvocationException>(() => ParseLine(
                "[$NV_RVN_INDEX$]x[$NV_RVN_ABBREVIATION$]A[$NV_RVN_FULLNAME$]B[$NV_RVN_DES$]C" +
                "[$NV_RVN_Tag1$][$NV_RVN_Tag2$][$NV_RVN_Tag3$][$NV_RVN_Tag4$][$NV_RVN_Tag5$]"));
            // Invoke wraps the parser's exception, hence the inner check.
            Assert.IsType<FormatException>(ex.InnerException);
        }
    }
}
