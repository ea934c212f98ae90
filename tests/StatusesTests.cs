/*
 * Runs ErrorLogReader against ControllerStandIn. One test fills the stored error log and checks
 * the text handed to ErrorLogReadyEvent. The other makes every ERRLOG request fail and checks that
 * only ErrorEvent fires. Start takes the CommHandler returned by CommunicationTestHelper.Connect
 * and the value 3000.
 */
using System.Threading;
using CanCommunicator;
using Communication;
using StatusesLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 027 under Mono: the reply formatters and pollers carry WPF types (Brush, TextBox) in their
    /// signatures and fields, which Mono cannot load; the error-log reader that StatusHandler
    /// starts after each round has none, so it runs against the controller stand-in.
    /// </summary>
    [Collection("Controller")]
    public class StatusesTests
    {
        [Fact]
        public void ErrorLogReader_ReadsTheCodeOfEachEntry_ListsTheLoggedOnes()
        {
            CommHandler commHandler = CommunicationTestHelper.Connect();
            // Zeroes index entry * 8 + 1 for each of the 8 entries, that is indices 1, 9, up to
            // 57. Index 1 (entry 0) then gets 13, and index 17 (entry 2) gets 7.
            for (int entry = 0; entry < 8; entry++)
                ControllerStandIn.Instance.SetValue(0, "ErrLog", entry * 8 + 1, 0);
            ControllerStandIn.Instance.SetValue(0, "ErrLog", 1, 13);
            ControllerStandIn.Instance.SetValue(0, "ErrLog", 17, 7);
            string log = null;
            var ready = new ManualResetEvent(false);
            var reader = new ErrorLogReader();
            reader.ErrorLogReadyEvent += (s, e) => { log = e.Message; ready.Set(); };

            reader.Start(commHandler, 3000);

            Assert.True(ready.WaitOne(20000));
            string[] lines = log.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            // Only the two entries with a non-zero code are listed. Each line starts with one more
            // than the entry's position, so entry 0 shows as "1: 13" and entry 2 as "3: 7".
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("1: 13", lines[0]);
            Assert.StartsWith("3: 7", lines[1]);
        }

        [Fact]
        public void ErrorLogReader_ErrorReplyEndsTheReadWithErrorEvent()
        {
            CommHandler commHandler = CommunicationTestHelper.Connect();
            // Every ERRLOG request gets an error reply. The handler is removed in finally.
            ControllerStandIn.Instance.Handlers["ERRLOG"] = request => { ControllerStandIn.Instance.ReplyError(21); return true; };
            try
            {
                string error = null;
                bool isReady = false;
                var failed = new ManualResetEvent(false);
                var reader = new ErrorLogReader();
                reader.ErrorLogReadyEvent += (s, e) => isReady = true;
                reader.ErrorEvent += (s, e) => { error = e.Message; failed.Set(); };

                reader.Start(commHandler, 3000);

                Assert.True(failed.WaitOne(20000));
                // The error text must contain ERR, and ErrorLogReadyEvent must not have fired.
                Assert.Contains("ERR", error);
                Assert.False(isReady);
            }
            finally
            {
                ControllerStandIn.Instance.Handlers.Remove("ERRLOG");
            }
        }
    }
}
