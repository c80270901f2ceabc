/*
 * Checks ZenDataProfiler's per-column statistics and its private delimited-file reader. Setting
 * SourceTable profiles the table at once and raises ProfilingCompleted, and Analyze profiles the
 * table again after it changes. The reader is reached by reflection and fed temporary files.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DralaRia.Core.Tests
{
    public class DataProfilerTests
    {
        [Fact]
        public void ProfilesEveryColumnOfATable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Price", typeof(double));
            table.Columns.Add("Name", typeof(string));
            // Price has five rows, one DBNull and three distinct values (2.5, -1, 7); Name has two
            // DBNulls and two distinct values.
            table.Rows.Add(2.5, "a"); table.Rows.Add(-1.0, "b"); table.Rows.Add(DBNull.Value, "a"); table.Rows.Add(7.0, DBNull.Value); table.Rows.Add(2.5, DBNull.Value);
            ZenDataProfiler profiler = new ZenDataProfiler();
            using (Host.Show(profiler))
            {
                int completed = 0;
                profiler.ProfilingCompleted += (s, e) => completed++;
                profiler.SourceTable = table;
                Assert.Equal(1, completed);
                ZenColumnProfile price = profiler.Profiles[0], name = profiler.Profiles[1];
                // Completeness is the percentage of non-missing rows: Price has 4 of 5, giving
                // 80.0. Minimum and maximum come back as strings.
                Assert.Equal(new object[] { "Price", "Double", 5, 1, 3, "-1", "7", 80.0 }, new object[] { price.ColumnName, price.DataType, price.Rows, price.Missing, price.Unique, price.Minimum, price.Maximum, price.Completeness });
                // Name has 3 of 5 present, giving 60.0, and a string column shows "—" for its
                // minimum and maximum.
                Assert.Equal(new object[] { 2, 2, "—", "—", 60.0 }, new object[] { name.Missing, name.Unique, name.Minimum, name.Maximum, name.Completeness });
                // Columns under 80% complete are marked in the Danger colour.
                DataGridView grid = Host.Find<DataGridView>(profiler);
                // Name at 60% gets the Danger colour, while Price at exactly 80% does not, so the
                // limit is strict.
                Assert.Equal(ZenTheme.Danger, grid.Rows[1].DefaultCellStyle.ForeColor);
                Assert.NotEqual(ZenTheme.Danger, grid.Rows[0].DefaultCellStyle.ForeColor);

                table.Rows.Add(100.0, "c");
                // Analyze profiles the changed table again, so the added 100 becomes the maximum.
                profiler.Analyze();
                Assert.Equal("100", profiler.Profiles[0].Maximum);
            }
        }

        /// <summary>
        /// The CSV reader's only public path is the Load CSV… file dialog, so it is called directly.
        /// </summary>
        private static DataTable Read(string extension, string content)
        {
            // The lookup is static and non-public, so Invoke is given null as the target.
            MethodInfo read = typeof(ZenDataProfiler).GetMethod("ReadDelimited", BindingFlags.Static | BindingFlags.NonPublic);
            return (DataTable)read.Invoke(null, new object[] { Host.TempFile(extension, content) });
        }

        [Fact]
        public void ReadsQuotedFieldsAndPicksTheDelimiter()
        {
            // The trailing comma in the header gives a third, empty name that becomes Column3. The
            // blank line is skipped, leaving two rows, and doubled quotes inside a quoted field
            // become one quote. The short row "2" leaves its second field DBNull.
            DataTable csv = Read(".csv", "id,\"name, full\",\n1,\"say \"\"hi\"\"\",x\n\n2\n");
            Assert.Equal(new[] { "id", "name, full", "Column3" }, csv.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            Assert.Equal(2, csv.Rows.Count);
            Assert.Equal("say \"hi\"", csv.Rows[0][1]);
            Assert.Equal(DBNull.Value, csv.Rows[1][1]);
            // An empty field is missing, as a field past the end of a short row is.
            Assert.Equal(DBNull.Value, Read(".csv", "a,b,c\n1,,3\n").Rows[0][1]);
            // The text has semicolons and no commas, so ';' is picked as the delimiter.
            DataTable semicolons = Read(".csv", "a;b\n1;2\n");
            Assert.Equal("2", semicolons.Rows[0]["b"]);
            // A .tsv file splits on tabs only, so ';' and ',' stay inside names and values.
            DataTable tabs = Read(".tsv", "a\tb;c\n1\t2,3\n");
            Assert.Equal("2,3", tabs.Rows[0]["b;c"]);
        }
    }
}
