/*
 * Tests DrawLib's cubic spline resampling, its master/slave table and the CSV files behind that
 * table. SplineAlgorithmHandler.Start takes the master and slave lists, a step given as text, a
 * flag for natural ends and the two end slopes as text. It returns the resampled slave values and
 * hands back the new master grid through an out parameter. MasterSlaveTable fills its grid with
 * SetValues, and GetMasterSlaveFromTable reads the grid back into ref lists.
 * MasterSlaveFileHandler moves the same two columns between a grid and a comma-separated file. The
 * file tests write to fixed names in the temp folder, delete them in finally blocks and restore
 * any culture they change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using BraroFen;
using DrawLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 015 DrawLib jobs: cubic spline resampling of a master/slave table and its CSV file.
    /// </summary>
    public class DrawLibTests
    {
        [Fact]
        public void Spline_NaturalResamplingAtMasterGap_RoundsAndKeepsKnots()
        {
            // Natural spline through (0,0) (10,100) (20,0): the inner second derivative is -3, so
            // the midpoints are 50 + 100/16 * 3 = 68.75, rounded to 69.
            List<double> masterSubs;
            // Kept in a variable so the test can check afterwards that Start left the caller's
            // slave list unchanged.
            List<double> slave = new List<double> { 0, 100, 0 };
            // The step "5" over masters 0..20 gives five points. True selects natural ends, so the
            // two slope strings are passed empty.
            List<double> result = new SplineAlgorithmHandler().Start(new List<double> { 0, 10, 20 }, slave, "5", true, "", "", out masterSubs);

            // The new master grid includes both end knots: 0, 5, 10, 15, 20.
            Assert.Equal(new List<double> { 0, 5, 10, 15, 20 }, masterSubs);
            // The knot values 0, 100 and 0 come back exactly. Because the knots are symmetric
            // about 10, both midpoints get the same value.
            Assert.Equal(new List<double> { 0, 69, 100, 69, 0 }, result);
            // The slave values are unchanged after the call.
            Assert.Equal(new List<double> { 0, 100, 0 }, slave);
        }

        [Fact]
        public void Spline_ClampedWithEndSlopes_FollowsTheSlopes()
        {
            // A straight line with matching end slopes (2 per master step) stays a straight line.
            List<double> masterSubs;
            // False selects clamped ends with slopes "2" and "2". A step of "4" over 0..20 gives
            // six points: 0, 4, 8, 12, 16, 20.
            List<double> result = new SplineAlgorithmHandler().Start(new List<double> { 0, 10, 20 }, new List<double> { 0, 20, 40 }, "4", false, "2", "2", out masterSubs);

            // Each value is twice its master, for example master 12 gives 24. No curve is added
            // between the knots.
            Assert.Equal(new List<double> { 0, 8, 16, 24, 32, 40 }, result);
        }

        [Fact]
        public void CamTable_GivesBackTheSplinedRows_BadCellNamesItsRowAndText()
        {
            // The cam table page's Table tab: the spline's rows go in with SetValues and come back
            // for the next spline with GetMasterSlaveFromTable.
            MasterSlaveTable table = new MasterSlaveTable();
            // The three false flags give a plain grid. The returned SimpleTable is kept so the
            // test can write a bad cell directly.
            SimpleTable grid = table.Init_MasterSlave(false, false, false);
            // The negative -100 checks that the sign survives the trip through the grid's text
            // cells.
            table.SetValues(new List<double> { 0, 5, 10 }, new List<double> { 0, 69, -100 });
            List<double> master = new List<double>();
            List<double> slave = new List<double>();
            // The ref lists are filled from the grid rows, in row order.
            table.GetMasterSlaveFromTable(ref master, ref slave);
            Assert.Equal(new List<double> { 0, 5, 10 }, master);
            Assert.Equal(new List<double> { 0, 69, -100 }, slave);

            // Puts text that is not a number into the cell at index (1, 1).
            grid.SetTextToCell(1, 1, "abc");
            ArgumentException error = Assert.Throws<ArgumentException>(() => table.GetMasterSlaveFromTable(ref master, ref slave));
            // The message holds the row counted from one and the cell text, joined by a semicolon.
            // Index 1 therefore gives "2;abc".
            Assert.Equal("2;abc", error.Message);
        }

        [Fact]
        public void MasterSlaveCsv_ReadIntoTableAndWriteBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "DrawLibTests_MasterSlave.csv");
            // Each line is "master,slave" with CRLF endings, and the last slave value is negative.
            File.WriteAllText(file, "0,0\r\n10,100\r\n20,-50\r\n");
            try
            {
                SimpleTable table = new SimpleTable();
                // The reader needs a grid whose columns are defined. Both columns use the same
                // name and header.
                List<SimpleTableColumn> columns = new List<SimpleTableColumn>
                {
                    new SimpleTableColumn { ColumnName = "Master", ColumnHeader = "Master" },
                    new SimpleTableColumn { ColumnName = "Slave", ColumnHeader = "Slave" }
                };
                table.ColumnsList = columns;
                List<double> master = new List<double>();
                List<double> slave = new List<double>();
                MasterSlaveFileHandler handler = new MasterSlaveFileHandler();

                // One call fills the grid and also appends the parsed values to the ref lists.
                handler.ReadMasterSlaveFile(file, table, ref master, ref slave);
                Assert.Equal(new List<double> { 0, 10, 20 }, master);
                Assert.Equal(new List<double> { 0, 100, -50 }, slave);

                // The file is deleted first, so the check below sees only what
                // WriteMasterSlaveFile writes.
                File.Delete(file);
                handler.WriteMasterSlaveFile(file, table);
                // ReadAllLines removes line endings, so only the fields are compared. Whole
                // numbers are written without a decimal part.
                Assert.Equal(new[] { "0,0", "10,100", "20,-50" }, File.ReadAllLines(file));
            }
            finally
            {
                // File.Delete does not throw when the file is already gone, so this is harmless
                // after the earlier delete.
                File.Delete(file);
            }
        }

        [Fact]
        public void MasterSlaveCsv_CommaDecimalCulture_KeepsTwoFieldsAndReadsBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "DrawLibTests_MasterSlaveDe.csv");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // In de-DE the comma is the decimal separator, the same character as the field
            // separator. Without culture handling, 2.5 would be written as "2,5" and would become
            // two fields.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                MasterSlaveTable table = new MasterSlaveTable();
                SimpleTable grid = table.Init_MasterSlave(false, false, false);
                table.SetValues(new List<double> { 0, 2.5 }, new List<double> { 0, 1.5 });
                new MasterSlaveFileHandler().WriteMasterSlaveFile(file, grid);
                // The writer uses a dot for decimals, so each line still has exactly two fields.
                Assert.Equal(new[] { "0,0", "2.5,1.5" }, File.ReadAllLines(file));

                List<double> master = new List<double>();
                List<double> slave = new List<double>();
                new MasterSlaveFileHandler().ReadMasterSlaveFile(file, grid, ref master, ref slave);
                // The lists are cleared because ReadMasterSlaveFile also filled them. The check
                // below must see only what GetMasterSlaveFromTable takes from the grid under
                // de-DE.
                master.Clear();
                slave.Clear();
                table.GetMasterSlaveFromTable(ref master, ref slave);
                Assert.Equal(new List<double> { 0, 2.5 }, master);
                Assert.Equal(new List<double> { 0, 1.5 }, slave);
            }
            finally
            {
                // The culture is restored even when an assertion fails, so later tests on this
                // thread do not run under de-DE.
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(file);
            }
        }
    }
}
