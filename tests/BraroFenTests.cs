/*
 * Checks the SimpleTable grid control on its own, then the table write (TableDataDownloader) and
 * read (TableDataUploader) against ControllerStandIn through the connected command queue. The
 * downloader and uploader report through events, and the tests wait for those events on a
 * ManualResetEvent with a timeout. ControllerStandIn.Instance is shared by every test in the
 * "Controller" collection. A test that swaps in a reply handler or a connection index restores it
 * in a finally block, so later tests get the default replies.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using BraroFen;
using CanCommunicator;
using Communication;
using Xunit;

namespace Tests
{
    // WinForms drawing (libgdiplus, fontconfig) crashes when two tests draw at once: never in parallel.
    [Collection("Controller")]
    public class BraroFenTests
    {
        /// <summary>
        /// The columns are set before NumberOfRows. Showing the form creates the controls' window
        /// handles before any cell is filled or edited.
        /// </summary>
        [Fact]
        public void SimpleTable_ShowsRowsAndColumnsTakesEditsAndHandsValuesBack()
        {
            using (Form form = new Form())
            {
                SimpleTable table = new SimpleTable() { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                // The expected texts below hold exactly two rows, so user-added rows are turned
                // off for this table.
                table.IsAllowAddRow(false);
                table.ColumnsList = new List<SimpleTableColumn>
                {
                    new SimpleTableColumn() { ColumnName = "Speed", ColumnHeader = "Speed" },
                    new SimpleTableColumn() { ColumnName = "Throttle", ColumnHeader = "Throttle" },
                };
                table.NumberOfRows = 2;
                form.Show();

                // The arguments are row, then column: these three calls fill row 0 Speed, row 1
                // Speed and row 1 Throttle.
                table.SetTextToCell(0, 0, "100");
                table.SetTextToCell(1, 0, "200");
                table.SetTextToCell(1, 1, "7");
                // A user types into a cell and has not left it yet: the typed text is handed back.
                DataGridView grid = (DataGridView)table.Controls[0];
                // The DataGridView indexer takes the column first, so grid[1, 0] is row 0,
                // Throttle, the one cell not set through SetTextToCell.
                grid.CurrentCell = grid[1, 0];
                grid.BeginEdit(true);
                // The text sits only in the editing control and is not committed, so the "42" in
                // the expected result must come from the open editor.
                grid.EditingControl.Text = "42";

                Assert.Equal(2, table.NumberOfColumns);
                Assert.Equal("Throttle", table.GetColumnHeader(1));
                // GetTableTexts gives one list per row in column order: row 0 is 100 and the
                // uncommitted 42, and row 1 is 200 and 7.
                Assert.Equal(new List<List<string>> { new List<string> { "100", "42" }, new List<string> { "200", "7" } }, table.GetTableTexts());
            }
        }

        [Fact]
        public void ContextMenuAddWithNoRowRightClickedAddsARow()
        {
            using (Form form = new Form())
            {
                SimpleTable table = new SimpleTable();
                form.Controls.Add(table);
                table.ColumnsList = new List<SimpleTableColumn> { new SimpleTableColumn() { ColumnName = "Speed", ColumnHeader = "Speed" } };
                // SetContextMenu runs after ColumnsList is set and attaches the menu whose first
                // item is pressed below.
                table.SetContextMenu();
                // The current count is taken as the baseline, so the test needs no assumption
                // about how many rows a fresh table holds.
                int rows = table.NumberOfRows;
                ((DataGridView)table.Controls[0]).ContextMenuStrip.Items[0].PerformClick();
                Assert.Equal(rows + 1, table.NumberOfRows);
            }
        }
    }

    /// <summary>
    /// Table write and read through the queue against the controller stand-in.
    /// </summary>
    [Collection("Controller")]
    public class BraroFenTableTests
    {
        /// <summary>
        /// Each row handed to Download lists its values in this column order, so index 1 of a row
        /// is the IgnitTableA factor column.
        /// </summary>
        private static readonly List<string> Columns = new List<string> { "PressTable", "IgnitTableA" };

        /// <summary>
        /// Returns "ended", or "error " followed by the event's message, or null when neither event
        /// arrives within 15 seconds. A null then fails the caller's Assert.Equal.
        /// </summary>
        private static string Download(List<List<string>> tableData)
        {
            TableDataDownloader downloader = new TableDataDownloader(Columns);
            string result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            downloader.DownloadEndedEvent += (s, e) => { result = "ended"; done.Set(); };
            downloader.ErrorEvent += (s, e) => { result = "error " + e.Message; done.Set(); };
            downloader.Start(tableData);
            done.WaitOne(15000);
            return result;
        }

        [Fact]
        public void TableWrittenToControllerReadsBackEqual()
        {
            CommunicationTestHelper.Connect();
            Assert.Equal("ended", Download(new List<List<string>> { new List<string> { "10", "1.5" }, new List<string> { "-7", "2" } }));
            // IgnitTableA is a factor column: it goes out scaled by 65536.
            Assert.Equal(98304, ControllerStandIn.Instance.GetValue(0, "IgnitTableA", 1));

            TableDataUploader uploader = new TableDataUploader(Columns, 2);
            ManualResetEvent done = new ManualResetEvent(false);
            uploader.UploadEndedEvent += (s, e) => done.Set();
            uploader.Start();
            Assert.True(done.WaitOne(15000));
            // Read values come back as the raw controller numbers without dividing by 65536: 98304
            // for 1.5 and 2 × 65536 = 131072 for 2. The PressTable values read back unchanged.
            Assert.Equal(new List<List<string>> { new List<string> { "10", "98304" }, new List<string> { "-7", "131072" } }, uploader.TableData);
        }

        [Fact]
        public void ColumnNamedInsideAnotherStillGivesOneEntryPerColumn()
        {
            CommunicationTestHelper.Connect();
            // "Pos" is also part of "IgnitPos": each row still holds one reply per column.
            TableDataUploader uploader = new TableDataUploader(new List<string> { "IgnitPos", "Pos" }, 2);
            ManualResetEvent done = new ManualResetEvent(false);
            uploader.UploadEndedEvent += (s, e) => done.Set();
            uploader.Start();
            Assert.True(done.WaitOne(15000));
            Assert.Equal(new[] { 2, 2 }, uploader.TableData.ConvertAll(row => row.Count));
        }

        [Fact]
        public void RejectedValueReportsItsCellAndStopsTheWrite()
        {
            CommunicationTestHelper.Connect();
            // A marker of 5 in the second row's IgnitTableA cell shows whether the write went on
            // past the rejected cell.
            ControllerStandIn.Instance.SetValue(0, "IgnitTableA", 2, 5);
            try
            {
                // The controller refuses negative pressures (value out of range).
                ControllerStandIn.Instance.Handlers["PRESSTABLE"] = req =>
                {
                    // Returning false leaves the request to the default handling, so reads and the
                    // non-negative writes still succeed. Only a negative write gets the error
                    // reply.
                    if (!req.IsWrite || req.Value >= 0)
                        return false;
                    ControllerStandIn.Instance.ReplyError(12);
                    return true;
                };
                // The message gives row then column: row 1, column 0 is the -7 in PressTable.
                Assert.Equal("error 1, 0", Download(new List<List<string>> { new List<string> { "10", "1" }, new List<string> { "-7", "2" } }));
                // The marker is still 5, so after the rejected PressTable cell of row 1 the
                // IgnitTableA cell of that row was never written.
                Assert.Equal(5, ControllerStandIn.Instance.GetValue(0, "IgnitTableA", 2));
            }
            finally
            {
                ControllerStandIn.Instance.Handlers.Remove("PRESSTABLE");
            }
        }

        [Fact]
        public void ReadWithNoReplyReportsItsCell()
        {
            CommunicationTestHelper.Connect();
            try
            {
                // Returning true without a reply leaves every IgnitTableA read unanswered. The
                // first such read is row 0, column 1, since row 0 PressTable is answered.
                ControllerStandIn.Instance.Handlers["IGNITTABLEA"] = req => true;
                TableDataUploader uploader = new TableDataUploader(Columns, 2);
                string error = null;
                ManualResetEvent done = new ManualResetEvent(false);
                uploader.ErrorEvent += (s, e) => { error = e.Message; done.Set(); };
                uploader.Start();
                Assert.True(done.WaitOne(15000));
                Assert.Equal("0, 1", error);
            }
            finally
            {
                ControllerStandIn.Instance.Handlers.Remove("IGNITTABLEA");
            }
        }

        [Fact]
        public void WriteAndReadWithNoConnectionReportAnError()
        {
            CommunicationTestHelper.Connect();
            int current = ConnHandlerList.Instance.CurrentConnectionIndex;
            // An index of -1 selects no connection, so both transfers must fail with
            // "Communication not open". The old index is restored in the finally block for the
            // tests that follow.
            ConnHandlerList.Instance.CurrentConnectionIndex = -1;
            try
            {
                Assert.Equal("error Communication not open", Download(new List<List<string>> { new List<string> { "10", "1" } }));
                TableDataUploader uploader = new TableDataUploader(Columns, 2);
                ManualResetEvent done = new ManualResetEvent(false);
                uploader.ErrorEvent += (s, e) => done.Set();
                uploader.Start();
                // Only the raising of ErrorEvent is checked here, not its message.
                Assert.True(done.WaitOne(5000), "the read raised no error");
            }
            finally
            {
                ConnHandlerList.Instance.CurrentConnectionIndex = current;
            }
        }
    }
}
