/*
 * Checks the static Parser helpers one at a time against small inputs. The helpers map a DataRow
 * onto a typed object by column name regardless of case, format dates to one fixed text pattern,
 * fold full-width characters to plain ones, and double single quotes.
 */
using System;
using System.Data;
using Xunit;

namespace Informant.DataProvider.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Target type for the row mapping. The column names "id" and "NAME" still fill ID and
        /// Name, so matching ignores case. Missing gets a DBNull cell, which leaves the property at
        /// its default.
        /// </summary>
        public class Row
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public bool Flag { get; set; }
            public string Missing { get; set; }
        }

        [Fact]
        public void ParseFromDataRowFillsMatchingColumnsAndSkipsNulls()
        {
            DataTable dt = new DataTable();
            // The column is long while ID is int, yet the value 7L is read back as 7, so an int
            // property accepts a long column.
            dt.Columns.Add("id", typeof(long));
            dt.Columns.Add("NAME", typeof(string));
            dt.Columns.Add("Flag", typeof(bool));
            dt.Columns.Add("Missing", typeof(string));
            dt.Rows.Add(7L, "a", true, DBNull.Value);
            Row row = Parser.ParseFromDataRow<Row>(dt.Rows[0]);
            Assert.Equal(7, row.ID);
            Assert.Equal("a", row.Name);
            Assert.True(row.Flag);
            Assert.Null(row.Missing);
        }

        [Fact]
        public void ParseFromDataRowThrowsWhenANonIntColumnHasAnotherType()
        {
            DataTable dt = new DataTable();
            // Flag is bool but its column is long. Unlike the int case above, this mismatch makes
            // the mapping throw.
            dt.Columns.Add("Flag", typeof(long));
            dt.Rows.Add(1L);
            Assert.ThrowsAny<Exception>(() => Parser.ParseFromDataRow<Row>(dt.Rows[0]));
        }

        [Fact]
        public void FormatDateTimeStringUsesTheFixedPattern()
        {
            Assert.Equal("2020-03-03 14:05:09", Parser.FormatDateTimeString(new DateTime(2020, 3, 3, 14, 5, 9)));
            // The string overload parses its input first, so the default ToString text comes back
            // in the same pattern. Unparseable text raises FormatException.
            Assert.Equal("2020-03-03 14:05:09", Parser.FormatDateTimeString(new DateTime(2020, 3, 3, 14, 5, 9).ToString()));
            Assert.Throws<FormatException>(() => Parser.FormatDateTimeString("not a date"));
        }

        [Fact]
        public void SBC2DBCMapsFullWidthFormsOnly()
        {
            Assert.Equal("AB1!(x)", Parser.SBC2DBC("ＡＢ１！（ｘ）"));
            // The ideographic space U+3000 and the CJK character pass through unchanged, as does ￥
            // below; only full-width forms such as ：, ５ and ０ are mapped.
            Assert.Equal("\u3000中-", Parser.SBC2DBC("\u3000中-"));
            Assert.Equal("单价:50￥", Parser.SBC2DBC("单价：５０￥"));
        }

        [Fact]
        public void PrepareParamaterDoublesQuotes()
        {
            Assert.Equal("O''Neil''s", Parser.PrepareParamater("O'Neil's"));
            // null yields an empty string, not null.
            Assert.Equal("", Parser.PrepareParamater(null));
        }
    }
}
