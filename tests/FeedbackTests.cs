/*
 * Tests EventTableUploader and EventTableDownloader against ControllerStandIn.Instance. Each test
 * calls CommunicationTestHelper.Connect, sets ETSTART, ETEND and GENDATA entries on the controller
 * with SetValue, and starts the job on axis "A". It then waits up to 30 seconds for a wait handle
 * that the ended or error event sets. The upload returns the GENDATA values between the two
 * indexes as strings, and the download writes the indexes and then one GENDATA entry per row.
 * Being in the "Controller" collection keeps xUnit from running these tests in parallel with other
 * tests that use the shared controller.
 */
using System.Collections.Generic;
using System.Threading;
using CanCommunicator;
using FeedbackLib;
using GeneralServicesForTools;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Event table upload and download (016) through the command queue and the controller
    /// stand-in.
    /// </summary>
    [Collection("Controller")]
    public class FeedbackTests
    {
        [Fact]
        public void EventTableUpload_ReadsIndexesAndGenDataRange()
        {
            CommunicationTestHelper.Connect();
            ControllerStandIn c = ControllerStandIn.Instance;
            // The third argument is the array index. ETSTART and ETEND are set with -1, and
            // GENDATA with its own index.
            c.SetValue(0, "ETSTART", -1, 5);
            c.SetValue(0, "ETEND", -1, 7);
            c.SetValue(0, "GENDATA", 5, 100);
            c.SetValue(0, "GENDATA", 6, -200);
            // The range 5..7 includes both ends, so three GENDATA entries are read.
            c.SetValue(0, "GENDATA", 7, 300);

            EventTableUploader_EventArgs result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            EventTableUploader uploader = new EventTableUploader();
            uploader.UploadingEndedEvent += (s, e) => { result = e; done.Set(); };
            // An error also releases the wait. The result then stays null, so the NotNull check
            // fails instead of waiting out the timeout.
            uploader.ErrorEvent += (s, e) => done.Set();
            uploader.Start("A");

            // WaitOne returns false when the 30 seconds pass without a Set.
            Assert.True(done.WaitOne(30000));
            Assert.NotNull(result);
            Assert.Equal(5, result.GenDataStartIndex);
            Assert.Equal(7, result.GenDataEndIndex);
            // The values come back as text in index order, with their signs kept.
            Assert.Equal(new List<string> { "100", "-200", "300" }, result.UploadedTableValues);
        }

        [Fact]
        public void EventTableUpload_EmptyRangeAfterAnUpload_GivesNoValues()
        {
            CommunicationTestHelper.Connect();
            ControllerStandIn c = ControllerStandIn.Instance;
            c.SetValue(0, "ETSTART", -1, 5);
            c.SetValue(0, "ETEND", -1, 6);

            EventTableUploader_EventArgs result = null;
            // With an AutoResetEvent, each WaitOne consumes one Set, so the same handle can wait
            // for both uploads in turn.
            AutoResetEvent done = new AutoResetEvent(false);
            EventTableUploader uploader = new EventTableUploader();
            uploader.UploadingEndedEvent += (s, e) => { result = e; done.Set(); };
            uploader.Start("A");
            Assert.True(done.WaitOne(30000));
            // An end index of 0, below the start of 5, leaves the range empty for the second
            // upload.
            c.SetValue(0, "ETEND", -1, 0);
            uploader.Start("A");

            Assert.True(done.WaitOne(30000));
            // The handler overwrote result, so this checks the second upload only.
            Assert.Empty(result.UploadedTableValues);
        }

        [Fact]
        public void EventTableDownload_WritesIndexesAndRows()
        {
            CommunicationTestHelper.Connect();
            ControllerStandIn c = ControllerStandIn.Instance;
            // Two values plus the table's empty new-row line.
            List<List<string>> rows = new List<List<string>>
            {
                new List<string> { "11" }, new List<string> { "22" }, new List<string> { "" }
            };

            bool ended = false;
            ManualResetEvent done = new ManualResetEvent(false);
            EventTableDownloader downloader = new EventTableDownloader();
            downloader.DownloadingEndedEvent += (s, e) => { ended = true; done.Set(); };
            downloader.ErrorEvent += (s, e) => done.Set();
            // The indexes are passed as text. The range 20..21 takes the two value rows, and the
            // trailing empty row is not written.
            downloader.Start("A", "20", "21", rows);

            Assert.True(done.WaitOne(30000));
            Assert.True(ended);
            Assert.Equal(20, c.GetValue(0, "ETSTART", -1));
            Assert.Equal(21, c.GetValue(0, "ETEND", -1));
            Assert.Equal(11, c.GetValue(0, "GENDATA", 20));
            Assert.Equal(22, c.GetValue(0, "GENDATA", 21));
        }

        [Fact]
        public void EventTable_EmptyRangeReadsNoGenData_TooFewRowsWritesNothing()
        {
            CommunicationTestHelper.Connect();
            ControllerStandIn c = ControllerStandIn.Instance;
            c.SetValue(0, "ETSTART", -1, 0);
            c.SetValue(0, "ETEND", -1, 0);
            // The command log is cleared so the checks below see only this test's traffic.
            c.ReceivedCommands.Clear();

            EventTableUploader_EventArgs result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            EventTableUploader uploader = new EventTableUploader();
            uploader.UploadingEndedEvent += (s, e) => { result = e; done.Set(); };
            uploader.Start("A");
            Assert.True(done.WaitOne(30000));
            Assert.Equal(0, result.GenDataStartIndex);
            // Both indexes are 0 and the uploader sends no GENDATA read. The ToUpper comparison
            // ignores the case of the command text.
            Assert.DoesNotContain(c.ReceivedCommands, command => command.ToUpper().Contains("GENDATA"));

            // Range 30..32 needs three rows besides the new-row line; only two are given.
            bool isError = false;
            // A ManualResetEvent stays signalled after the upload, so it must be reset before the
            // download waits on it.
            done.Reset();
            EventTableDownloader downloader = new EventTableDownloader();
            downloader.ErrorEvent += (s, e) => { isError = true; done.Set(); };
            downloader.DownloadingEndedEvent += (s, e) => done.Set();
            downloader.Start("A", "30", "32", new List<List<string>> { new List<string> { "1" }, new List<string> { "" } });
            Assert.True(done.WaitOne(30000));
            Assert.True(isError);
            // The row count is checked before anything is sent, so not even the axis-prefixed
            // ETSTART write reaches the controller.
            Assert.DoesNotContain(c.ReceivedCommands, command => command.ToUpper().StartsWith("AETSTART="));
        }
}
}
