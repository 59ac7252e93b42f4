using System;
using System.Data;
using Xunit;

namespace Informant.DataProvider.Tests
{
    public class ParserTests
    {
        public class Row
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public bool Flag { get; set; }
            public string Missing { get; set; }
        }

        [Fact]
        public void ParseFromDataRowFillsMatchingColumns()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("id", typeof(long));
            dt.Columns.Add("NAME", typeof(string));
            dt.Columns.Add("Flag", typeof(bool));
            dt.Rows.Add(7L, "a", true);
            Row row = Parser.ParseFromDataRow<Row>(dt.Rows[0]);
            Assert.Equal(7, row.ID);
            Assert.Equal("a", row.Name);
            Assert.True(row.Flag);
            Assert.Null(row.Missing);
        }
    }
}
