/*
 * Checks the StringConvert helpers by feeding them text and comparing the results. The number,
 * boolean and enum readers are expected to return zero, false or the enum's first member when text
 * does not parse, instead of throwing. Other tests cover the indexed "(n)" and "[x]" parts of
 * parameter names, arithmetic with an error flag, counters that step a trailing number, CSV and
 * link-format round trips, version comparison and the 22-character IFC GUID form. Each test builds
 * its own input, so the tests share no state and can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Math;
using Xunit;

namespace ValleLia.Math.Tests
{
    public class StringConvertTests
    {
        /// <summary>
        /// Red comes first, so it is default(Color) and is the expected fallback for unknown or
        /// empty names.
        /// </summary>
        public enum Color { Red, Green }

        [Theory]
        [InlineData("1.5", 1.5)]
        [InlineData(" -2e3 ", -2000.0)]
        [InlineData("1,000", 0.0)]
        [InlineData("abc", 0.0)]
        [InlineData("", 0.0)]
        [InlineData(null, 0.0)]
        public void ToDoubleReadsPlainInvariantNumbersAndGivesZeroForTheRest(string text, double expected)
        {
            Assert.Equal(expected, StringConvert.ToDouble(text));
        }

        [Theory]
        [InlineData("40000")]
        [InlineData("12.5")]
        [InlineData("x1")]
        public void ToInt16RefusesOutOfRangeAndNonIntegerText(string text)
        {
            Assert.Equal(0, StringConvert.ToInt16(text));
        }

        [Fact]
        public void UnsignedConversionsRefuseNegativeText()
        {
            Assert.Equal(0u, StringConvert.ToUInt32("-1"));
            // 4294967295 is uint.MaxValue, so the top of the range still converts, while "-1" just
            // below the bottom gives zero.
            Assert.Equal(4294967295u, StringConvert.ToUInt32("4294967295"));
            // The hex reader accepts a leading "0x" prefix.
            Assert.Equal(255u, StringConvert.ToUInt32Hex("0xFF"));
        }

        [Theory]
        [InlineData("True", true)]
        [InlineData("false", false)]
        [InlineData("1", true)]
        [InlineData("0", false)]
        [InlineData("yes", false)]
        [InlineData(null, false)]
        public void ToBooleanAcceptsNamesAndNumbers(string text, bool expected)
        {
            Assert.Equal(expected, StringConvert.ToBoolean(text));
        }

        [Theory]
        [InlineData("green", Color.Green)]
        [InlineData("Blue", Color.Red)]
        [InlineData("", Color.Red)]
        public void ToEnumIgnoresCaseAndFallsBackToDefault(string text, Color expected)
        {
            Assert.Equal(expected, StringConvert.ToEnum<Color>(text));
        }

        [Fact]
        public void ParameterNamePartsAreReadByIndex()
        {
            // The name has two parenthesis parts, (3) and (7), and one bracket part, [0.25]; each
            // kind is indexed from zero on its own.
            const string name = "OnLineOfLower(3)(7)[0.25]";
            Assert.Equal("OnLineOfLower", StringConvert.GetParameterName(name));
            Assert.Equal(7, StringConvert.GetParameterParenthesisToInt(name, 1));
            Assert.Equal(0.25, StringConvert.GetParameterBracketToDouble(name, 0));
            // Index 2 is past the two parenthesis parts, so the reader returns 0 instead of
            // throwing.
            Assert.Equal(0, StringConvert.GetParameterParenthesisToInt(name, 2));
            Assert.Equal(2, StringConvert.CountParameterParenthesis(name));
            string changed = name;
            // Only the part at index 1 changes; the name, the first parenthesis and the bracket
            // part keep their text.
            StringConvert.SetParameterParenthesis(ref changed, 1, 9);
            Assert.Equal("OnLineOfLower(3)(9)[0.25]", changed);
        }

        [Theory]
        [InlineData("1+2*3", 7.0, false)]
        [InlineData("(1+2)*-3", -9.0, false)]
        [InlineData("１０/４", 2.5, false)]
        [InlineData("2*(3", 0.0, true)]
        [InlineData("1/0", 0.0, true)]
        [InlineData("", 0.0, true)]
        public void CalculateEvaluatesArithmeticAndReportsErrors(string expression, double expected, bool expectedError)
        {
            bool error;
            Assert.Equal(expected, StringConvert.Calculate(expression, out error));
            Assert.Equal(expectedError, error);
        }

        [Theory]
        [InlineData("A09", "A10", "A08")]
        [InlineData("Z", "AA", "Y")]
        [InlineData("No.", "No.", "No.")]
        [InlineData("A0", "A1", "A0")]
        public void CountersStepTheTrailingNumber(string text, string up, string down)
        {
            Assert.Equal(up, StringConvert.GetCountupText(text));
            Assert.Equal(down, StringConvert.GetCountDownText(text));
        }

        [Theory]
        [InlineData("A2", "A10", -1)]
        [InlineData("B1", "A10", 1)]
        [InlineData("A10", "A10", 0)]
        public void CompareDivideNumberComparesNumbersByValue(string a, string b, int sign)
        {
            Assert.Equal(sign, System.Math.Sign(StringConvert.CompareDivideNumber(a, b)));
        }

        [Fact]
        public void CsvValuesSurviveARoundTrip()
        {
            string line = StringConvert.GetCsvString("a,b", "say \"hi\"", "", "x");
            // A field holding a comma or a quote is wrapped in quotes, inner quotes are doubled,
            // and an empty field is written as nothing between two commas.
            Assert.Equal("\"a,b\",\"say \"\"hi\"\"\",,x", line);
            Assert.Equal(new List<string> { "a,b", "say \"hi\"", "", "x" }, StringConvert.SplitCsvString(line));
        }

        [Fact]
        public void StringFormatKeepsLinksAndTextApart()
        {
            // The five collections are parallel. Entry 0 of each describes a plain text piece and
            // entry 1 a link; null in the link columns marks the text piece.
            var names = new StringCollection { null, "Link" };
            var ids = new StringCollection { null, "3-15" };
            var properties = new StringCollection { null, "Common.Size" };
            var types = new StringCollection { null, "T" };
            var values = new StringCollection { "Size: ", "[100]" };
            string format = StringConvert.JoinStringFormat(names, ids, properties, types, values);

            List<StringConvert.FormatComponent> components = StringConvert.DivStringFormat(format);
            Assert.Equal(2, components.Count);
            Assert.Null(components[0].LinkName);
            Assert.Equal("Common.Size", components[1].PropertyID);
            Assert.Equal("Size: [100]", StringConvert.GetDisplayNameOfStringFormat(format));
            // With no valid ids the link is dropped, but its shown value "[100]" stays in the
            // text.
            Assert.Equal("Size: [100]", StringConvert.RemoveInvalidLinksFromStringFormat(format, new uint[0]));
        }

        [Fact]
        public void VersionsCompareByPart()
        {
            Assert.Equal(16909056u, StringConvert.GetVersion("1.2.3.0"));
            Assert.True(StringConvert.GetVersion("5.10") > StringConvert.GetVersion("5.2.0.0"));
        }

        [Fact]
        public void IfcGuidRoundTripsAUuid()
        {
            Guid uuid = new Guid("3f2504e0-4f89-11d3-9a0c-0305e82c3301");
            string guid = null;
            Assert.True(StringConvert.UuidToGuid(uuid, ref guid));
            // The IFC form of a GUID is 22 characters long.
            Assert.Equal(22, guid.Length);
            Guid back = Guid.Empty;
            Assert.True(StringConvert.GuidToUuid(guid, ref back));
            Assert.Equal(uuid, back);
            // Text of the wrong length is refused with false.
            Assert.False(StringConvert.GuidToUuid("short", ref back));
        }
    }
}
