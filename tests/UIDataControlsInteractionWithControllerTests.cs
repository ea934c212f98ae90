/*
 * Checks DataControlsSaver's two ways of ending a save to the controller's flash. In the first,
 * the controller answers normally: SaveEndedEvent must fire, SaveFinish must be set and ASAVE must
 * have been sent. In the second, a handler swallows the SAVE request so no reply comes. Forcing
 * the communicator's timeout must then raise ErrorEvent.
 */
using System.Threading;
using CanCommunicator;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Job 3 of 031, the part that runs under Mono: saving to the controller's flash. (The
    /// uploader and downloader work on WPF controls, which Mono cannot load.)
    /// </summary>
    [Collection("Controller")]
    public class UIDataControlsInteractionWithControllerTests
    {
        [Fact]
        public void DataControlsSaver_SendsSave_OkReplyEndsTheSave()
        {
            CommunicationTestHelper.Connect();
            var saver = new DataControlsSaver();
            var ended = new ManualResetEvent(false);
            saver.SaveEndedEvent += (s, e) => ended.Set();
            // Reset first, so the later assert proves that this save set the flag and not an
            // earlier test.
            Log4NetWrapper.Instance.SaveFinish = false;
            // Commands received before the save are skipped by the GetRange below, so only this
            // save's commands are searched.
            int before = ControllerStandIn.Instance.ReceivedCommands.Count;

            saver.Save();

            Assert.True(ended.WaitOne(15000));
            Assert.True(Log4NetWrapper.Instance.SaveFinish);
            Assert.Contains("ASAVE", ControllerStandIn.Instance.ReceivedCommands.GetRange(before, ControllerStandIn.Instance.ReceivedCommands.Count - before));
        }

        [Fact]
        public void DataControlsSaver_NoReply_TheTimeoutEndsTheSaveWithAnError()
        {
            CommunicationTestHelper.Connect();
            var saver = new DataControlsSaver();
            var error = new ManualResetEvent(false);
            var received = new ManualResetEvent(false);
            saver.ErrorEvent += (s, e) => error.Set();
            // The handler only signals that SAVE arrived and sends no reply, so the save stays
            // pending.
            ControllerStandIn.Instance.Handlers["SAVE"] = request => received.Set();
            try
            {
                saver.Save();
                Assert.True(received.WaitOne(5000));
                // Forced only after the request has reached the controller, so the timeout hits
                // the pending save rather than firing before it is sent.
                IxveDor.DalvaTroCommunicator.Instance.ForceTimeOut();
                Assert.True(error.WaitOne(5000));
            }
            finally
            {
                // Removed in finally even when an assert fails, so later tests in the Controller
                // collection get normal SAVE replies.
                ControllerStandIn.Instance.Handlers.Remove("SAVE");
            }
        }
    }
}
